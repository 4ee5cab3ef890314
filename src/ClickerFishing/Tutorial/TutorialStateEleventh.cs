/*
 * Tutorial step that completes once at least 25 fish have been collected. Each frame it shows the
 * remaining count with a fish icon, blanked while any popup is open. On disable, if the camera is
 * on Main, it plays the big-fish completion sound and animation.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
	public class TutorialStateEleventh : TutorialState
	{

		/// <summary>
		/// Fish total that ends this step.
		/// </summary>
		int _fishRequired = 25;

		protected override void Start()
		{
			state = TutorialManager.TutorialStateType.Tap12x;
			stateName = nameof(TutorialManager.TutorialStateType.Tap12x);
			tutorialView = CameraMovement.View.Main;
			base.Start();

			tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(true);

			StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));
			Globals.Instance.EventManager.EventTimers.AllowBosses(false);
			Globals.Instance.EventManager.EventTimers.AllowChests(false);
		}
		protected override void OnDisable()
		{
			// The completion effects only play when the player is looking at the Main view.
			if (Globals.Instance.CameraMovement.currentView == CameraMovement.View.Main)
			{
				AudioSource audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
				// The pooled source is activated before PlayAudio uses it.
				audioSource.gameObject.SetActive(true);
				Globals.Instance.AudioManager.PlayAudio(audioSource, AudioManager.SFXType.BigFishComplete, false);
				Globals.Instance.Player.PlayBigFishEndAnimation(true);
			}
			base.OnDisable();
		}

		protected override void Update()
		{
			base.Update();

			if (!UIManager.Instance.hud.ArePopupsOpen())
				tutorialManager.fingerSprite.ShowHelperText("<sprite=\"iconsUI\" name=\"fish02\">" + Mathf.Max(_fishRequired - (float)Globals.Instance.GameManager.GetFishCollected(), 0).ToString());
			else
				tutorialManager.fingerSprite.ShowHelperText(string.Empty);
			// Checked every frame after base.Update, so the completion event fires from the next
			// frame on.
			if (Globals.Instance.GameManager.GetFishCollected() >= _fishRequired)
			{
				stateCompleted = true;

			}
		}

		protected override void HandleViewChanged(CameraMovement.View newView)
		{
			if (newView != tutorialView)
			{
				tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
				tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
			}
			else
			{
				tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(true);
				// Shows the tap hint just below the centre of the main view.
				tutorialManager.fingerSprite.ShowTappingFinger(new Vector3(0, -1, 0));
			}
		}
	}
}

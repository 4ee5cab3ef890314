/*
 * Tutorial step that completes once the camera reaches the Upgrades view, checked both at start
 * and on every later view change. Until then the finger points at the button for that view.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
	public class TutorialStateEighth : TutorialState
	{
		protected override void Start()
		{
			state = TutorialManager.TutorialStateType.MoveToPerk1;
			stateName = nameof(TutorialManager.TutorialStateType.MoveToPerk1);
			tutorialView = CameraMovement.View.Upgrades;
			base.Start();

			tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

			StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

			// Already on Upgrades at start, so the step completes at once without waiting for a
			// view change.
			if (Globals.Instance.CameraMovement.currentView == tutorialView)
			{
				stateCompleted = true;
			}

			Globals.Instance.EventManager.EventTimers.AllowBosses(false);
			Globals.Instance.EventManager.EventTimers.AllowChests(false);
		}

		protected override void HandleViewChanged(CameraMovement.View newView)
		{
			if (newView == tutorialView)
			{
				stateCompleted = true;
			}
			else
			{
				tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}
	}
}

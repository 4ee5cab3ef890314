/*
 * Tutorial step that completes when the camera arrives at the Main view, otherwise pointing at the
 * button leading there. Start does not check the view itself. The delayed HandleViewChanged from
 * GetFingerStartingPos covers that: if the camera is already on Main, the step completes one frame
 * later.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
	public class TutorialStateFifteenth : TutorialState
	{
		protected override void Start()
		{
			state = TutorialManager.TutorialStateType.MoveToMain3;
			stateName = nameof(TutorialManager.TutorialStateType.MoveToMain3);
			tutorialView = CameraMovement.View.Main;
			base.Start();
			tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

			StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));
			Globals.Instance.EventManager.EventTimers.AllowBosses(false);
			Globals.Instance.EventManager.EventTimers.AllowChests(false);
		}

		protected override void HandleViewChanged(CameraMovement.View newView)
		{
			if (newView == CameraMovement.View.Main)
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

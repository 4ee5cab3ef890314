/*
 * Tutorial step that leads the player to the shop button in the main view. Once the shop opens, it
 * points at the one-hour rain button, switches the shop to its rain tab, and completes. Bosses and
 * chests are suppressed for the duration of the step.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
	public class TutorialStateEighteenth : TutorialState
	{
		protected override void Start()
		{
			state = TutorialManager.TutorialStateType.ShowRainButton;
			stateName = nameof(TutorialManager.TutorialStateType.ShowRainButton);
			tutorialView = CameraMovement.View.Main;
			base.Start();

			// After one frame this calls HandleViewChanged with the current view, placing the
			// finger for wherever the camera already is.
			StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

			UIManager.Instance.shopPopup.ShopOpenedEvent += PanelOpened;
			Globals.Instance.EventManager.EventTimers.AllowBosses(false);
			Globals.Instance.EventManager.EventTimers.AllowChests(false);
		}

		protected override void OnDisable()
		{
			// Unsubscribes before base.OnDisable so the shop no longer calls into a disabled step.
			UIManager.Instance.shopPopup.ShopOpenedEvent -= PanelOpened;
			base.OnDisable();
		}

		private void PanelOpened(bool opened)
		{
			if (opened)
			{
				tutorialManager.fingerSprite.Hide();
				// The finger follows the button, since the shop content may move after NavigateTo.
				tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.shopPopup.rainHolder.rain1hButton.transform, FingerSpriteMover.PointingDirection.Down, true);
				UIManager.Instance.shopPopup.NavigateTo(ShopPopup.ContentType.Rain);
				stateCompleted = true;
			}
		}

		protected override void HandleViewChanged(CameraMovement.View newView)
		{
			if (newView != tutorialView)
			{
				// The helper text is hidden while the finger points at a view button.
				tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
				tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
			}
			else
			{
				tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.shopButton.transform, FingerSpriteMover.PointingDirection.Down, false);
			}
		}
	}
}

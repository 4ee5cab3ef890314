/*
 * Asks the player to close the shop popup. Start points the finger down at the close button,
 * subscribes to the shop's open/close notice and blocks bosses and chests. A close notice, or a
 * shop already inactive at Start, sets stateCompleted. Leaving Main hides the helper text and
 * points toward the view button; returning to Main points at the close button again.
 */
using DG.Tweening;
using UnityEngine;
using ClickerFishing.UI;
using ClickerFishing.Systems;
using TMPro;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentieth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.CloseRain;
            stateName = "CloseRain";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.shopPopup.closeButton.gameObject.transform, FingerSpriteMover.PointingDirection.Down);

            UIManager.Instance.shopPopup.ShopOpenedEvent += PanelOpened;

            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);

            // Checked after subscribing, so a shop that was closed before this step began still
            // completes it.
            if (!UIManager.Instance.shopPopup.gameObject.activeInHierarchy)
                stateCompleted = true;
        }
        protected override void OnDisable()
        {
            UIManager.Instance.shopPopup.ShopOpenedEvent -= PanelOpened;

            base.OnDisable();
        }
        private void PanelOpened(bool opened)
        {
            // Reopening the shop is ignored; only a close notice completes the step.
            if (!opened)
                stateCompleted = true;
        }
        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
                tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.shopPopup.closeButton.gameObject.transform, FingerSpriteMover.PointingDirection.Down);
        }
    }
}

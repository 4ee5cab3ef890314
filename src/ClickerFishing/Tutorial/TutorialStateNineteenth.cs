/*
 * Walks the player through buying rain from the shop on the main view, and completes when the rain
 * event reports that it has activated. Shop open and close notifications move the finger between
 * the shop button and the one-hour rain button, and opening the shop also switches it to the rain
 * content. Leaving the main view points the finger at the view button. Returning picks the finger
 * target according to whether the shop popup is active.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateNineteenth : TutorialState
    {
        public TutorialStateNineteenth()
        {

        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.PurchaseRain;
            stateName = "PurchaseRain";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            Globals.Instance.EventManager.rainEvent.EventStatusChangedEvent += EventStarted;
            UIManager.Instance.shopPopup.ShopOpenedEvent += PanelOpened;

            //Don't allow anything to disturb the tutorial
            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        /// <summary>
        /// An open shop gets the finger on the one-hour rain button with the rain section selected;
        /// a closed shop sends the finger back to the shop button.
        /// </summary>
        private void PanelOpened(bool opened)
        {
            if (opened)
            {
                tutorialManager.fingerSprite.Hide();
                tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.shopPopup.rainHolder.rain1hButton.transform, FingerSpriteMover.PointingDirection.Down, true);
                UIManager.Instance.shopPopup.NavigateTo(ShopPopup.ContentType.Rain);
            }
            else
            {
                tutorialManager.fingerSprite.Hide();
                tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.shopButton.transform, FingerSpriteMover.PointingDirection.Down);
            }
        }

        protected override void OnDisable()
        {
            Globals.Instance.EventManager.rainEvent.EventStatusChangedEvent -= EventStarted;
            UIManager.Instance.shopPopup.ShopOpenedEvent -= PanelOpened;

            base.OnDisable();
        }

        private void EventStarted(bool activated)
        {
            // Completion follows the event status directly, so a later status change to inactive
            // sets the flag back to false.
            stateCompleted = activated;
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
                // Whether the shop popup is active decides the target, matching what PanelOpened
                // would choose for an open or closed shop.
                if (UIManager.Instance.shopPopup.gameObject.activeInHierarchy)
                {
                    tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.shopPopup.rainHolder.rain1hButton.transform, FingerSpriteMover.PointingDirection.Down, true);
                }
                else
                {
                    tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.shopButton.transform, FingerSpriteMover.PointingDirection.Down);
                }
            }
        }
    }
}

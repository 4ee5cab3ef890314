/*
 * Asks the player to clear the selected land tile through the land tile window, and completes when
 * the grid raises SlotClearedEvent. Deselecting the tile, closing the window before clearing, or
 * leaving the contraptions view moves the tutorial back one state. Start does the same at once if
 * no slot is selected.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateFourth : TutorialState
    {
        Transform target;

        public TutorialStateFourth()
        {

        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.RemoveTile;
            stateName = "RemoveTile";
            tutorialView = CameraMovement.View.Contraptions;
            // The purchase button's transform is read once; the finger returns to it whenever the
            // contraptions view is shown again.
            target = GetButtonPosition();

            Globals.Instance.GridManager.SlotClearedEvent += HandleSlotCleared;
            Globals.Instance.InputManager.TileDeselectedEvent += HandleTileDeselected;
            UIManager.Instance.contraptionPanel.landTileInfoWindow.WindowClosedEvent += WindowClosed;

            base.Start();
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            if (Globals.Instance.GridManager.SelectedSlot == null)
                HandleTileDeselected();

            //Don't allow anything to disturb the tutorial
            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        private void WindowClosed()
        {
            // The stateCompleted check stops a window that closes after the slot was cleared from
            // undoing the finished step.
            if (!stateCompleted)
                tutorialManager.ChangeTutorial(state - 1);
        }

        private void HandleTileDeselected()
        {
            tutorialManager.ChangeTutorial(state - 1);
        }

        /// <summary>
        /// The water slot count passed with the event does not affect completion.
        /// </summary>
        private void HandleSlotCleared(int waterSlots)
        {
            stateCompleted = true;
        }

        protected override void OnDisable()
        {
            Globals.Instance.GridManager.SlotClearedEvent -= HandleSlotCleared;
            Globals.Instance.InputManager.TileDeselectedEvent -= HandleTileDeselected;
            UIManager.Instance.contraptionPanel.landTileInfoWindow.WindowClosedEvent -= WindowClosed;

            base.OnDisable();
        }

        private Transform GetButtonPosition()
        {
            return UIManager.Instance.contraptionPanel.landTileInfoWindow.purchaseButton.transform;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            { 
                // Leaving the view first requests the step back, then points the finger at the
                // view button from the camera's current view.
                HandleTileDeselected();
                tutorialManager.fingerSprite.PointViewButton(Globals.Instance.CameraMovement.currentView, tutorialView);
            }
            else
            {
                tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);
                tutorialManager.fingerSprite.PointAtTransform(target, FingerSpriteMover.PointingDirection.Down);
            }
        }
    }
}

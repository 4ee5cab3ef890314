/*
 * Asks the player to upgrade the hook on a selected tile in the contraptions view, and completes
 * when the contraption manager raises HookUpgradedEvent. The state steps back to the previous
 * tutorial state whenever its precondition is lost. That happens when no tile is selected at start
 * or later, when a tile without a contraption is selected, when the upgrade panel closes, or when
 * the camera leaves the contraptions view.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;
using static ClickerFishing.GridManager;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateFourteenth : TutorialState
    {
        /// <summary>
        /// Finger target, the land tile window's purchase button, fetched once in Start.
        /// </summary>
        Transform target;

        public TutorialStateFourteenth()
        {

        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.UpgradeHook;
            stateName = "UpgradeHook";
            tutorialView = CameraMovement.View.Contraptions;
            target = GetButtonPosition();

            Globals.Instance.Player.ContraptionManager.HookUpgradedEvent += HandleHookUpgraded;
            Globals.Instance.InputManager.TileDeselectedEvent += HandleTileDeselected;
            Globals.Instance.InputManager.TileSelectedEvent += HandleTileSelected;
            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.WindowClosedEvent += WindowClosed;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            // Enforces the selected-tile precondition at once; the remaining Start lines still run
            // after the step back is requested.
            if (Globals.Instance.GridManager.SelectedSlot == null)
                HandleTileDeselected();

            //Don't allow anything to disturb the tutorial
            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        private void WindowClosed()
        {
            // state - 1 is the enum value just before UpgradeHook, so closing the upgrade panel
            // sends the player back one tutorial step.
            tutorialManager.ChangeTutorial(state - 1);
        }

        private void HandleTileSelected(SlotType type, bool hasContraption = false)
        {
            // Selecting a tile that holds a contraption keeps this state; selecting an empty one
            // counts as losing the selection.
            if(!hasContraption)
                HandleTileDeselected();
        }

        private void HandleTileDeselected()
        {
            tutorialManager.ChangeTutorial(state - 1);
        }

        private void HandleHookUpgraded()
        {
            stateCompleted = true;
        }

        protected override void OnDisable()
        {
            Globals.Instance.Player.ContraptionManager.HookUpgradedEvent -= HandleHookUpgraded;
            Globals.Instance.InputManager.TileDeselectedEvent -= HandleTileDeselected;
            Globals.Instance.InputManager.TileSelectedEvent -= HandleTileSelected;
            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.WindowClosedEvent -= WindowClosed;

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
                // The step back is requested before the finger is pointed at the view button.
                HandleTileDeselected();
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                tutorialManager.fingerSprite.PointAtTransform(target, FingerSpriteMover.PointingDirection.Down);
            }
        }
    }
}

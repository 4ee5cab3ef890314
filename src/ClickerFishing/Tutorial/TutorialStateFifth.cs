/*
 * Guides the player through placing a contraption from the inventory onto open shallow water, and
 * finishes when the grid raises ContraptionPlaceInSlotEvent. Start records the first inventory
 * item and a free shallow-water slot as the two ends of a finger drag. Each arrival in the
 * contraptions view opens a text popup, and closing it starts the drag and listens for an item or
 * tile being selected. A selection moves the finger to the matching window's close button, and
 * closing that window restores the drag, so the hint loops until placement.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;
using static ClickerFishing.GridManager;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateFifth : TutorialState
    {
        /// <summary>
        /// Both ends of the finger drag are fixed once in Start; target is null when no free
        /// shallow-water slot exists.
        /// </summary>
        Transform start, target;

        public TutorialStateFifth()
        {

        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.PurchaseHook;
            stateName = "PurchaseHook";
            tutorialView = CameraMovement.View.Contraptions;

            start = UIManager.Instance.contraptionPanel.inventory.items[0].transform;
            target = GetTargetPosition();

            Globals.Instance.GridManager.ContraptionPlaceInSlotEvent += HandleContraptionPlaced;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);
            messageLocalizationKey = "Tutorial_Description_05";
            titleLocalizationKey = "Tutorial_Title_05";

            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            //Don't allow anything to disturb the tutorial
            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        /// <summary>
        /// Runs when the first inventory item is selected. The drag hint stops and both selection
        /// handlers are removed, so the finger stays on the contraption info panel's close button
        /// until WindowClosed fires.
        /// </summary>
        private void ItemSelected()
        {
            Globals.Instance.InputManager.TileSelectedEvent -= InputManager_TileSelectedEvent;
            UIManager.Instance.contraptionPanel.inventory.items[0].ItemSelectedEvent -= ItemSelected;
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.WindowClosedEvent += WindowClosed;

            tutorialManager.fingerSprite.StopAllCoroutines();
            tutorialManager.fingerSprite.PointAtTransform(
                UIManager.Instance.contraptionPanel.contraptionInfoPanel.closeButton.transform, FingerSpriteMover.PointingDirection.Down);
        }

        /// <summary>
        /// Only one of the two windows subscribed this handler, but it unhooks itself from both
        /// regardless of which one closed. ShowFingerSprite then re-adds the selection handlers
        /// that the selection step removed.
        /// </summary>
        private void WindowClosed()
        {
            ShowFingerSprite();
            UIManager.Instance.contraptionPanel.landTileInfoWindow.WindowClosedEvent -= WindowClosed;
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.WindowClosedEvent -= WindowClosed;
        }

        private void InputManager_TileSelectedEvent(SlotType type, bool hasContraption = false)
        {
            // Rock tiles are ignored and the drag hint keeps running. Any other tile type sends
            // the finger to the land tile window's close button.
            if (type == SlotType.Rock)
            {
                return;
            }
            else
            {
                Globals.Instance.InputManager.TileSelectedEvent -= InputManager_TileSelectedEvent;
                UIManager.Instance.contraptionPanel.inventory.items[0].ItemSelectedEvent -= ItemSelected;
                UIManager.Instance.contraptionPanel.landTileInfoWindow.WindowClosedEvent += WindowClosed;

                tutorialManager.fingerSprite.StopAllCoroutines();
                tutorialManager.fingerSprite.PointAtTransform(
                    UIManager.Instance.contraptionPanel.landTileInfoWindow.closeButton.transform, FingerSpriteMover.PointingDirection.Down);
            }
        }

        /// <summary>
        /// Called when the popup or a window closes. It unsubscribes from the popup at the end, so
        /// each popup instance triggers it only once.
        /// </summary>
        private void ShowFingerSprite()
        {
            Globals.Instance.InputManager.TileSelectedEvent += InputManager_TileSelectedEvent;
            UIManager.Instance.contraptionPanel.inventory.items[0].ItemSelectedEvent += ItemSelected;

            tutorialManager.fingerSprite.DragFinger(start, target);

            tutorialTextBox.PopupClosedEvent -= ShowFingerSprite;
        }

        private void HandleContraptionPlaced()
        {
            stateCompleted = true;
        }

        /// <summary>
        /// Removing a handler that is not attached is a no-op for C# events, so every possible
        /// subscription is removed without tracking which ones are active.
        /// </summary>
        protected override void OnDisable()
        {
            Globals.Instance.GridManager.ContraptionPlaceInSlotEvent -= HandleContraptionPlaced;
            Globals.Instance.InputManager.TileSelectedEvent -= InputManager_TileSelectedEvent;

            UIManager.Instance.contraptionPanel.landTileInfoWindow.WindowClosedEvent -= WindowClosed;
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.WindowClosedEvent -= WindowClosed;
            UIManager.Instance.contraptionPanel.inventory.items[0].ItemSelectedEvent -= ItemSelected;

            base.OnDisable();
        }

        /// <summary>
        /// Scans column by column, with x outer and y inner, and returns the first ShallowWater
        /// slot without a contraption. For example, if [0,3] and [1,0] both qualify, [0,3] wins
        /// because column 0 is finished first. Returns null if no slot qualifies.
        /// </summary>
        private Transform GetTargetPosition()
        {
            GridSlot slot;
            GridSlot[,] slots = Globals.Instance.GridManager.slots;

            int width = slots.GetLength(0);
            int height = slots.GetLength(1);

            // iterate through possible slot positions
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    slot = slots[x, y];
                    if (slot.type == SlotType.ShallowWater && !slot.hasContraption)
                    {
                        return slot.transform;
                    }

                }
            }
            return null;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                Globals.Instance.InputManager.TileSelectedEvent -= InputManager_TileSelectedEvent;
                UIManager.Instance.contraptionPanel.inventory.items[0].ItemSelectedEvent -= ItemSelected;

                tutorialManager.fingerSprite.StopAllCoroutines();

                // Leaving for Main or Upgrades points the finger at the view button; any other
                // view leaves the finger stopped.
                if (newView == CameraMovement.View.Main || newView == CameraMovement.View.Upgrades)
                {
                    tutorialManager.fingerSprite.PointViewButton(Globals.Instance.CameraMovement.currentView, tutorialView);
                }
            }
            else
            {
                // A new popup is instantiated under the UI root every time the player returns to
                // this view, and its close starts the drag.
                tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
                tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
                tutorialTextBox.PopupClosedEvent += ShowFingerSprite;
            }
        }
    }
}

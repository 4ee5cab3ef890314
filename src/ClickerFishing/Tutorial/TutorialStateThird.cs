/*
 * Teaches selecting a land tile in the Contraptions view. Start caches the first land tile as the
 * finger target, subscribes to tile selection, sets the popup's localization keys and blocks
 * bosses and chests. When the camera reaches Contraptions, a text popup opens, and closing it
 * points the finger down at the cached tile. Selecting any Land tile sets stateCompleted, and
 * OnDisable removes the selection handler.
 */
using DG.Tweening;
using UnityEngine;
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateThird : TutorialState
    {
        Transform target;
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.SelectTile;
            stateName = "SelectTile";
            tutorialView = CameraMovement.View.Contraptions;
            // Found once here and reused by ShowFingerSprite; it is null when the grid has no Land
            // slot.
            target = GetFirstLandTile();
            Globals.Instance.InputManager.TileSelectedEvent += HandleTileSelected;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

            messageLocalizationKey = "Tutorial_Description_03";
            titleLocalizationKey = "Tutorial_Title_03";

            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        void ShowFingerSprite()
        {
            tutorialManager.fingerSprite.PointAtTransform(target, FingerSpriteMover.PointingDirection.Down);
            // The handler unsubscribes itself, so each popup moves the finger at most once.
            tutorialTextBox.PopupClosedEvent -= ShowFingerSprite;
        }

        private void HandleTileSelected(GridManager.SlotType type, bool hasContraption)
        {
            // hasContraption is ignored: any Land tile completes the step, not only the one the
            // finger points at.
            if (type == GridManager.SlotType.Land)
                stateCompleted = true;
        }
        protected override void OnDisable()
        {
            Globals.Instance.InputManager.TileSelectedEvent -= HandleTileSelected;

            base.OnDisable();
        }

        /// <summary>
        /// Scans column by column, with x outer and y inner. On a grid with Land at (1,0) and
        /// (0,2), it returns (0,2) because column x = 0 is finished first. It returns null when no
        /// slot is Land.
        /// </summary>
        private Transform GetFirstLandTile()
        {
            GridSlot[,] slots = Globals.Instance.GridManager.slots;
            int w = slots.GetLength(0);
            int h = slots.GetLength(1);

            // Find first FLAT tile
            GridSlot slot;
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    slot = slots[x, y];

                    if (slot.type == GridManager.SlotType.Land)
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
                tutorialManager.fingerSprite.PointViewButton(Globals.Instance.CameraMovement.currentView, tutorialView);
            else
            {
                // A new popup is created each time the camera arrives at Contraptions, and each
                // one gets its own close handler.
                tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
                tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
                tutorialTextBox.PopupClosedEvent += new TutorialPopup.PopupClosed(ShowFingerSprite);
            }
        }    


    }
}

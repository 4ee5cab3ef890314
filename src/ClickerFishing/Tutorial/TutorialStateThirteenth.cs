/*
 * Teaches selecting a contraption on a shallow-water tile in the Contraptions view. Start finds
 * the target, subscribes to tile selection, sets the popup keys and blocks bosses and chests.
 * Arriving at Contraptions opens a text popup; closing it points the finger down at the target.
 * Any selected tile that has a contraption sets stateCompleted, whatever its slot type. OnDisable
 * removes the selection handler.
 */
using UnityEngine;
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateThirteenth : TutorialState
    {
        Transform target;
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.SelectHook;
            stateName = "SelectHook";
            tutorialView = CameraMovement.View.Contraptions;
            target = GetStartPos();

            Globals.Instance.InputManager.TileSelectedEvent += HandleTileSelected;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

            messageLocalizationKey = "Tutorial_Description_13";
            titleLocalizationKey = "Tutorial_Title_13";

            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        void ShowFingerSprite()
        {
            // Searched again on close, so a contraption placed after Start is found. If none
            // exists, the target is null.
            target = GetStartPos();
            tutorialManager.fingerSprite.PointAtTransform(target, FingerSpriteMover.PointingDirection.Down);
            tutorialTextBox.PopupClosedEvent -= ShowFingerSprite;
        }

        private void HandleTileSelected(GridManager.SlotType type, bool hasContraption)
        {
            // The slot type is not checked here, so a contraption on any tile completes the step.
            if (hasContraption)
                stateCompleted = true;
        }
        protected override void OnDisable()
        {
            Globals.Instance.InputManager.TileSelectedEvent -= HandleTileSelected;

            base.OnDisable();
        }
        /// <summary>
        /// Uses the same column-major scan as the land search (x outer, y inner). A slot qualifies
        /// only if it is ShallowWater and has a contraption, so a contraption on Land is skipped.
        /// Returns null when nothing matches.
        /// </summary>
        public Transform GetStartPos()
        {
            GridSlot[,] slots = Globals.Instance.GridManager.slots;
            int w = slots.GetLength(0);
            int h = slots.GetLength(1);

            // Find first SWIMMING tile with a contraption
            GridSlot slot;
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    slot = slots[x, y];

                    if (slot.type == GridManager.SlotType.ShallowWater
                        && slot.hasContraption)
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
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            else
            {
                // Each arrival at Contraptions creates another popup with its own close handler.
                tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialTextBox>();
                tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
                tutorialTextBox.PopupClosedEvent += new TutorialPopup.PopupClosed(ShowFingerSprite);
            }
        }    


    }
}

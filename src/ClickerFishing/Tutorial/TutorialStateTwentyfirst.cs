/*
 * Waits until the grid needs no more slots cleared. Start sets stateCompleted at once when
 * SlotsRequiredToMove is zero or less; otherwise it re-checks that count after every slot clear.
 * Bosses and chests are blocked.
 */
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentyfirst : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ShowNextLakeButton;
            stateName = "ShowNextLakeButton";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            Systems.Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Systems.Globals.Instance.EventManager.EventTimers.AllowChests(false);

            if (Systems.Globals.Instance.GridManager.SlotsRequiredToMove <= 0)
            {
                stateCompleted = true;
            }
            else
            {
                Systems.Globals.Instance.GridManager.SlotClearedEvent += CompleteState;
            }
        }

        protected override void OnDisable()
        {
            Systems.Globals.Instance.GridManager.SlotClearedEvent -= CompleteState;

            base.OnDisable();
        }
        private void CompleteState(int waterSlots)
        {
            // The waterSlots argument is unused. The grid's own count decides, so the step ends on
            // the clear that brings it to 0.
            if (Systems.Globals.Instance.GridManager.SlotsRequiredToMove <= 0)
            {
                stateCompleted = true;
            }
        }
    } 
}

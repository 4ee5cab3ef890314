using UnityEngine;
using DG.Tweening;
using ClickerFishing.UI;
using ClickerFishing.Systems;
using System.Collections;

namespace ClickerFishing.Tutorial
{
    /// <summary>
    /// Step that waits for five cleared water slots and introduces sparkling water once.
    /// </summary>
    public class TutorialStateTwentythird : TutorialState
    {
        bool waitForNextFrame = false;

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ShowTimeSkipButton;
            stateName = "ShowTimeSkipButton";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            messageLocalizationKey = "Tutorial_Description_23";
            titleLocalizationKey = "Tutorial_Title_23";

            // If at most 1 tile is still required, the state is already done
            if (Globals.Instance.GridManager.SlotsRequiredToMove <= 1)
            {
                stateCompleted = true;
            }
            else
            {
                // Check to complete state
                Globals.Instance.GridManager.SlotClearedEvent += SlotCleared;
            }

            if (tutorialManager.SparklingIntroduced == false)
            {
                Globals.Instance.GridManager.GoldSlotClearedEvent += GoldSlotCleared;
            }
        }

        private void GoldSlotCleared()
        {
            tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
            tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
            // The intro is marked done when the popup opens, not when it closes.
            tutorialManager.SparklingIntroduced = true;
            Globals.Instance.GridManager.GoldSlotClearedEvent -= GoldSlotCleared;
        }

        protected override void OnDisable()
        {
            Globals.Instance.GridManager.GoldSlotClearedEvent -= GoldSlotCleared;
            Globals.Instance.GridManager.SlotClearedEvent -= SlotCleared;

            base.OnDisable();
        }

        // When player clears enough tiles
        private void SlotCleared(int waterSlots)
        {
            // Only exactly five triggers completion; if the count skips past 5, the step never
            // finishes.
            if (waterSlots == 5)
            {
                // Disable activating state method
                Globals.Instance.GridManager.SlotClearedEvent -= SlotCleared;

                // Continue 
                StartCoroutine(CompleteStateRoutine());
            }
        }

        // Wait for popup to disappear to finish state, or else state is checked inside popup.
        IEnumerator CompleteStateRoutine()
        {
            // Wait while popup is unfinished; the popup destroys itself on close, so a destroyed
            // one counts as finished
            if (tutorialTextBox != null && tutorialTextBox.isActiveAndEnabled)
                yield return new WaitWhile(() => tutorialTextBox != null && tutorialTextBox.isActiveAndEnabled);

            stateCompleted = true;
        }
    } 
}

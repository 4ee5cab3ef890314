/*
 * Introduces deep water with a one-time popup. If tutorialManager.DeepIntroduced is already true,
 * Start sets stateCompleted at once. Otherwise it waits for the grid's deep-water-created event
 * and opens the popup; closing the popup records DeepIntroduced and completes the step. Unlike
 * most steps here, it does not block bosses or chests.
 */
using UnityEngine;
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentyfifth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.DeepWater;
            stateName = "DeepWater";
            tutorialView = CameraMovement.View.Contraptions;

            base.Start();

            messageLocalizationKey = "Tutorial_Description_25";
            titleLocalizationKey = "Tutorial_Title_25";

            if (tutorialManager.DeepIntroduced)
            {
                stateCompleted = true;
            }
            else
            {
                Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent += DeepWaterCreated;
            }
        }

        private void DeepWaterCreated()
        {
            tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
            tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
            // Unsubscribed on the first event, so later deep water opens no second popup.
            Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent -= DeepWaterCreated;
            tutorialTextBox.PopupClosedEvent += new TutorialPopup.PopupClosed(StateCompleted);
        }
        private void StateCompleted()
        {
            // Recording the flag lets this step and the time-skip step skip the deep-water popup
            // later.
            tutorialManager.DeepIntroduced = true;
            stateCompleted = true;
        }


        protected override void OnDisable()
        {
            // The popup exists only if deep water appeared, so the null check covers steps left
            // before that.
            if (tutorialTextBox != null)
            {
                tutorialTextBox.PopupClosedEvent -= StateCompleted;
            }

            Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent -= DeepWaterCreated;

            base.OnDisable();
        }
    } 
}

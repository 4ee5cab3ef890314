/*
 * Asks the player to go back to the main view. Start hides the helper text, blocks bosses and
 * chests, and starts the finger from the current view.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTenth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.MoveToMain2;
            stateName = "MoveToMain2";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            ClickerFishing.Systems.Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            ClickerFishing.Systems.Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }
        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            // The comparison uses tutorialView, which Start sets to Main, so it follows that
            // field. Any other view re-points the finger from the new view toward it.
            if (newView == tutorialView)
            {
                stateCompleted = true;
            }
            else
            {
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
        }
    }
}

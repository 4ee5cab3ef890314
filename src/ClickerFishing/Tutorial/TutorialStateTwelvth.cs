/*
 * Asks the player to move to the Contraptions view. Start hides the helper text, starts the finger
 * from the current view and blocks bosses and chests. The step completes at once if the camera
 * already shows Contraptions, or later when the view changes to it.
 */
using DG.Tweening;
using UnityEngine;
using ClickerFishing.UI;
using ClickerFishing.Systems;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwelvth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.MoveToTools2;
            stateName = "MoveToTools2";
            tutorialView = CameraMovement.View.Contraptions;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            // Completes immediately when the camera already shows Contraptions, without waiting
            // for a view change.
            if (Globals.Instance.CameraMovement.currentView == tutorialView)
                stateCompleted = true;

            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }
        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            // Any other view re-points the finger from the new view toward Contraptions.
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

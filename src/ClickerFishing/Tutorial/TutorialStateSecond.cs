/*
 * Completes once the camera is in the contraptions view; until then the finger points at the view
 * button that leads there.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateSecond : TutorialState
    {
        public TutorialStateSecond()
        {

        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.MoveToTools1;
            stateName = "MoveToTools1";
            tutorialView = CameraMovement.View.Contraptions;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            // If the camera is already in the contraptions view at start, no view change will
            // follow, so the state completes right away.
            if (Globals.Instance.CameraMovement.currentView == tutorialView)
                stateCompleted = true;

            //Don't allow anything to disturb the tutorial
            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView == tutorialView)
            {
                stateCompleted = true;
            }
            else
            {
                // Any other view re-points the finger, using the camera's current view as the
                // starting point.
                tutorialManager.fingerSprite.PointViewButton(Globals.Instance.CameraMovement.currentView, tutorialView);
            }
        }
    }
}

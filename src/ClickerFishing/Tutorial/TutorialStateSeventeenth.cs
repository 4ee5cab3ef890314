/*
 * Runs the rainbow tapping step on the main view. Two tapping fingers animate at triple speed, and
 * the state completes with a reward of 10 GoldFish when a Rainbow tap event ends. If no rainbow
 * event is active at start, the tutorial steps back one state. Both finger sprites belong to the
 * tutorial manager and outlive this state, so their animator speeds are reset to 1 when leaving
 * the view and in OnDisable.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateSeventeenth : TutorialState
    {
        public TutorialStateSeventeenth()
        {

        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.RainbowEvent;
            stateName = "RainbowEvent";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            // Only the step back is requested here; the rest of Start still runs afterwards.
            if (!Globals.Instance.EventManager.RainbowEventActive())
                tutorialManager.ChangeTutorial(state - 1);

            tutorialManager.fingerSprite.ShowTappingFinger(new Vector3(0.5f, -2, 0));
            tutorialManager.fingerSprite.GetComponent<Animator>().speed = 3;
            StartCoroutine(StartSecondaryFinger());

            Globals.Instance.EventManager.TapEventEndedEvent += TapEventEnded;

            //Don't allow anything to disturb the tutorial
            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        private void TapEventEnded(EventManager.TappingEventType type)
        {
            // Other tapping event types end without effect.
            if(type == EventManager.TappingEventType.Rainbow)
            {
                Globals.Instance.GameManager.GoldFish += 10;
                stateCompleted = true;
            }
        }

        private System.Collections.IEnumerator StartSecondaryFinger()
        {
            // The secondary finger appears and speeds up 0.15 seconds after the main finger
            // starts.
            yield return new WaitForSeconds(0.15f);
            tutorialManager.secondaryFingerSprite.gameObject.SetActive(true);
            tutorialManager.secondaryFingerSprite.GetComponent<Animator>().speed = 3;
        }

        protected override void OnDisable()
        {
            tutorialManager.fingerSprite.GetComponent<Animator>().speed = 1;
            tutorialManager.secondaryFingerSprite.GetComponent<Animator>().speed = 1;
            Globals.Instance.EventManager.TapEventEndedEvent -= TapEventEnded;
            base.OnDisable();
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if(newView != tutorialView)
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
                // The secondary finger is hidden and both speeds are reset, so the view-button
                // hint plays at normal speed.
                tutorialManager.secondaryFingerSprite.gameObject.SetActive(false);
                tutorialManager.fingerSprite.GetComponent<Animator>().speed = 1;
                tutorialManager.secondaryFingerSprite.GetComponent<Animator>().speed = 1;
            }
            else
            {
                // Returning re-shows the tapping finger at (0.5, -1, 0) rather than the (0.5, -2,
                // 0) used in Start, and reactivates the secondary finger without the delay.
                tutorialManager.fingerSprite.ShowTappingFinger(new Vector3(0.5f, -1, 0));
                tutorialManager.secondaryFingerSprite.gameObject.SetActive(true);
                tutorialManager.fingerSprite.GetComponent<Animator>().speed = 3;
                tutorialManager.secondaryFingerSprite.GetComponent<Animator>().speed = 3;
            }
        }
    }
}

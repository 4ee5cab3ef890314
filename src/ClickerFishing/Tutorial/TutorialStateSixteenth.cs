/*
 * Guides the player to start the rainbow tapping event from the main view. Start subscribes to the
 * event manager's tap-event notice, forces the tap timer to zero when the event isn't ready,
 * blocks bosses and chests, and starts the finger from the current view. Away from Main, the
 * finger points at the view button; on Main it points up at the tap-event button. OnDisable
 * removes the subscription.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ClickerFishing.UI;
using ClickerFishing.Systems;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateSixteenth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ActivateTapEvent;
            stateName = "ActivateTapEvent";
            tutorialView = CameraMovement.View.Main;

            Globals.Instance.EventManager.TapEventStartedEvent += TapEventActivated;

            base.Start();

            if (!Globals.Instance.EventManager.TappingEventReady)
            {
                // Zeroing is skipped when the event is already ready, so a ready event keeps its
                // state.
                Globals.Instance.EventManager.EventTimers.tapEventTimer = 0f;
            }

            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }
        private void TapEventActivated(EventManager.TappingEventType type)
        {
            // Other tap-event types leave the step open; only a Rainbow start sets stateCompleted.
            if (type == EventManager.TappingEventType.Rainbow)
                stateCompleted = true;
        }

        protected override void OnDisable()
        {
            Globals.Instance.EventManager.TapEventStartedEvent -= TapEventActivated;

            base.OnDisable();
        }
        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
                tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.mainPanel.tapEventButton.transform, FingerSpriteMover.PointingDirection.Up);
        }

    } 
}

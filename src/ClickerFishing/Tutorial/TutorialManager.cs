/*
 * Runs a fixed, linear tutorial as a chain of steps. StartTutorial records the step, creates a
 * child GameObject, adds the TutorialState subclass for that step and subscribes to its
 * completion. When a state completes, HandleStateCompletion reports the step to analytics and
 * destroys the child. It then starts the step whose enum value is one higher and tells
 * StateCompletedEvent listeners which step just finished. Reaching Finished creates no state; it
 * hides the finger sprite, reports completion and turns on offer cycling. The current step and
 * three "introduced" flags are mirrored into Global.Instance.CurrentGameData.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialManager : MonoBehaviour
    {
		/// <summary>
		/// Listeners receive the step that has just been completed, not the one now running.
		/// </summary>
		public delegate void StateCompleted(TutorialStateType type);
        public event StateCompleted StateCompletedEvent;
        /// <summary>
        /// The tutorial advances strictly by integer value: completing a step starts the member one
        /// higher. The order here is therefore the tutorial order, and it is also the value written
        /// to CurrentGameData.tutorialState. Renumbering or inserting members changes both. Null
        /// has no state class, and Finished ends the tutorial.
        /// </summary>
        public enum TutorialStateType
        {
            Null = 0,
            Tap10x = 1,
            MoveToTools1 = 2,
            SelectTile = 3,
            RemoveTile = 4,
            PurchaseHook = 5,
            MoveToMain1 = 6,
            Tap25x = 7,
            MoveToPerk1 = 8,
            PurchaseAutorod = 9,
            MoveToMain2 = 10,
            Tap12x = 11,
            MoveToTools2 = 12,
            SelectHook = 13,
            UpgradeHook = 14,
            MoveToMain3 = 15,
            ActivateTapEvent = 16,
            RainbowEvent = 17,
            ShowRainButton = 18,
            PurchaseRain = 19,
            CloseRain = 20,
            ShowNextLakeButton = 21,
            ChangeLake = 22,
            ShowTimeSkipButton = 23,
            TimeSkip = 24,
            DeepWater = 25,
            ShowRetireButton = 26,
            Retire = 27,
            Finished = 28
        }

        /// <summary>
        /// Holds the step last passed to StartTutorial; HandleStateCompletion increments this value
        /// to pick the next step.
        /// </summary>
        public TutorialStateType currentStateType;

        public FingerSpriteMover fingerSprite;
        public Transform secondaryFingerSprite;

        public Transform lakeButton;
        public Transform perkButton;
        public Transform speechBubble;
        public Transform textPanel;

        /// <summary>
        /// Each of these three setters writes the new value straight through to CurrentGameData, so
        /// assigning the property is enough to keep game data in sync.
        /// </summary>
        public bool DeepIntroduced { get { return deepWaterIntroduced; } set { deepWaterIntroduced = value; Global.Instance.CurrentGameData.deepWaterIntroduced = deepWaterIntroduced;  } }
        public bool SparklingIntroduced { get { return sparklingWaterIntroduced; } set { sparklingWaterIntroduced = value; Global.Instance.CurrentGameData.sparklingWaterIntroduced = sparklingWaterIntroduced; } }
        public bool TimeSkipIntroduced { get { return timeSkipIntroduced; } set { timeSkipIntroduced = value; Global.Instance.CurrentGameData.timeSkipIntroduced = timeSkipIntroduced;  } }
        private bool timeSkipIntroduced, deepWaterIntroduced, sparklingWaterIntroduced;

        /// <summary>
        /// Child object that hosts the active step's component; destroying it removes that step's
        /// state.
        /// </summary>
        private GameObject tutorialObj;

        /// <summary>
        /// Assigned only inside the switch in StartTutorial.
        /// </summary>
        private TutorialState currentState;

        public TutorialState CurrentState
        {
            get { return currentState; }
        }

        /// <summary>
        /// Entry point at load. It reads the three flags from game data, and the setters write the
        /// same values back. It then starts the given step without destroying any earlier tutorial
        /// object.
        /// </summary>
        public void Init(TutorialStateType state)
        {
            SparklingIntroduced = Global.Instance.CurrentGameData.sparklingWaterIntroduced;
            DeepIntroduced = Global.Instance.CurrentGameData.deepWaterIntroduced;
            TimeSkipIntroduced = Global.Instance.CurrentGameData.timeSkipIntroduced;

            StartTutorial(state);
        }

        /// <summary>
        /// Used for step changes after the first. Unity defers Destroy to the end of the frame, so
        /// the old child may briefly coexist with the new one.
        /// </summary>
        public void ChangeTutorial(TutorialStateType state)
        {
            Destroy(tutorialObj);
            StartTutorial(state);
        }

        /// <summary>
        /// Unlike ChangeTutorial, this does not destroy an existing tutorialObj, so calling it
        /// directly while a step runs leaves the old child in place.
        /// </summary>
        public void StartTutorial(TutorialStateType state)
        {
            currentStateType = state;
            if (currentStateType != TutorialStateType.Finished)
            {
                // Every step's child gets the same name, the base class name, whichever subclass
                // it hosts.
                tutorialObj = new GameObject(typeof(TutorialState).Name);
                // As a child of the manager, the step object is destroyed along with the manager.
                tutorialObj.transform.SetParent(transform);

                // Each case maps one step to its state class and subscribes HandleStateCompletion.
                // A value with no case here, such as Null, leaves the new child empty with nothing
                // subscribed, so nothing in this class advances past it.
                switch (currentStateType)
                {
                    case TutorialStateType.Tap10x:
                        // Analytics start is reported only when the first step begins, so resuming
                        // saved progress at a later step reports no new start.
                        Globals.Instance.FrameworkBindings.Analytics.TutorialStart();
                        currentState = tutorialObj.AddComponent<TutorialStateFirst>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToTools1:
                        currentState = tutorialObj.AddComponent<TutorialStateSecond>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.SelectTile:
                        currentState = tutorialObj.AddComponent<TutorialStateThird>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.RemoveTile:
                        currentState = tutorialObj.AddComponent<TutorialStateFourth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.PurchaseHook:
                        currentState = tutorialObj.AddComponent<TutorialStateFifth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToMain1:
                        currentState = tutorialObj.AddComponent<TutorialStateSixth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.Tap25x:
                        currentState = tutorialObj.AddComponent<TutorialStateSeventh>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToPerk1:
                        currentState = tutorialObj.AddComponent<TutorialStateEighth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.PurchaseAutorod:
                        currentState = tutorialObj.AddComponent<TutorialStateNinth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToMain2:
                        currentState = tutorialObj.AddComponent<TutorialStateTenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.Tap12x:
                        currentState = tutorialObj.AddComponent<TutorialStateEleventh>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToTools2:
                        currentState = tutorialObj.AddComponent<TutorialStateTwelvth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.SelectHook:
                        currentState = tutorialObj.AddComponent<TutorialStateThirteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.UpgradeHook:
                        currentState = tutorialObj.AddComponent<TutorialStateFourteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToMain3:
                        currentState = tutorialObj.AddComponent<TutorialStateFifteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ActivateTapEvent:
                        currentState = tutorialObj.AddComponent<TutorialStateSixteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.RainbowEvent:
                        currentState = tutorialObj.AddComponent<TutorialStateSeventeenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ShowRainButton:
                        currentState = tutorialObj.AddComponent<TutorialStateEighteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.PurchaseRain:
                        currentState = tutorialObj.AddComponent<TutorialStateNineteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.CloseRain:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentieth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ShowNextLakeButton:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentyfirst>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ChangeLake:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentysecond>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ShowTimeSkipButton:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentythird>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.TimeSkip:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentyfourth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.DeepWater:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentyfifth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ShowRetireButton:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentysixth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.Retire:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentyseventh>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                }
            }
            else
            {
				Debug.Log("Tutorial completed");
                // The finger sprite is optional; it is only hidden if assigned.
                if (fingerSprite != null)
                {
                    fingerSprite.Hide();
                }
                currentStateType = TutorialStateType.Finished;
                Globals.Instance.FrameworkBindings.Analytics.TutorialComplete();
                // Offer popups start cycling only once the tutorial is over.
                UI.UIManager.Instance.offerPopup.cycleOffers = true;
            }

            // Runs on both paths, so game data holds the step just started, including Finished.
            Global.Instance.CurrentGameData.tutorialState = currentStateType;
        }

        /// <summary>
        /// Called when the running state raises its completion event.
        /// </summary>
        private void HandleStateCompletion()
        {
            // Unsubscribes before the state's object is destroyed, so the old state no longer
            // refers to this handler.
            currentState.TutorialStateCompletedEvent -= HandleStateCompletion;
            // Reports the number of the step just completed, for example 4 for RemoveTile.
            Globals.Instance.FrameworkBindings.Analytics.TutorialStep((int)currentStateType);
            // Enum arithmetic: RemoveTile (4) + 1 starts PurchaseHook (5), and Retire (27) + 1
            // reaches Finished, which ends the tutorial.
            ChangeTutorial(currentStateType + 1);

            if (StateCompletedEvent != null)
            {
                // currentStateType already holds the new step, so subtracting one recovers the
                // completed one. After RemoveTile completes, listeners get RemoveTile even though
                // PurchaseHook has already been started.
                StateCompletedEvent(currentStateType - 1);
            }
        }
        
        /// <summary>
        /// Creates a new text panel under the UI root on each call and opens it with the localized
        /// ads title and description.
        /// </summary>
        public void ShowAdIntroduction()
        {
            TutorialTextBox txtBox = Instantiate(textPanel, UI.UIManager.Instance.transform).GetComponent<TutorialTextBox>();
            txtBox.Open(Language.Get("Tutorial_Description_Ads"), Language.Get("Tutorial_Title_Ads"));
            txtBox.SetSortingLayer(7);
        }

        /// <summary>
        /// Refreshes text only while a state exists and reports a message; steps without text are
        /// left alone.
        /// </summary>
        public void LanguageChanged()
        {
            if (CurrentState != null && CurrentState.HasMessage())
            {
                CurrentState.UpdateText();
            }
        }
    }
}

/*
 * Coordinates the game's timed events: tapping events (rainbow, big fish, rhythm), rain, boss
 * fights and chests. It spawns their prefabs and keeps the event section of the save data in step.
 * EventTimers does the counting down and calls back into SetupTappingEvent, SetupBossEvent and
 * ActivateChestEvent when a countdown runs out. Chests spawn at once, while tapping and boss
 * events only become ready and start later through ActivateTappingEvent and BossButtonPressed.
 * Init must run before Load, Reset or LoadEventData, since those use the rain component it looks
 * up. Time spent away is applied on load and on refocus, and a change of calendar day resets the
 * daily tapping count.
 */
using System;
using UnityEngine;
using ClickerFishing.Systems;
using ClickerFishing.Shop;
using ClickerFishing.UI;
using ClickerFishing.Tutorial;

namespace ClickerFishing
{
    public class EventManager : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Raised by ActivateTappingEvent with the type that just started, after the event object
        /// is created but before the counters are reset.
        /// </summary>
        public event TapEventStarted TapEventStartedEvent;
        public delegate void TapEventStarted(TappingEventType type);

        /// <summary>
        /// Raised only through ActiveEventFinished, so whatever ends a tapping event has to call
        /// that method for listeners to hear about it.
        /// </summary>
        public event TapEventEnded TapEventEndedEvent;
        public delegate void TapEventEnded(TappingEventType type);

        /// <summary>
        /// Cleared by ChestFinished. LakeChanged, OnFocusUpdateEventTimer and SkipTime only touch
        /// it when it is non-null.
        /// </summary>
        public Chest currentActiveChest;

        /// <summary>
        /// Set for BigFish and Rhythm events only; a rainbow tapping event lives in rainbowEvent
        /// instead and leaves this and currentActiveEventType untouched.
        /// </summary>
        public Event currentActiveEvent;
        public TappingEventType currentActiveEventType;

        /// <summary>
        /// Non-null exactly while a boss fight exists, which is what BossEventActive reports;
        /// BossEventFinished sets it back to null.
        /// </summary>
        public BossEvent currentBossEvent;

        /// <summary>
        /// Found among this object's children by Init rather than spawned. Rainbows are
        /// instantiated from rainbowEventPrefab on demand, and rainbowEvent stays null when none is
        /// running.
        /// </summary>
        public Rain rainEvent;
        public Rainbow rainbowEvent;
        public Rainbow rainbowEventPrefab;
        public BigFishEvent bigFishEventPrefab;
        public RhythmEvent rhythmEventPrefab;
        public Chest[] chestPrefabs;
        /// <summary>
        /// Set by SetupTappingEvent when the countdown ends and cleared by ActivateTappingEvent
        /// once the event has been started.
        /// </summary>
        private bool _tappingEventReady;
        public bool TappingEventReady
        {
            get { return _tappingEventReady; }
        }

        public bool TappingEventActive { get; set; }

        /// <summary>
        /// Starts at 1 and goes up by one per tapping event. EventTimers multiplies the base wait
        /// by it, so each event in a day takes longer to come back. DailyReset and Reset put it
        /// back to 1.
        /// </summary>
        private int dailyTappingEventCount = 1;

        public bool BossEventActive
        {
            get { return currentBossEvent != null; }
        }

        private bool _bossEventReady;

        public bool BossEventReady
        {
            get { return _bossEventReady; }
            set
            {
                _bossEventReady = value;
            }
        }

        public EventTimers EventTimers;

        /// <summary>
        /// Type the next tapping event will have. Null means none has been chosen yet, which lets
        /// GetNextEventType roll a new one.
        /// </summary>
        private TappingEventType _nextEventType;
        #endregion

        #region Init
        public void Init()
        {
            // The true argument also finds a Rain component on an inactive child.
            rainEvent = GetComponentInChildren<Rain>(true);
            rainEvent.Init();
        }

        DateTime currentSessionDate;
        void Start()
        {
            currentSessionDate = DateTime.Now;

            // EventTimers subscribes to the same event to reset its boss countdown, so both react
            // to a lake change.
            Globals.Instance.GridManager.LakeChangedEvent += LakeChanged;
        }

        //Handles boss events and chests. Maybe tapping events as well
        private void LakeChanged(int newLake)
        {
            // Leaving a lake ends its boss fight and chest rather than carrying them to the new
            // lake.
            if (currentBossEvent != null)
            {
                currentBossEvent.DeactivateAndDestroy();
            }

            if (currentActiveChest != null)
            {
                currentActiveChest.Expire();
            }
        }

        private void Update()
        {
            // Compares calendar dates, so this fires once when the clock passes midnight during a
            // session. Updating currentSessionDate afterwards stops it firing again that day.
            if (currentSessionDate.Date < DateTime.Now.Date)
            {
                Debug.Log("EventManager: Daily timers reset");
                DailyReset();

                //handles shop ad counters
                UIManager.Instance.shopPopup.rainHolder.ResetAdsWatched();
                UIManager.Instance.shopPopup.timeskipHolder.ResetAdsWatched();

                currentSessionDate = DateTime.Now;
            }
        }
        #endregion

        #region Loading And Reset
        /// <summary>
        /// Save data must already be loaded into Global.Instance.CurrentGameData, since both
        /// branches read or write it. EventTimers.Init runs last so the tap progress bar is shown
        /// with the CurrentTimeUntilTapEvent that LoadData just set.
        /// </summary>
        public void Load()
        {
            //In case a new save is loaded we don't want no events, all events should be default values
            if (Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName()))
            {
                EventTimers.LoadData(true);
                LoadEventData();
            }
            else
            {
                // With no save, the timers start from their base values, and both multipliers are
                // zeroed so no rain or rainbow bonus carries over.
                EventTimers.LoadData(false);

                Globals.Instance.GameManager.RainMultiplier = 0;
                Globals.Instance.GameManager.RainbowMultiplier = 0;
            }

            EventTimers.Init();
        }

        //only when a new save is loaded?
        public void Reset()
        {
            // Clears both the live counter and the copy in save data, so the next ResetTapEvent
            // starts again from a single base wait.
            rainEvent.Deactivate();

            Global.Instance.CurrentGameData.eventData.biggestBigFish = 0;
            Global.Instance.CurrentGameData.eventData.dailyTappingEventCount = 1;
            Global.Instance.CurrentGameData.eventData.rainDuration = 0;
            Global.Instance.CurrentGameData.eventData.tappingEventProgress = 0;
            Global.Instance.CurrentGameData.eventData.rainbowDuration = 0;

            dailyTappingEventCount = 1;
        }

        #endregion

        #region Tapping Event
        /// <summary>
        /// Called by EventTimers when the tap countdown reaches zero. The chosen type is written to
        /// save data so a reload shows the same event, and the button icon is swapped to match.
        /// </summary>
        public void SetupTappingEvent()
        {
            _nextEventType = GetNextEventType();

            Global.Instance.CurrentGameData.eventData.nextEventType = _nextEventType;
            UIManager.Instance.hud.tappingEvents.ToggleTappingEventButton();
            UIManager.Instance.mainPanel.tapEventButton.SwapIcon(_nextEventType);

            _tappingEventReady = true;
        }

        public void SetupBossEvent()
        {

            // Only flips the button and the ready flag; the fight itself starts when the player
            // presses the button and BossButtonPressed runs.
            UIManager.Instance.mainPanel.bossEventButton.ChangeState(true, 0);

            _bossEventReady = true;
        }
        #endregion

        #region Events
        public void UpdateEventStats(EventType eventName)
        {
            switch (eventName)
            {
                case EventType.Rain:
                    if(rainEvent.IsActive)
                    {
                        // The rain multiplier is only recalculated while rain is active; otherwise
                        // the previous value is left as it is. Rainbow uses the rainbow's own
                        // fishMultiplier scaled by its perk.
                        Globals.Instance.GameManager.RainMultiplier = 1 * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
                    }
                    break;
                case EventType.Rainbow:
                    if (rainbowEvent != null)
                    {
                        Globals.Instance.GameManager.RainbowMultiplier = rainbowEvent.fishMultiplier * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.HopelessChromantic);
                    }
                    break;
            }
        }

        private TappingEventType GetNextEventType()
        {
            // Until the tutorial has passed its rainbow steps the tap event is always a rainbow.
            if(Global.Instance.CurrentGameData.tutorialState < TutorialManager.TutorialStateType.ShowRainButton)
            {
                return TappingEventType.Rainbow;
            }

            //If a tapEvent is active, keep that type as nextEvent
            if (_nextEventType != TappingEventType.Null)
            {
                return _nextEventType;
            }

            // The int overload of Random.Range excludes its upper bound, so value is 1 or 2,
            // giving BigFish or Rainbow with equal chance. Rhythm is only reached through a forced
            // type.
            int value = UnityEngine.Random.Range(1, 3);

            if (value == 1)
            {
                return TappingEventType.BigFish;
            }
            else if (value == 2)
            {
                return TappingEventType.Rainbow;
            }

            Debug.LogError("EventManager: TappingEventType is null");
            return TappingEventType.Null;
        }

        public void ActivateTappingEvent(TappingEventType forcedType = TappingEventType.Null)
        {
            // A forced type overrides whatever GetNextEventType picked, for instance to trigger a
            // specific event from elsewhere.
            if (forcedType != TappingEventType.Null)
            {
                _nextEventType = forcedType;
            }

            switch (_nextEventType)
            {
                case TappingEventType.BigFish:
                    currentActiveEvent = Instantiate(bigFishEventPrefab, UIManager.Instance.mainPanel.transform);
                    currentActiveEventType = TappingEventType.BigFish;

                    TappingEventActive = true;
                    break;
                case TappingEventType.Rainbow:
                    // A rainbow already running is not duplicated; its duration grows by one
                    // baseDuration instead.
                    if (rainbowEvent == null)
                    {
                        rainbowEvent = Instantiate(rainbowEventPrefab, Globals.Instance.LevelManager.levelSetupParent);
                        rainbowEvent.Init();
                    }
                    else
                    {
                        rainbowEvent.IncreaseDuration(rainbowEvent.baseDuration);
                    }

                    break;
                case TappingEventType.Rhythm:
                    currentActiveEvent = Instantiate(rhythmEventPrefab, UIManager.Instance.mainPanel.transform);

                    currentActiveEventType = TappingEventType.Rhythm;

                    TappingEventActive = true;
                    break;
                default:
                    break;
            }

            //Only used for the TapEventButton, remove or make generic?
            if (TapEventStartedEvent != null)
            {
                TapEventStartedEvent(_nextEventType);
            }

            // Plays the start sound on a pooled audio source, which must be activated before
            // AudioManager can play on it.
            AudioSource audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.TapEventStarted);

            // Counter is raised before the timer reset. After the first event of the day the next
            // wait is 2 × base, then 3 × base, and so on.
            dailyTappingEventCount++;
            EventTimers.ResetTapEvent(dailyTappingEventCount);
            _tappingEventReady = false;
            // Clearing the type here makes the next SetupTappingEvent roll a fresh one. The
            // cleared value is written to save data and the button icon so both show no pending
            // event.
            _nextEventType = TappingEventType.Null;

            UIManager.Instance.mainPanel.tapEventButton.SwapIcon(_nextEventType);
            Global.Instance.CurrentGameData.eventData.nextEventType = _nextEventType;
            Global.Instance.CurrentGameData.eventData.dailyTappingEventCount = dailyTappingEventCount;
            UIManager.Instance.hud.tappingEvents.ToggleTappingEventButton();
        }
        #endregion

        #region Events

        /// <summary>
        /// Used both by tapping events and when loading a saved rainbow. An existing rainbow gets
        /// the extra time added rather than replaced.
        /// </summary>
        public void ActivateRainbow(float duration)
        {
            if (rainbowEvent == null)
            {
                rainbowEvent = Instantiate(rainbowEventPrefab, Globals.Instance.LevelManager.levelSetupParent);
                rainbowEvent.Init(duration);
            }
            else
            {
                rainbowEvent.IncreaseDuration(duration);
            }
        }

        public bool BigFishEventActive()
        {
            return currentActiveEventType == TappingEventType.BigFish;
        }

        public bool RainbowEventActive()
        {
            return rainbowEvent != null;
        }

        #endregion

        #region Data
        /// <summary>
        /// Runs only when a save exists, after EventTimers.LoadData. Each event is rebuilt from the
        /// saved durations, and rain and rainbow are then shortened by the time the app was closed.
        /// </summary>
        public void LoadEventData()
        {
            dailyTappingEventCount = Global.Instance.CurrentGameData.eventData.dailyTappingEventCount;

            //Load rain
            rainEvent.Activate(Global.Instance.CurrentGameData.eventData.rainDuration);
            rainEvent.UpdateTimer();

            //Load rainbow
            if(Global.Instance.CurrentGameData.eventData.rainbowDuration > 0)
            {
                ActivateRainbow(Global.Instance.CurrentGameData.eventData.rainbowDuration);
                // ActivateRainbow guarantees rainbowEvent is non-null here, so the offline time
                // can be taken off straight away.
                rainbowEvent.ReduceDuration(TimePassedChecker.GetTimePassedInSeconds());
            }

            //Load BossEvent
            if (Global.Instance.CurrentGameData.eventData.bossEventDurationRemaining > 0)
            {
                // The boss window prefab is spawned under the main panel and its BossEvent is
                // taken from the children. It is assumed to read its own remaining time from save
                // data.
                currentBossEvent = Instantiate(UIManager.Instance.bossEventWindowPrefab, UIManager.Instance.mainPanel.transform).GetComponentInChildren<BossEvent>();
            }

            //Handle daily restart
            if (Global.Instance.CurrentGameData.timeAtAppExit.Date < DateTime.Now.Date)
            {
                DailyReset();
            }

            //Get correct tap event type OnLoad
            if (Global.Instance.CurrentGameData.eventData.tappingEventProgress <= 0)
            {
                _nextEventType = Global.Instance.CurrentGameData.eventData.nextEventType;
            }
        }
        #endregion

        /// <summary>
        /// Resets the count both in memory and in save data before resetting the tap timer, so a
        /// later save cannot bring back the old count.
        /// </summary>
        private void DailyReset()
        {
            dailyTappingEventCount = 1;
            Global.Instance.CurrentGameData.eventData.dailyTappingEventCount = dailyTappingEventCount;
            EventTimers.DailyReset();
        }

        /// <summary>
        /// Called when the app regains focus. The day check comes first so the offline time is then
        /// taken off the fresh daily timer rather than the old one.
        /// </summary>
        public void OnFocusUpdateEventTimer()
        {
            if (Global.Instance.CurrentGameData.timeAtAppExit.Date < DateTime.Now.Date)
            {
                DailyReset();
            }

            // EventTimers.AdvanceTimers defaults includeBoosts to true here, so paid boosts also
            // lose the offline time. SkipTime instead leaves them alone unless asked.
            EventTimers.AdvanceTimers(TimePassedChecker.GetTimePassedInSeconds());
            rainEvent.UpdateTimer();

            //Should this be Global data instead? Problem is that it is not updated sense it's also in pause menu
            if (rainbowEvent != null)
            {
                rainbowEvent.ReduceDuration(TimePassedChecker.GetTimePassedInSeconds());
            }

            if (Global.Instance.CurrentGameData.eventData.bossEventDurationRemaining > 0)
            {
                currentBossEvent.ReduceTimer(TimePassedChecker.GetTimePassedInSeconds());
            }

            if(currentActiveChest != null)
            {
                currentActiveChest.AdvanceTimer(TimePassedChecker.GetTimePassedInSeconds());
            }
        }

        //Called when ad is reward after watching video
        public void SkipTime(int seconds, bool includeBoosts = false)
        {
            if (rainEvent.IsActive)
            {
                rainEvent.ReduceDuration(seconds);
            }

            if(rainbowEvent != null)
            {
                rainbowEvent.ReduceDuration(seconds);
            }

            if(currentActiveChest != null)
            {
                currentActiveChest.AdvanceTimer(seconds);
            }

            EventTimers.AdvanceTimers(seconds, includeBoosts);
        }

        /// <summary>
        /// Moves just the tap event countdown forward, leaving boss, chest and boosts as they are.
        /// </summary>
        public void SkipTapEventTime(int seconds)
        {
            EventTimers.AdvanceTapEventTimer(seconds);
        }

        #region BossEvent
        public void EnableBossEventElements()
        {
            UIManager.Instance.FadeCanvasGroup(UIManager.Instance.bossEventButtonCg, 1, false);
        }

        /// <summary>
        /// Ignored while a boss fight already exists, so repeated presses cannot spawn a second
        /// window.
        /// </summary>
        public void BossButtonPressed()
        {
            if(currentBossEvent != null)
            {
                Debug.Log("Boss event already active!!");
                return;
            }

            UIManager.Instance.mainPanel.bossEventButton.Hide();

            BossEvent.BossType type = BossEvent.BossType.Null;
            // Lakes 1 to 12 each have their own shark. Any other lake number leaves the type as
            // Null.
            switch (Globals.Instance.GridManager.currentLake)
            {
                case 1:
                    type = BossEvent.BossType.HornShark;
                    break;
                case 2:
                    type = BossEvent.BossType.AngelShark;
                    break;
                case 3:
                    type = BossEvent.BossType.WhitetipShark;
                    break;
                case 4:
                    type = BossEvent.BossType.BullShark;
                    break;
                case 5:
                    type = BossEvent.BossType.GoblinShark;
                    break;
                case 6:
                    type = BossEvent.BossType.MegamouthShark;
                    break;
                case 7:
                    type = BossEvent.BossType.TigerShark;
                    break;
                case 8:
                    type = BossEvent.BossType.ThresherShark;
                    break;
                case 9:
                    type = BossEvent.BossType.WhiteShark;
                    break;
                case 10:
                    type = BossEvent.BossType.GreenlandShark;
                    break;
                case 11:
                    type = BossEvent.BossType.BaskingShark;
                    break;
                case 12:
                    type = BossEvent.BossType.WhaleShark;
                    break;
            }

            ActivateBossEvent(type);
        }

        /// <summary>
        /// Spawns the boss window under the main panel and clears the ready flag. The window's
        /// BossEvent is not stored in currentBossEvent here.
        /// </summary>
        public void ActivateBossEvent(BossEvent.BossType eventType)
        {
            Instantiate(UIManager.Instance.bossEventWindowPrefab, UIManager.Instance.mainPanel.transform);
            _bossEventReady = false;
        }
        #endregion

        #region Chest
        public void ActivateChestEvent()
        {
            // The float overload of Random.Range includes both ends, so value lies in [0, 100].
            // Above 90 gives chestPrefabs[2] (about 10%), above 60 gives chestPrefabs[1] (about
            // 30%), and the rest get chestPrefabs[0]. chestPrefabs needs at least three entries.
            float value = UnityEngine.Random.Range(0, 100);

            if (value > 90)
            {
                currentActiveChest = Instantiate(chestPrefabs[2], Globals.Instance.LevelManager.currentLevelSetup.chestSpawnPoint);
            }
            else if(value > 60)
            {
                currentActiveChest = Instantiate(chestPrefabs[1], Globals.Instance.LevelManager.currentLevelSetup.chestSpawnPoint);
            }
            else
            {
                currentActiveChest = Instantiate(chestPrefabs[0], Globals.Instance.LevelManager.currentLevelSetup.chestSpawnPoint);
            }
        }

        /// <summary>
        /// Only the Timed type is handled, using the same prefab slot as the rarest random chest.
        /// Load is then called so the chest can pick up its saved state.
        /// </summary>
        public void LoadChestEvent(Chest.ChestType type) {
            switch (type)
            {
                case Chest.ChestType.Timed:
                    currentActiveChest = Instantiate(chestPrefabs[2], Globals.Instance.LevelManager.currentLevelSetup.chestSpawnPoint);
                    break;
            }

            currentActiveChest.Load();
        }

        #endregion

        #region Chest
        /// <summary>
        /// Called when a chest is done, so the chest countdown starts over from its base time with
        /// the chance back at zero.
        /// </summary>
        public void ChestFinished()
        {
            currentActiveChest = null;
            EventTimers.ResetChestEvent();
        }

        /// <summary>
        /// Drops the boss reference, which makes BossEventActive false, and restarts the boss
        /// countdown.
        /// </summary>
        public void BossEventFinished()
        {
            currentBossEvent = null;
            EventTimers.ResetBossEvent();
        }

        public void ActiveEventFinished(TappingEventType type)
        {
            if(TapEventEndedEvent != null)
            {
                TapEventEndedEvent(type);
            }
        }
        #endregion

        public enum EventType
        {
            Null = 0,
            Rain = 1,
            Rainbow = 2,
            BigFish = 3
        }

        public enum TappingEventType
        {
            Null = 0,
            Rainbow = 1,
            BigFish = 2,
            Rhythm = 3  
        }

        /// <summary>
        /// Counts how many boss entries have at least one catch, not the sum of all catches. Three
        /// bosses caught 1, 0 and 5 times give 2.
        /// </summary>
        public int GetTotalBossesCaught()
        {
            int amount = 0;
            var data = Global.Instance.CurrentGameData.bossData.datas;
            for (int i = 0; i < data.Count; i++)
            {
                if(data[i].amountCaught > 0)
                {
                    amount++;
                }
            }

            return amount;
        }
    }
}

/*
 * Counts down the tap, boss and chest event timers and the four timed boosts each frame, and
 * mirrors the remaining times into the event save data. When a countdown ends it calls
 * EventManager, which then readies or spawns the event. EventManager drives the other entry
 * points: LoadData then Init on startup, AdvanceTimers for offline time and skips, and the Reset
 * methods after an event ends. Each countdown has a private ready flag that pauses it until the
 * matching reset runs. The CurrentTimeUntil values keep the full length of each countdown, used to
 * scale the progress bars.
 */
using ClickerFishing.Data;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing
{
    public class EventTimers : MonoBehaviour
    {
        /// <summary>
        /// Base countdown lengths in seconds, set on the component. The tap wait is multiplied by
        /// the daily event count in ResetTapEvent.
        /// </summary>
        public float baseTimeUntilTapEvent;
        public float baseTimeUntilBossEvent;
        public float baseTimeUntilChestEvent;

        public float CurrentTimeUntilTapEvent { get; private set; }
        public float CurrentTimeUntilBossEvent { get; private set; }
        public float CurrentTimeUntilChestEvent { get; private set; }

        public UI.ProgressBar tapEventProgressBar;

        /// <summary>
        /// Remaining seconds on each countdown. Update counts them down each frame while the
        /// matching ready flag is false.
        /// </summary>
        public float tapEventTimer;
        public float bossEventTimer;
        public float chestEventTimer;
        /// <summary>
        /// Chance, out of 100, that a chest spawns each time the chest timer runs out. It grows
        /// after every miss and ResetChestEvent sets it back to 0.
        /// </summary>
        public float chestEventChance;

        /// <summary>
        /// Remaining seconds on each boost. A value above zero means the boost is running, and
        /// ActivateBoost adds new time on top.
        /// </summary>
        public float doubleIncomeTimer;
        public float doubleRareFishChanceTimer;
        public float doubleBaitChanceTimer;
        public float doubleGoldFishChanceTimer;

        /// <summary>
        /// While a ready flag is true its countdown is frozen. Only the Reset methods set these
        /// back to false.
        /// </summary>
        private bool _tapEventReady;
        private bool _bossEventReady;
        private bool _chestEventReady;
        private bool _allowBosses = true;
        private bool _allowChests = true;
        /// <summary>
        /// Tracks whether each boost is currently switched on in GameManager, so it is switched off
        /// only once, on the first frame its timer has run out.
        /// </summary>
        private bool _doubleIncome;
        private bool _doubleRareFishChance;
        private bool _doubleBaitChance;
        private bool _doubleGoldFishChance;

        public bool AreBossesAllowed {
            get { return _allowBosses; }
        }

        public bool AreChestsAllowed
        {
            get { return _allowChests; }
        }

        #region Init
        /// <summary>
        /// Must come after LoadData, since the tap progress bar is scaled by
        /// CurrentTimeUntilTapEvent, which LoadData sets.
        /// </summary>
        public void Init()
        {
            UIManager.Instance.mainPanel.tapEventButton.ShowProgressBar(CurrentTimeUntilTapEvent);
            StartCoroutine(InitBossTimer());

            Globals.Instance.GridManager.LakeChangedEvent += LakeChanged;
        }

        //Handles boss events and chests. Maybe tapping events as well
        private void LakeChanged(int newLake)
        {
            // A boss that was ready on the old lake is not kept; its countdown starts again from
            // the base time.
            if (Globals.Instance.EventManager.BossEventReady)
            {
                ResetBossEvent();
            }
        }

        //since the bossEvent is saved when exiting app we know the timer is 0 therefore we need to make our button appear
        //We wait one frame since at game start we call this before any saveFiles are loaded, setting it off
        private IEnumerator InitBossTimer()
        {
            // Waiting one frame lets EventManager load saved boss data first, so BossEventActive
            // and BossEventReady show the saved state rather than the defaults.
            yield return null;

            //Boss event is already active on game start, make sure that we previously pressed the button
            if (Globals.Instance.EventManager.BossEventActive)
            {
                UIManager.Instance.mainPanel.bossEventButton.Hide();
            }
            else if (Globals.Instance.EventManager.BossEventReady)
            {
                UIManager.Instance.mainPanel.bossEventButton.Show(true);
            }
            else
            {
                //There was no stored info in prefs, we set default time
                UIManager.Instance.mainPanel.bossEventButton.Show(false, Globals.Instance.EventManager.EventTimers.baseTimeUntilBossEvent);
            }
        }
        #endregion

        #region Update

        void Update()
        {
            EventData data = Global.Instance.CurrentGameData.eventData;
            float dt = Time.deltaTime;

            //Tapping event
            if (!_tapEventReady)
            {
                tapEventTimer -= dt;
                // The remaining tap time is saved every frame, so a restart resumes from here.
                // LoadEventData treats zero or less as an event already being ready.
                data.tappingEventProgress = tapEventTimer;
                //I want to update every frame
                tapEventProgressBar.UpdateProgressBar(tapEventTimer);
                UIManager.Instance.hud.tappingEvents.UpdateProgressBar(tapEventTimer, CurrentTimeUntilTapEvent);

                // When the tap countdown runs out, the ready flag stops further counting and
                // EventManager picks and shows the event type.
                if (tapEventTimer <= 0)
                {
                    _tapEventReady = true;
                    Globals.Instance.EventManager.SetupTappingEvent();

                    UIManager.Instance.mainPanel.tapEventButton.HideProgressBar();
                }
            }

            //Boss event
            if (!_bossEventReady && _allowBosses)
            {
                bossEventTimer -= dt;
                UIManager.Instance.mainPanel.bossEventButton.timer.UpdateProgressBar(bossEventTimer);
                data.bossEventTimer = bossEventTimer;

                if (bossEventTimer <= 0)
                {
                    _bossEventReady = true;
                    Globals.Instance.EventManager.SetupBossEvent();
                }
            }

            //Chest event
            if (!_chestEventReady && _allowChests)
            {
                chestEventTimer -= dt;

                if (chestEventTimer <= 0)
                {
                    // The float roll lies in [1, 100]. After ResetChestEvent the chance is 0, so
                    // the first roll always misses, and each miss retries one second later with
                    // 1.5 more chance. After k misses the chance is 1.5k, and after 67 misses it
                    // is 100.5, so that roll cannot miss.
                    float value = UnityEngine.Random.Range(1, 100);

                    if (value <= chestEventChance)
                    {
                        _chestEventReady = true;
                        Globals.Instance.EventManager.ActivateChestEvent();
                    }
                    else
                    {
                        chestEventTimer = 1;
                        chestEventChance += 1.5f;
                    }
                }
            }



            //Timed Boosts
            if (doubleIncomeTimer > 0)
            {
                doubleIncomeTimer -= dt;
                data.doubleIncomeTimer = doubleIncomeTimer;
            }
            else if (_doubleIncome)
            {
                Globals.Instance.GameManager.DoubleIncome = false;
                _doubleIncome = false;
            }

            if (doubleRareFishChanceTimer > 0)
            {
                doubleRareFishChanceTimer -= dt;
                data.doubleRareFishChanceTimer = doubleRareFishChanceTimer;
            }
            else if (_doubleRareFishChance)
            {
                Globals.Instance.GameManager.DoubleRareFishChance = false;
                _doubleRareFishChance = false;
            }

            if (doubleBaitChanceTimer > 0)
            {
                doubleBaitChanceTimer -= dt;
                data.doubleBaitChanceTimer = doubleBaitChanceTimer;
            }
            else if (_doubleBaitChance)
            {
                Globals.Instance.GameManager.DoubleBaitChance = false;
                _doubleBaitChance = false;
            }

            if (doubleGoldFishChanceTimer > 0)
            {
                doubleGoldFishChanceTimer -= dt;
                data.doubleGoldFishChanceTimer = doubleGoldFishChanceTimer;
            }
            else if (_doubleGoldFishChance)
            {
                Globals.Instance.GameManager.DoubleGoldFishChance = false;
                _doubleGoldFishChance = false;
            }
        }
        #endregion

        /// <summary>
        /// Called from EventManager, in turn called when app is focused and event is skipped
        /// </summary>
        /// <param name="amount">The time we want to advance the timers by in seconds</param>
        public void AdvanceTimers(float amount, bool includeBoosts = true)
        {
            // Timers are clamped at 0 rather than going negative, so a large skip just finishes a
            // countdown. Update then fires the ready logic on the next frame, because the ready
            // flags are left as they are here.
            if (!_tapEventReady)
            {
                tapEventTimer = Mathf.Max(tapEventTimer - amount, 0);
            }

            if (!_bossEventReady)
            {
                bossEventTimer = Mathf.Max(bossEventTimer - amount, 0);
            }

            if (!_chestEventReady)
            {
                chestEventTimer = Mathf.Max(chestEventTimer - amount, 0);
            }

            if(includeBoosts)
            {
                if (doubleIncomeTimer > 0)
                {
                    doubleIncomeTimer = Mathf.Max(doubleIncomeTimer - amount, 0);
                    Global.Instance.CurrentGameData.eventData.doubleIncomeTimer = doubleIncomeTimer;
                    // The boost stays on only if time remains. With doubleIncomeTimer at 120 and
                    // amount 300, the timer becomes 0 and DoubleIncome turns off straight away,
                    // without waiting for Update.
                    Globals.Instance.GameManager.DoubleIncome = _doubleIncome = doubleIncomeTimer > 0;
                }

                if (doubleRareFishChanceTimer > 0)
                {
                    doubleRareFishChanceTimer = Mathf.Max(doubleRareFishChanceTimer - amount, 0);
                    Global.Instance.CurrentGameData.eventData.doubleRareFishChanceTimer = doubleRareFishChanceTimer;
                    Globals.Instance.GameManager.DoubleRareFishChance = _doubleRareFishChance = doubleRareFishChanceTimer > 0;
                }

                if (doubleBaitChanceTimer > 0)
                {
                    doubleBaitChanceTimer = Mathf.Max(doubleBaitChanceTimer - amount, 0);
                    Global.Instance.CurrentGameData.eventData.doubleBaitChanceTimer = doubleBaitChanceTimer;
                    Globals.Instance.GameManager.DoubleBaitChance = _doubleBaitChance = doubleBaitChanceTimer > 0;
                }

                if (doubleGoldFishChanceTimer > 0)
                {
                    doubleGoldFishChanceTimer = Mathf.Max(doubleGoldFishChanceTimer - amount, 0);
                    Global.Instance.CurrentGameData.eventData.doubleGoldFishChanceTimer = doubleGoldFishChanceTimer;
                    Globals.Instance.GameManager.DoubleGoldFishChance = _doubleGoldFishChance = doubleGoldFishChanceTimer > 0;
                }
            }
        }

        //Advance just tapEventTimers (Ad reward)
        public void AdvanceTapEventTimer(float amount)
        {
            if (!_tapEventReady)
            {
                tapEventTimer = Mathf.Max(tapEventTimer - amount, 0);
            }
        }

        #region Reset
        /// <summary>
        /// Restarts the boss countdown from the base time, clears the ready flag here and in
        /// EventManager, and puts the button back into countdown mode.
        /// </summary>
        public void ResetBossEvent()
        {
            CurrentTimeUntilBossEvent = baseTimeUntilBossEvent;
            Global.Instance.CurrentGameData.eventData.timeUntilNextBossEvent = CurrentTimeUntilBossEvent;
            bossEventTimer = CurrentTimeUntilBossEvent;
            _bossEventReady = false;
            Globals.Instance.EventManager.BossEventReady = false;
            UIManager.Instance.mainPanel.bossEventButton.Show(false, CurrentTimeUntilBossEvent);
        }

        public void ResetTapEvent(int dailyTapEventsCount)
        {
            // With a base of 300 seconds and a count of 3, the next tap event waits 900 seconds.
            // This full length is also saved and used to scale the progress bar.
            CurrentTimeUntilTapEvent = baseTimeUntilTapEvent * dailyTapEventsCount;
            Global.Instance.CurrentGameData.eventData.timeUntilNextTappingEvent = CurrentTimeUntilTapEvent;
            UIManager.Instance.mainPanel.tapEventButton.ShowProgressBar(CurrentTimeUntilTapEvent);
            tapEventTimer = CurrentTimeUntilTapEvent;
            _tapEventReady = false;
        }

        public void ResetChestEvent()
        {
            CurrentTimeUntilChestEvent = baseTimeUntilChestEvent;
            chestEventTimer = CurrentTimeUntilChestEvent;
            chestEventChance = 0;
            _chestEventReady = false;
        }

        /// <summary>
        /// Sets the tap countdown back to a single base wait and saves it. It does not change the
        /// ready flag, so an event that is already waiting stays waiting.
        /// </summary>
        public void DailyReset()
        {
            CurrentTimeUntilTapEvent = baseTimeUntilTapEvent;
            Global.Instance.CurrentGameData.eventData.timeUntilNextTappingEvent = CurrentTimeUntilTapEvent;
            tapEventTimer = CurrentTimeUntilTapEvent;
            Global.Instance.CurrentGameData.eventData.tappingEventProgress = tapEventTimer;
        }
        #endregion

        /// <summary>
        /// dataExists is true when a save file exists. The saved remaining times are restored and
        /// then reduced by the time passed while the app was closed.
        /// </summary>
        public void LoadData(bool dataExists)
        {
            EventData data = Global.Instance.CurrentGameData.eventData;

            if (dataExists)
            {                
                CurrentTimeUntilTapEvent = data.timeUntilNextTappingEvent;
                tapEventTimer = data.tappingEventProgress;

                CurrentTimeUntilBossEvent = data.timeUntilNextBossEvent;
                bossEventTimer = data.bossEventTimer;

                // Boosts are restored with the tier-1 type of each family. Every tier has the same
                // effect, so only the saved duration matters.
                if (data.doubleIncomeTimer > 0)
                    ActivateBoost(Shop.Shop.BoostType.DoubleIncome1, data.doubleIncomeTimer);

                if (data.doubleRareFishChanceTimer > 0)
                    ActivateBoost(Shop.Shop.BoostType.DoubleRareFishRate1, data.doubleRareFishChanceTimer);

                if (data.doubleBaitChanceTimer > 0)
                    ActivateBoost(Shop.Shop.BoostType.DoubleBaitChance1, data.doubleBaitChanceTimer);

                if (data.doubleGoldFishChanceTimer > 0)
                    ActivateBoost(Shop.Shop.BoostType.DoubleGoldFishChance1, data.doubleGoldFishChanceTimer);

                // A boss fight that was running at save time keeps the boss countdown paused until
                // it finishes and ResetBossEvent runs.
                if (data.bossEventDurationRemaining > 0)
                {
                    _bossEventReady = true;
                }

                if (data.timedChestTimer > 0)
                {
                    _chestEventReady = true;
                    Globals.Instance.EventManager.LoadChestEvent(Chest.ChestType.Timed);
                }

                // Runs after the boosts are restored, and includeBoosts defaults to true, so
                // restored boosts also lose the offline time.
                AdvanceTimers(Systems.TimePassedChecker.GetTimePassedInSeconds());
            }
            else
            {
                // With no save, both countdowns start from their base lengths and those lengths
                // are written into the new save data.
                CurrentTimeUntilTapEvent = baseTimeUntilTapEvent;
                data.timeUntilNextTappingEvent = CurrentTimeUntilTapEvent;
                tapEventTimer = CurrentTimeUntilTapEvent;

                CurrentTimeUntilBossEvent = baseTimeUntilBossEvent;
                data.timeUntilNextBossEvent = CurrentTimeUntilBossEvent;
                bossEventTimer = CurrentTimeUntilBossEvent;
            }
        }

        #region Boosts
        /// <summary>
        /// The four tiers of each boost share one timer and flag. New duration adds to any time
        /// left, so 300 seconds left plus a 600-second purchase gives 900.
        /// </summary>
        public void ActivateBoost(Shop.Shop.BoostType type, float duration)
        {
            switch (type)
            {
                case Shop.Shop.BoostType.DoubleIncome1:
                case Shop.Shop.BoostType.DoubleIncome2:
                case Shop.Shop.BoostType.DoubleIncome3:
                case Shop.Shop.BoostType.DoubleIncome4:
                    _doubleIncome = true;
                    doubleIncomeTimer += duration;
                    Globals.Instance.GameManager.DoubleIncome = true;
                    break;
                case Shop.Shop.BoostType.DoubleBaitChance1:
                case Shop.Shop.BoostType.DoubleBaitChance2:
                case Shop.Shop.BoostType.DoubleBaitChance3:
                case Shop.Shop.BoostType.DoubleBaitChance4:
                    _doubleBaitChance = true;
                    doubleBaitChanceTimer += duration;
                    Globals.Instance.GameManager.DoubleBaitChance = true;
                    break;
                case Shop.Shop.BoostType.DoubleRareFishRate1:
                case Shop.Shop.BoostType.DoubleRareFishRate2:
                case Shop.Shop.BoostType.DoubleRareFishRate3:
                case Shop.Shop.BoostType.DoubleRareFishRate4:
                    _doubleRareFishChance = true;
                    doubleRareFishChanceTimer += duration;
                    Globals.Instance.GameManager.DoubleRareFishChance = true;
                    break;
                case Shop.Shop.BoostType.DoubleGoldFishChance1:
                case Shop.Shop.BoostType.DoubleGoldFishChance2:
                case Shop.Shop.BoostType.DoubleGoldFishChance3:
                case Shop.Shop.BoostType.DoubleGoldFishChance4:
                    _doubleGoldFishChance = true;
                    doubleGoldFishChanceTimer += duration;
                    Globals.Instance.GameManager.DoubleGoldFishChance = true;
                    break;
            }
        }

        /// <summary>
        /// Same effect as ActivateBoost with a DoubleIncome type. The single-boost methods below do
        /// the same for their own boost.
        /// </summary>
        public void ActivateDoubleIncome(float duration)
        {
            _doubleIncome = true;
            Globals.Instance.GameManager.DoubleIncome = true;
            doubleIncomeTimer += duration;
        }

        public void ActivateDoubleGoldFish(float duration)
        {
            _doubleGoldFishChance = true;
            Globals.Instance.GameManager.DoubleGoldFishChance = true;
            doubleGoldFishChanceTimer += duration;
        }

        public void ActivateDoubleRare(float duration)
        {
            _doubleRareFishChance = true;
            Globals.Instance.GameManager.DoubleRareFishChance = true;
            doubleRareFishChanceTimer += duration;
        }

        public void ActivateDoubleBait(float duration)
        {
            _doubleBaitChance = true;
            Globals.Instance.GameManager.DoubleBaitChance = true;
            doubleBaitChanceTimer += duration;
        }
        #endregion

        /// <summary>
        /// The button refresh is run again, one frame later, so the boss button matches the new
        /// setting and the current boss state.
        /// </summary>
        public void AllowBosses(bool allow)
        {
            _allowBosses = allow;

            StartCoroutine(InitBossTimer());
        }

        /// <summary>
        /// Only the flag changes. A paused chest countdown continues from where it stopped when
        /// chests are allowed again.
        /// </summary>
        public void AllowChests(bool allow)
        {
            _allowChests = allow;
        }
    }
}

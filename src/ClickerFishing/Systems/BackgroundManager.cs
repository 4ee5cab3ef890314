/*
 * Handles saving and idle rewards around the app's lifecycle. Update autosaves GameData at a fixed
 * interval, and losing focus saves immediately, stamps timeAtAppExit, schedules local
 * notifications for timers still running and records when the pause began. Regaining focus cancels
 * those notifications, credits fish earned while away if more than five seconds passed, and tells
 * the grid, event, shop and investing systems to catch up. Autosave and focus-loss saves share one
 * clock, _eventTime, so a focus-loss save restarts the autosave interval.
 */
using System;
using UnityEngine;

namespace ClickerFishing.Systems
{
    public class BackgroundManager : MonoBehaviour
    {
        /// <summary>
        /// Defaults to component creation time, so a focus gain with no earlier focus loss measures
        /// idle time from then.
        /// </summary>
        private DateTime _dateTimeWhenPaused = DateTime.Now;
        /// <summary>
        /// Decides whether the away popup shows; set on focus loss, and left at its previous value
        /// when AdManager.Ads is null.
        /// </summary>
        private bool _showFishGainedWhilePaused = false;

        private float _autoSaveTimer = 0f;
        private float _eventTime = 0f;

        public float autoSaveIntervalInMinutes = 5f;

        public bool savingEnabled = true;

        private void Awake()
        {
            // The interval is converted to seconds once, here, so changing
            // autoSaveIntervalInMinutes later has no effect; the default 5 minutes gives a save
            // every 300 seconds.
            _autoSaveTimer = autoSaveIntervalInMinutes * 60;
            _eventTime = Time.time;
        }

        private void Start()
        {
            // Cancels pending local notifications as soon as the app starts running.
            LocalNotifications.CancelNotifications();
        }

        private void Update()
        {
            AutoSave();
        }

        private void AutoSave()
        {
            // Checked every frame, but saves only when savingEnabled is set and the interval has
            // passed since the last save of either kind; _eventTime then restarts the count.
            if (savingEnabled && Time.time - _eventTime >= _autoSaveTimer)
            {
                Debug.Log("Autosaved");
                Global.Instance.SaveManager.Save(Global.Instance.CurrentGameData, "GameData");
                _eventTime = Time.time;
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            if (!focus && savingEnabled)
            {
                Debug.Log("Saved");
                // Stamped before saving so the stored GameData carries the exit time.
                Global.Instance.CurrentGameData.timeAtAppExit = DateTime.Now;
                Global.Instance.SaveManager.Save(Global.Instance.CurrentGameData, "GameData");
                _eventTime = Time.time;
            }

            // Set local notifications when losing focus
            if (!focus)
            {
                // Each notification is scheduled only when its timer has more than 30 seconds
                // left. The int cast drops fractions, so 30.9 seconds of rain counts as 30 and is
                // skipped.
                if ((int)Globals.Instance.EventManager.rainEvent.GetDurationLeft() > 30)
                {
                    LocalNotifications.SetRainEndNotification((int)Globals.Instance.EventManager.rainEvent.GetDurationLeft());
                }

                if (Globals.Instance.EventManager.EventTimers.tapEventTimer > 30f)
                {
                    LocalNotifications.TapEventNotification((int)Globals.Instance.EventManager.EventTimers.tapEventTimer);
                }

                if ((int)Globals.Instance.GridManager.GoldSlotTimer > 30)
                {
                    LocalNotifications.SetGoldBlockNotification((int)Globals.Instance.GridManager.GoldSlotTimer);
                }

                if (Globals.Instance.EventManager.BossEventActive)
                {
                    // Warns one hour before the boss event ends by firing at TimeLeft minus 3600
                    // seconds, and only when that leaves over 30 seconds; with 4000 seconds left
                    // the notification fires in 400 seconds.
                    if (Globals.Instance.EventManager.currentBossEvent.TimeLeft > 3630f)
                    {
                        LocalNotifications.SetBossEvent1HourNotification((int)Globals.Instance.EventManager.currentBossEvent.TimeLeft - (60 * 60));
                    }
                }
                else
                {
                    // Without an active boss event, announces the next one when its countdown
                    // exceeds 30 seconds.
                    if (Globals.Instance.EventManager.EventTimers.bossEventTimer > 30f)
                    {
                        LocalNotifications.SetBossEventIncomingNotification((int)Globals.Instance.EventManager.EventTimers.bossEventTimer);
                    }
                }

                if (Globals.Instance.EventManager.currentActiveChest != null && Globals.Instance.EventManager.currentActiveChest.chestType == Chest.ChestType.Timed)
                {
                    TimedChest timedChest = Globals.Instance.EventManager.currentActiveChest as TimedChest;
                    if (timedChest.UnlockTimer > 30f)
                    {
                        LocalNotifications.SetTimedChestNotification((int)timedChest.UnlockTimer);
                    }
                }

                // The idle-gains reminder is always scheduled 3600 seconds after focus loss,
                // whatever the other timers are.
                LocalNotifications.SetIdleGainsNotification(3600);
            }
            else
            {
                // Regaining focus cancels the pending notifications, including those scheduled
                // above.
                LocalNotifications.CancelNotifications();
            }

            

            if (!focus)
            {
                // Keep track of when the app was paused
                _dateTimeWhenPaused = DateTime.Now;

                // If any ad is playing, hide popups
                if (Global.Instance.AdManager.Ads != null)
                {
                    // The popup is suppressed when focus was lost during a rewarded ad or an
                    // in-app purchase, so returning from those does not show the away summary.
                    _showFishGainedWhilePaused = !Global.Instance.AdManager.Ads.ShowingRewardedAd && !Globals.Instance.FrameworkBindings.InAppPurchase.PurchaseInProgress;
                }
            }
            else
            {
                // Calculate the time passed between pausing and resuming
                TimeSpan timeSpan = DateTime.Now - _dateTimeWhenPaused;
                // Absences of five seconds or less grant no fish; the grid, event, shop and
                // investing updates below still run.
                if (timeSpan.TotalSeconds > 5f)
                {
                    decimal fishGained = 0m;
                    try
                    {
                        // An OverflowException from the idle calculation is caught and the gain is
                        // clamped to decimal.MaxValue, so a very long absence caps the fish
                        // instead of aborting the resume handler.
                        fishGained = TimePassedChecker.CalculateIdleFishGains(timeSpan);
                    }
                    catch(OverflowException e)
                    {
                        Debug.Log($"BackgroundManager: {e.Message}");
                        fishGained = decimal.MaxValue;
                    }
                    
                    // Amounts below one fish, including 0, are dropped; the fish are added even
                    // when the popup is suppressed.
                    if (fishGained >= 1)
                    {
                        if (_showFishGainedWhilePaused)
                        {
                            // Show popup
                            UI.UIManager.Instance.ShowFishGainedWhileAway(fishGained);
                        }

                        // Add fish to inventory
                        Globals.Instance.GameManager.AddFish(fishGained);
                    }
                }

                // Reset timer when regaining focus.
                Globals.Instance.GridManager.UpdateTimer();

                Globals.Instance.EventManager.OnFocusUpdateEventTimer();

                UI.UIManager.Instance.shopPopup.rainHolder.ResetAdsWatched(false);

                UI.UIManager.Instance.shopPopup.timeskipHolder.ResetAdsWatched(false);

                // Investing catches up using TimePassedChecker's own measure of elapsed seconds,
                // not the timeSpan computed above.
                Globals.Instance.Player.Investing.SkipCycles(TimePassedChecker.GetTimePassedInSeconds());
            }
        }
    }
}

/*
 * Runs a chest that unlocks after a countdown and grants a perk upgrade. Awake sets the unlock
 * price and time from the current level and picks one of the level's three perks that can still
 * take a chest bonus; if none can, it expires at once. Update counts the unlock timer down, saving
 * and displaying it, and unlocks when it runs out. From then on the inherited expiry timer runs,
 * paused by Open until ResumeTimer. The chest expires and is destroyed when that timer reaches
 * zero or when rewards are given or claimed.
 */
using ClickerFishing.UI;
using ClickerFishing.Systems;
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing
{
    public class TimedChest : Chest
    {
        public delegate void ChestUnlocked();
        public event ChestUnlocked ChestUnlockedEvent;

        public int rewardPerkIndex;
        public TextMeshProUGUI timer;
        public Transform unlockingPopupPrefab;

        private float _unlockTimer;

        public bool Unlocked
        {
            get;
            private set;
        }

        public float UnlockTimer
        {
            get
            {
                return _unlockTimer;
            }
        }

        public int UnlockPrice
        {
            get;
            private set;
        }

        protected override void Awake()
        {
            base.Awake();
            SetUnlockTimeAndCost();
            // With no eligible perk, the chest expires straight away, which destroys it.
            rewardPerkIndex = GetRewardIndex();

            if (rewardPerkIndex < 0)
            {
                Expire();
            }
        }

        private void Update()
        {
            // The expiry countdown below only advances while _runTimer is set, which Unlock turns
            // on.
            if (_timer <= 0)
            {
                Expire();
            }

            if(!Unlocked)
            {
                // The zero check comes before the decrement, so unlocking happens on the frame
                // after the countdown crosses zero, and that frame still decrements and saves once
                // more. This countdown ignores _runTimer, so StopTimer does not pause it.
                if (_unlockTimer <= 0)
                {
                    Unlock();
                }

                _unlockTimer -= Time.deltaTime;
                Global.Instance.CurrentGameData.eventData.timedChestTimer = _unlockTimer;
                timer.text = NumberFormatter.FormatTimeLeft(_unlockTimer);
            }

            if(_runTimer)
            {
                _timer -= Time.deltaTime;
            }
        }

        public void Unlock()
        {
            Unlocked = true;
            _runTimer = true;
            timer.gameObject.SetActive(false);
            if (ChestUnlockedEvent != null)
            {
                ChestUnlockedEvent();
            }
        }

        public override void Open()
        {
            if (opened)
            {
                return;
            }

            base.Open();

            // The popup is parented to the main panel without keeping world position. Opening also
            // pauses the expiry countdown.
            TimedChestPopup popup = Instantiate(unlockingPopupPrefab, UIManager.Instance.mainPanel.transform, false).GetComponent<TimedChestPopup>();
            popup.Init(this);
            popup.perkText.text = "PERK UPGRADE!";
            _runTimer = false;
        }

        public void GiveRewards()
        {
            Expire();
        }

        public override void RewardsClaimed()
        {
            Expire();
        }

        public override void Expire()
        {
            base.Expire();
            Global.Instance.CurrentGameData.eventData.timedChestTimer = 0;
            Destroy(gameObject);
        }

        public override void Load()
        {
            // Replaces the timer set in Awake with the saved value, then subtracts the seconds
            // TimePassedChecker reports. A result at or below zero unlocks on the next Update.
            _unlockTimer = Global.Instance.CurrentGameData.eventData.timedChestTimer;
            AdvanceTimer(TimePassedChecker.GetTimePassedInSeconds());
        }

        public override void AdvanceTimer(float amount)
        {
            _unlockTimer -= amount;
        }

        public void StopTimer()
        {
            timer.gameObject.SetActive(false);
            _runTimer = false;
        }

        public void ResumeTimer()
        {
            // While locked, only the countdown text comes back; the expiry timer resumes only once
            // the chest is unlocked.
            if (!Unlocked)
            {
                timer.gameObject.SetActive(true);
            }
            if (Unlocked)
            {
                _runTimer = true;
            }
        }

        public int GetRewardIndex()
        {
            int level = Globals.Instance.LevelManager.currentLevel;
            // Each level owns three consecutive perks, so level L checks indexes 3L-3 to 3L-1;
            // level 2, for example, checks 3, 4 and 5. Perks that already have three chest bonuses
            // are skipped.
            int perkRange = level * 3;

            List<int> indexes = new List<int>();

            for (int i = perkRange - 3; i < perkRange; i++)
            {
                if (Globals.Instance.Player.PerkManager.playerPerks[i].ChestBonusCount < 3)
                {
                    indexes.Add(i);
                }
            }

            if (indexes.Count > 0)
            {
                // The int overload of Random.Range excludes its maximum, so each eligible index
                // has equal odds.
                return indexes[UnityEngine.Random.Range(0, indexes.Count)];
            }
            else
            {
                Debug.LogError("TimedChest: No upgradeable Perks found!");
                return -1;
            }
        }

        public void SetUnlockTimeAndCost()
        {
            // Levels outside 1 to 12 leave UnlockPrice unchanged. On the first call that is 0,
            // which gives a zero timer that unlocks on the first Update.
            switch (Globals.Instance.LevelManager.currentLevel)
            {
                case 1:
                    UnlockPrice = 4;
                    break;
                case 2:
                    UnlockPrice = 8;
                    break;
                case 3:
                    UnlockPrice = 12;
                    break;
                case 4:
                    UnlockPrice = 20;
                    break;
                case 5:
                    UnlockPrice = 30;
                    break;
                case 6:
                    UnlockPrice = 38;
                    break;
                case 7:
                    UnlockPrice = 48;
                    break;
                case 8:
                    UnlockPrice = 60;
                    break;
                case 9:
                    UnlockPrice = 72;
                    break;
                case 10:
                    UnlockPrice = 88;
                    break;
                case 11:
                    UnlockPrice = 104;
                    break;
                case 12:
                    UnlockPrice = 120;
                    break;
                default:
                    break;
            }

            // Each price unit adds two minutes of unlock time. Level 3's price of 12 gives 1440
            // seconds, or 24 minutes.
            _unlockTimer = UnlockPrice * 2 * 60;
        }

        public override void OnMouseDown()
        {
            // Clicks that the UI reports as blocked don't open the chest.
            if (UIManager.Instance.TapBlockedByUI())
            {
                return;
            }

            Open();
        }
    }
}

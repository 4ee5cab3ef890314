/*
 * Runs an ad chest that counts down and removes itself unless it is opened first, and pays gold
 * fish scaled to the current level. Awake fixes the reward once and starts the countdown, and
 * Update calls Expire when the inherited timer runs out. Expire destroys the object. A tap opens
 * the chest, which spawns a popup that is given this chest and stops the countdown. GiveRewards
 * adds the gold fish and then expires, while RewardsClaimed expires without adding any.
 */
using ClickerFishing.UI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing
{
    public class AdChest : Chest
    {
        private int _goldFishReward;
        public int GoldFishReward { get { return _goldFishReward; } }
        public Transform openingPopupPrefab;

        protected override void Awake()
        {
            base.Awake();
            _runTimer = true;
            //Calculate the reward for the gold goldfish
            _goldFishReward = CalculateGoldFishReward();
        }

        private void Update()
        {
            if (!_runTimer) { return; }
            // Expire only destroys the object at the end of the frame, so the decrement below
            // still runs once in this frame.
            if (_timer <= 0) { Expire(); }
            _timer -= Time.deltaTime;
        }

        public override void Open()
        {
            // Once opened is set, any further opens return here, so only one popup is ever
            // spawned.
            if (opened == true) { return; }

            base.Open();
            //Spawn the popup
            AdChestPopup popup = Instantiate(openingPopupPrefab, UIManager.Instance.mainPanel.transform, false).GetComponent<AdChestPopup>();
            popup.Init(this);
            popup.rewardText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">{_goldFishReward.ToString()}";

            // Stopping the countdown keeps Update from destroying the chest while its popup is on
            // screen.
            _runTimer = false;
        }

        public int CalculateGoldFishReward()
        {
            int chestLevel = Systems.Globals.Instance.LevelManager.currentLevel;
            int reward = 0;

            // Levels 1 to 12 use a fixed table, so level 5 gives 18; any other level falls to
            // default and yields 0.
            switch (chestLevel)
            {
                case 1:
                    reward = 5;
                    break;
                case 2:
                    reward = 8;
                    break;
                case 3:
                    reward = 10;
                    break;
                case 4:
                    reward = 13;
                    break;
                case 5:
                    reward = 18;
                    break;
                case 6:
                    reward = 25;
                    break;
                case 7:
                    reward = 33;
                    break;
                case 8:
                    reward = 45;
                    break;
                case 9:
                    reward = 63;
                    break;
                case 10:
                    reward = 88;
                    break;
                case 11:
                    reward = 120;
                    break;
                case 12:
                    reward = 160;
                    break;
                default:
                    break;
            }
            
            return reward;
        }

        public void GiveRewards()
        {
            //Add the goldfish
            Systems.Globals.Instance.GameManager.GoldFish += _goldFishReward;
            Expire();
        }

        /// <summary>
        /// This path removes the chest without adding any gold fish, unlike GiveRewards.
        /// </summary>
        public override void RewardsClaimed()
        {
            Expire();
        }


        public override void Expire()
        {
            base.Expire();
            Destroy(gameObject);
        }

        public void StopTimer()
        {
            _runTimer = false;
        }
        public void ResumeTimer()
        {
            _runTimer = true;
        }

        public override void OnMouseDown()
        {
            //also calling open directly because it has distinct behaviour from the base.open
            if (UIManager.Instance.TapBlockedByUI()) { return; }

            Open();
        }

    }
}

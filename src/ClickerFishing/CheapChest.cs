/*
 * A chest on a countdown. Awake works out the fish reward before the base Awake runs and then
 * starts the timer, and Update expires and destroys the chest when time runs out. Opening it stops
 * the timer and shows a popup offering the reward, and claiming the reward also expires the chest.
 */
using UnityEngine;
using UnityEngine.Events;
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing
{
    public class CheapChest : Chest
    {
        public Transform watchAdPopupPrefab;

        public decimal fishReward;

        protected override void Awake()
        {
            fishReward = CalculateFishReward();
            base.Awake();

            _runTimer = true;
        }

        private void Update()
        {
            if (_runTimer == false)
                return;

            if (_timer <= 0f)
            {
                Expire();
            }

            // The decrement comes after the expiry check, so expiry happens on the frame after the
            // timer reaches zero.
            _timer -= Time.deltaTime;
        }

        public override void Open()
        {
            // The opened flag keeps repeated clicks from opening more popups.
            if (opened)
                return;

            base.Open();

            CheapChestPopup popup = Instantiate(watchAdPopupPrefab, UIManager.Instance.mainPanel.transform, false).GetComponent<CheapChestPopup>();
            popup.Init(this);
            popup.rewardText.text = $"<sprite=\"iconsUI\" name=\"fish02\">{NumberFormatter.FormatNumber(fishReward)}";

            _runTimer = false;
        }
        public override void Expire()
        {
            base.Expire();
            Destroy(this.gameObject);
        }

        public decimal CalculateFishReward()
        {
            // Last tile price divided by the current level squared, floored: price 900 at level 3
            // gives 900 / 9 = 100 fish.
            decimal fishReward = decimal.Floor(Globals.Instance.GridManager.GetLastTilePrice() / (decimal)Mathf.Pow(Globals.Instance.LevelManager.currentLevel, 2f));

            return fishReward;
        }

        public void StopTimer()
        {
            _runTimer = false;
        }

        public void ResumeTimer()
        {
            _runTimer = true;
        }

        public override void RewardsClaimed()
        {
            Expire();
        }

        public override void OnMouseDown()
        {
            if (UIManager.Instance.TapBlockedByUI())
                return;

            Open();
        }
    }
}

/*
 * Chest popup whose reward is a lasting bonus to one player perk, claimable for free once the
 * chest is unlocked or early by paying its goldfish price. Init binds the chest and must run
 * before the first Update, which shows the remaining time while the chest is locked. Granting the
 * reward raises the perk's chest bonus and plays a DOTween animation of it; when the animation
 * ends, RewardsClaimed notifies the chest and closes the popup. Closing also closes the chest and
 * resumes its timer before the inherited Close destroys the popup.
 */
using System.Collections;
using TMPro;
using DG.Tweening;
using UnityEngine;
using ClickerFishing.Shop;
using UnityEngine.UI;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class TimedChestPopup : ChestPopup
    {
        public TimedChest chest;

        /// <summary>
        /// Degrees per second that the reward image spins while it is shown.
        /// </summary>
        public float rotationSpeed;
        
        public Button purchaseButton;
        public CanvasGroup popupBaseCanvasGroup;

        public TextMeshProUGUI perkText;
        public TextMeshProUGUI perkRewardText;
        public TextMeshProUGUI timerText;

        public Transform rewardImage;

        private float _unlockTimer;

        public void Init(TimedChest chest)
        {
            this.chest = chest;
            if (chest.Unlocked)
            {
                // Unlocked chests show the claim label, which reuses the idle production button
                // text.
                purchaseButton.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("IdleProduction_Button");
            }
            else
            {
                purchaseButton.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("<sprite=\"iconsUI\" name=\"goldfish01\">{0}", chest.UnlockPrice);
                // Locked chests show the price and switch to the claim label when the chest raises
                // its unlock event.
                chest.ChestUnlockedEvent += UpdateButton;
            }
        }

        void OnEnable()
        {
            title.text = Language.Get("Chest_Timed_Title");
            description1.text = Language.Get("Chest_Timed_Description1");
            description2.text = Language.Get("Chest_Timed_Description2");          
        }

        protected void OnDestroy()
        {
            if (chest != null)
            {
                // Unsubscribing keeps the chest from calling UpdateButton on this popup after
                // Close has destroyed it.
                chest.ChestUnlockedEvent -= UpdateButton;
            }
        }

        protected void Update()
        {
            if (!chest.Unlocked)
            {
                // The text is not refreshed once the chest is unlocked, so it keeps its last
                // value.
                timerText.text = Systems.NumberFormatter.FormatTimeLeft(chest.UnlockTimer, 2);
            }
        }

        private void UpdateButton()
        {
            purchaseButton.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("IdleProduction_Button");
        }

        protected override void GiveRewards()
        {
            // Guards against a second claim, which would raise the perk bonus twice.
            if (_rewardsGiven)
                return;

            base.GiveRewards();
         
            // rewardPerkIndex must be a valid index into playerPerks.
            Globals.Instance.Player.PerkManager.playerPerks[chest.rewardPerkIndex].IncreaseChestBonus();
           
            StartCoroutine(RewardRoutine());
        }

        public void PurchasePressed()
        {
            if (chest.Unlocked)
            {
                GiveRewards();
            }
            else
            {
                // For example, a price of 30 with 40 goldfish leaves 10 and grants the reward;
                // with only 10 goldfish the player is sent elsewhere instead.
                if (Globals.Instance.GameManager.GoldFish >= chest.UnlockPrice)
                {
                    Globals.Instance.GameManager.GoldFish -= chest.UnlockPrice;
                    GiveRewards();
                }
                else
                {
                    // When goldfish are short and even the bowl's stock cannot cover the price,
                    // the shop opens on the goldfish page; otherwise the bowl opens. A price of 30
                    // with 50 in the bowl opens the bowl, while 20 in the bowl opens the shop.
                    if (chest.UnlockPrice > Shop.Shop.GoldFishInBowl)
                    {
                        UIManager.Instance.shopPopup.Open();
                        UIManager.Instance.shopPopup.NavigateTo(ShopPopup.ContentType.Goldfish);
                    }
                    else
                    {
                        UIManager.Instance.hud.bowl.Open();
                    }
                }
            }
        }

        public override void Close()
        {
            if (chest != null)
            {
                chest.Close();
                chest.ResumeTimer();
            }

            // The chest is closed and its timer resumed before base Close destroys this popup.
            base.Close();
        }

        protected override void RewardsClaimed()
        {
            chest.RewardsClaimed();
            Close();
        }

        public override IEnumerator RewardRoutine()
        {
            int rewardIndex = chest.rewardPerkIndex;
            perkText.text = Language.Get("Chest_Timed_Reward");
            PerkBase targetPerk = Globals.Instance.Player.PerkManager.playerPerks[rewardIndex];
            // Shows the perk name and its bonus as a percentage; a chestBonusEffect of 0.25 reads
            // +25%.
            perkRewardText.text = string.Format("{0} {1}!", Language.Get(targetPerk.nameKey), "+" + (targetPerk.chestBonusEffect * 100f).ToString() + "%");

            Sequence currentSequence = DOTween.Sequence();
            rewardImage.gameObject.SetActive(true);
            // Fades the popup base out over 0.2 s, then scales the image up with a bounce while
            // both texts scale up alongside it over 0.5 s.
            currentSequence.Append(popupBaseCanvasGroup.DOFade(0.0f, 0.2f));
            currentSequence.Append(rewardImage.DOScale(1, 0.5f).SetEase(Ease.OutBounce));           
            currentSequence.Join(perkRewardText.rectTransform.DOScale(1, 0.5f));
            currentSequence.Join(perkText.rectTransform.DOScale(1, 0.5f));
            currentSequence.Play();

            // Waits about 0.7 s, until the intro sequence stops playing.
            yield return new WaitWhile(() => currentSequence.IsPlaying());

            float duration = 5;
            // Spins the reward for up to 5 seconds; any key or mouse button press ends the spin
            // early.
            while (duration > 0)
            {
                duration -= Time.deltaTime;
                rewardImage.transform.localEulerAngles += new Vector3(0, 0, rotationSpeed * Time.deltaTime);
                if (Input.anyKeyDown)
                {
                    duration = 0;
                }
                yield return null;
            }

            currentSequence = DOTween.Sequence();
            currentSequence.Append(rewardImage.DOScale(0, 0.5f));
            currentSequence.Join(perkRewardText.rectTransform.DOScale(0, 0.5f));
            currentSequence.Join(perkText.rectTransform.DOScale(0, 0.5f));
            currentSequence.Play();
            // On completion RewardsClaimed runs, which notifies the chest and closes and destroys
            // the popup; the routine itself returns before this outro ends.
            currentSequence.OnComplete(() =>
            {
                RewardsClaimed();
            });
        }
    }
}

/*
 * Drives the shop's rain section: it shows the time left on the rain event, the rain description
 * with the rain-hat perk bonus, and a rewarded-ad button that starts rain. The count of watched
 * ads is loaded from and written to the current game data, and every fifth successful ad starts a
 * longer bonus rain. The ad button and the purchase element's layout change together through
 * EnableAdButton and DisableAdButton, which ShopRainElement.SetAdString calls.
 */
using System;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ShopRainHolder : ShopCategoryHolder
    {
        public TextMeshProUGUI rainDescription;
        public TextMeshProUGUI rainDurationText;
        public ShopRainElement rain1hButton;
        public RectTransform rain1hElementPurchaseHolder;

        private Rain rainEvent;
        /// <summary>
        /// Running total of successful rain ads, mirrored in CurrentGameData.rainAdsWatched and
        /// cleared by ResetAdsWatched.
        /// </summary>
        private int adsWatchedCount;
        private const int adsForBonusRain = 5;
        private const float bonusRainDuration = 72000f;
        private float rainDurationLeft;

        private void Awake()
        {
            // Awake runs before OnEnable, so the saved count is in place when OnEnable builds the
            // ad text.
            Load();
        }

        private void Start()
        {
            // Cached in Start, which runs before the first Update reads it.
            rainEvent = Globals.Instance.EventManager.rainEvent;
        }

        private void OnEnable()
        {
            title.text = Language.Get("Rain_Title");
            // Shows zero time left until Update sees a different value.
            rainDurationText.text = Language.GetWithParams("Rain_Remaining", 
                NumberFormatter.FormatTimeLeft(0, 3));
            rainDescription.text = FormatDescription();
            rain1hButton.SetAdString(adsForBonusRain-adsWatchedCount);
        }
        
        private void Update()
        {
            // The text is rebuilt only when the remaining duration changes, not every frame.
            float newDuration = rainEvent.GetDurationLeft();
            if (rainDurationLeft != newDuration)
            {
                rainDurationLeft = newDuration;
                rainDurationText.text = Language.GetWithParams("Rain_Remaining",
                    NumberFormatter.FormatTimeLeft( rainDurationLeft,3));
            }
        }

        public void AdPressed()
        {
            if (Systems.Global.Instance.AdManager.Ads != null)
            {
                // A ready ad plays at once. If the popup is still waiting for one, an auto-play
                // request replaces any pending one, so the ad plays if it loads in time. Otherwise
                // the press does nothing.
                if (Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
                {
                    WatchAd(true);
                }
                else if (shopBase.WaitingForAd)
                {
                    if(shopBase.autoPlayRoutine != null) StopCoroutine(shopBase.autoPlayRoutine);
                    shopBase.autoPlayRoutine = StartCoroutine(shopBase.SetAutoPlayAd(WatchAd));
                }
            }
        }
        
        private void WatchAd(bool canWatch)
        {
            if (!canWatch) return;
            
            Systems.Global.Instance.AdManager.Ads.ShowRewardedAd(AdFinished);
        }

        private void AdFinished(bool? success)
        {
            if (success == true)
            {
                adsWatchedCount++;
                // Counts not divisible by 5 start normal rain; counts of 5, 10, 15 and so on call
                // the overload that takes bonusRainDuration.
                if (adsWatchedCount % adsForBonusRain > 0)
                {
                    Globals.Instance.EventManager.rainEvent.Activate(false);
                    Debug.LogError("Activate rain");
                }
                else
                {
                    Globals.Instance.EventManager.rainEvent.Activate(bonusRainDuration, false);
                    Debug.LogError("Activate rain with bonus");
                }
                // The count is saved to game data right away and the ad text refreshed. For
                // example, after 3 ads, 5 - 3 = 2 selects the Adds2 text.
                Systems.Global.Instance.CurrentGameData.rainAdsWatched = adsWatchedCount;
                rainDescription.text = FormatDescription();
                rain1hButton.SetAdString(adsForBonusRain-adsWatchedCount);
            }
        }

        /// <summary>
        /// With the ad button hidden, the element uses the full sprites, and its purchase holder
        /// and amount text move to y -130.
        /// </summary>
        public void DisableAdButton()
        {
            shopBase.rainAdButton.gameObject.SetActive(false);
            rain1hButton.GetComponent<Image>().sprite = shopBase.fullSprite;
            rain1hButton.GetComponent<Button>().spriteState = new SpriteState()
            {
                pressedSprite = shopBase.fullSpritePressed
            };
            rain1hElementPurchaseHolder.anchoredPosition = new Vector2(rain1hElementPurchaseHolder.anchoredPosition.x, -130);
            
            rain1hButton.amountText.rectTransform.anchoredPosition = new Vector2(rain1hButton.amountText.rectTransform
                .anchoredPosition.x,-130);
        }
        
        /// <summary>
        /// With the ad button shown, the element uses the cut sprites, and its purchase holder and
        /// amount text move to y -65.
        /// </summary>
        public void EnableAdButton()
        {
            shopBase.rainAdButton.gameObject.SetActive(true);
            rain1hButton.GetComponent<Image>().sprite = shopBase.cutSprite;
            rain1hButton.GetComponent<Button>().spriteState = new SpriteState()
            {
                pressedSprite = shopBase.cutSpritePressed
            };
            rain1hElementPurchaseHolder.anchoredPosition = new Vector2(rain1hElementPurchaseHolder.anchoredPosition.x, -65);
            
            rain1hButton.amountText.rectTransform.anchoredPosition = new Vector2(rain1hButton.amountText.rectTransform
                .anchoredPosition.x,-65);
        }

        /// <summary>
        /// The multiplier is 1 plus the rain-hat perk multiplier, formatted with up to two
        /// decimals; for example, a perk value of 0.25 gives "1.25".
        /// </summary>
        public string FormatDescription()
        {
            float mult = 1f + 1*Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
            return string.Format(Language.Get("Rain_Description"),mult.ToString("#.##"));
        }

        /// <summary>
        /// Clears the count when forced or when the saved app-exit time falls on an earlier local
        /// date than today, so the five-ad cycle restarts each day.
        /// </summary>
        public void ResetAdsWatched(bool forceReset = false)
        {
            if (forceReset || Global.Instance.CurrentGameData.timeAtAppExit.Date < DateTime.Now.Date)
            {
                adsWatchedCount = 0;
                Global.Instance.CurrentGameData.rainAdsWatched = adsWatchedCount;
            }
        }

        public void Load()
        {
            adsWatchedCount = Global.Instance.CurrentGameData.rainAdsWatched;
        }
    }
}

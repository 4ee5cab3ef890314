/*
 * Drives the shop's time-skip section: its text, a rewarded-ad button limited to adsPerDay uses,
 * and the effect played when a time skip runs. Each successful ad activates the TimeSkipAd boost
 * product and increments timeSkipAdsWatched in the current game data, and then the button state is
 * checked again. ResetAdsWatched clears that count on a new day.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ShopTimeskipHolder : ShopCategoryHolder
    {
        public TimeSkipEffect timeSkipEffect;
        public TextMeshProUGUI description;
        public ShopTimeskipElement timeskip1hElement;
        public RectTransform timeskip1hPurchaseHolder;
        /// <summary>
        /// Daily ad limit, settable in the inspector; with 3, the button hides after the third
        /// successful ad.
        /// </summary>
        public int adsPerDay = 3;

        private void OnEnable()
        {
            title.text = Language.Get("Time_Skip_Title");
            description.text = Language.Get("Time_Skip_Description");
            CheckAdButton();
        }
        
        public void AdPressed()
        {
            // Follows the same flow as the rain holder: a ready ad plays at once, or a shared
            // auto-play request is queued while the popup waits.
            if (Systems.Global.Instance.AdManager.Ads != null)
            {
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
                ClickerFishing.Shop.Shop.BoostActivation(Shop.Shop.shopConfig.GetBoostProduct(ClickerFishing.Shop.Shop.BoostType.TimeSkipAd));
                Systems.Global.Instance.CurrentGameData.timeSkipAdsWatched++;
                CheckAdButton();
            }
        }

        private void CheckAdButton()
        {
            if (Systems.Global.Instance.CurrentGameData.timeSkipAdsWatched < adsPerDay)
            {
                EnableAdButton();
            }
            else
            {
                DisableAdButton();
            }
        }

        /// <summary>
        /// With the ad button hidden, the element uses the full sprites and its purchase holder
        /// moves to y -130.
        /// </summary>
        public void DisableAdButton()
        {
            shopBase.timeskipAdButton.gameObject.SetActive(false);
            timeskip1hElement.GetComponent<Image>().sprite = shopBase.fullSprite;
            timeskip1hElement.GetComponent<Button>().spriteState = new SpriteState()
            {
                pressedSprite = shopBase.fullSpritePressed
            };
            
            timeskip1hPurchaseHolder.anchoredPosition = new Vector2(timeskip1hPurchaseHolder.anchoredPosition.x,
                -130);
        }
        
        /// <summary>
        /// With the ad button shown, the element uses the cut sprites and its purchase holder moves
        /// to y -65.
        /// </summary>
        public void EnableAdButton()
        {
            shopBase.timeskipAdButton.gameObject.SetActive(true);
            timeskip1hElement.GetComponent<Image>().sprite = shopBase.cutSprite;
            timeskip1hElement.GetComponent<Button>().spriteState = new SpriteState()
            {
                pressedSprite = shopBase.cutSpritePressed
            };
            
            timeskip1hPurchaseHolder.anchoredPosition = new Vector2(timeskip1hPurchaseHolder.anchoredPosition.x,
                -65);
        }
        
        public void PlayEffect(float duration)
        {
            timeSkipEffect.PlayEffect(duration);
            // The input-lock coroutine runs on the InputManager, so it is tied to that object and
            // is not stopped if this holder is deactivated.
            Systems.Globals.Instance.InputManager.StartCoroutine(Systems.Globals.Instance.InputManager.InputLockTimer(duration));
        }

        public void ResetAdsWatched(bool forceReset=false)
        {
            // Clears the count when forced or when the last app exit was on an earlier local date
            // than today.
            if (forceReset || ClickerFishing.Systems.Global.Instance.CurrentGameData.timeAtAppExit.Date < DateTime.Now.Date)
            {
                ClickerFishing.Systems.Global.Instance.CurrentGameData.timeSkipAdsWatched = 0;
            }
        }
    }
}

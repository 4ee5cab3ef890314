/*
 * Connects store purchases and gold-fish spending to game rewards through static state. A purchase
 * call records the chosen product in pendingPurchase and asks the store to buy it. When the
 * store's PurchaseFinished event fires, the handler passes that product to InAppPurchaseFinished
 * on success and clears it either way, so one store purchase is tracked at a time.
 * InAppPurchaseFinished plays a sound, logs analytics and grants currency, bowl payouts or bundle
 * rewards. PurchaseBoost instead spends gold fish held by GameManager, or sends the player to the
 * bowl or shop when funds are short.
 */
using System;
using ClickerFishing.Audio;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;
using UnityEngine.Purchasing;

namespace ClickerFishing.Shop
{
    public static class Shop
    {
        /// <summary>
        /// Loaded once in the static constructor from a Resources asset named ShopConfig. The as
        /// cast leaves it null if that asset is not a ShopConfig.
        /// </summary>
        public static ShopConfig shopConfig;

        public static bool isShopOpen;
        public static bool timeSkipActive;
        /// <summary>
        /// These defaults equal the floor that GoldFishBowl.LoadData enforces: 20 fish and a 1.1
        /// multiplier.
        /// </summary>
        private static int _goldFishInBowl = 20;
        private static float _goldFishBowlMultiplier = 1.1f;

        /// <summary>
        /// Holds the product of the latest store request. A new request overwrites it and the
        /// finish handler clears it, so a finish event arriving with nothing pending is ignored.
        /// </summary>
        private static IAPShopProduct pendingPurchase;
        /// <summary>
        /// Set only by PurchaseBundle and invoked with true after a bundle reward is granted.
        /// </summary>
        private static Action<bool> bundlePurchaseCallback;

        /// <summary>
        /// Runs once before Shop is first used, so the store event is hooked up before any purchase
        /// can start.
        /// </summary>
        static Shop()
        {
            InAppPurchase.PurchaseFinished += InAppPurchase_PurchaseFinished;
            shopConfig = Resources.Load("ShopConfig") as ShopConfig;
        }

        private static void InAppPurchase_PurchaseFinished(bool success, PurchaseEventArgs args)
        {
            // An unsuccessful result grants nothing but still clears the pending product.
            if (pendingPurchase != null)
            {
                if (success)
                {
                    InAppPurchaseFinished(pendingPurchase, args);
                }
                pendingPurchase = null;
            }
        }

        public static int GoldFishInBowl
        {
            get
            {
                return _goldFishInBowl;
            }
            set
            {
                // bowlGrew is true only for an increase, which lets the HUD tell a fill from a
                // reset. The HUD receives the rounded payout, so 30 fish at 1.2 shows 36.
                var bowlGrew = _goldFishInBowl < value; 
                _goldFishInBowl = value;
                Global.Instance.CurrentGameData.shopData.goldFishInBowl = _goldFishInBowl;
                UIManager.Instance.hud.UpdateGoldFishInBowl(Mathf.RoundToInt(_goldFishInBowl*_goldFishBowlMultiplier), bowlGrew);
            }
        }

        public static float GoldFishBowlMultiplier
        {
            get
            {
                return _goldFishBowlMultiplier;
            }
            set
            {
                // Clamp with its max equal to value only raises values below 1 to 1 and leaves
                // larger ones unchanged. Unlike the count setter, this setter does not refresh the
                // HUD.
                _goldFishBowlMultiplier = Mathf.Clamp(value, 1, value);
                Global.Instance.CurrentGameData.shopData.bowlMultiplier = _goldFishBowlMultiplier;
            }
        }

        public static void PurchaseGoldFish(PurchaseType typeToPurchase)
        {
            // Currency products are looked up by PurchaseType. A missing entry logs an error and
            // leaves pendingPurchase null, so no store request is made.
            pendingPurchase = shopConfig.GetCurrencyProduct(typeToPurchase);
            if (pendingPurchase == null)
            {
                Debug.LogError("No product with type " + typeToPurchase + " defined");
                return;
            }

            Globals.Instance.FrameworkBindings.InAppPurchase.BuyProductID(pendingPurchase.productId);
        }

        public static void PurchaseGoldFishBowl()
        {
            pendingPurchase = shopConfig.GetCurrencyProduct(PurchaseType.FishBowl);
            if (pendingPurchase == null)
            {
                Debug.LogError("No product with type " + PurchaseType.FishBowl + " defined");
                return;
            }

            Globals.Instance.FrameworkBindings.InAppPurchase.BuyProductID(pendingPurchase.productId);
        }

        public static void PurchaseBundle(PurchaseType typeToPurchase, Action<bool> callback)
        {
            // Bundles come from their own list. For a missing bundle the callback is told false at
            // once; otherwise the callback is kept and invoked with true only when the reward is
            // granted.
            pendingPurchase = shopConfig.GetBundleProduct(typeToPurchase);
            if (pendingPurchase == null)
            {
                Debug.LogError("No product bundle with type " + typeToPurchase + " defined");
                callback.Invoke(false);
                return;
            }

            bundlePurchaseCallback = callback;
            Globals.Instance.FrameworkBindings.InAppPurchase.BuyProductID(pendingPurchase.productId);
        }

        private static void InAppPurchaseFinished(IAPShopProduct product, PurchaseEventArgs args)
        {
            // Each completed store purchase takes an audio source from the shared pool, activates
            // it and plays the shop purchase sound.
            var pooledAudio = Globals.Instance.Pools
                .AudioSourcePool.GetPooledObject();
            pooledAudio.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(pooledAudio, AudioManager.SFXType.ShopPurchase);
            // The purchase counter is raised in the save data before it is read. The first
            // completed purchase yields 1 and fires FirstIAP, the second SecondIAP and the third
            // ThirdIAP. Every purchase also fires the general InAppPurchase event.
            var inAppPurchases = ++Global.Instance.CurrentGameData.shopData.inAppPurchases;

            if (inAppPurchases == 1)
            {
                Globals.Instance.FrameworkBindings.Analytics.FirstIAP(product.productId,
                    Global.Instance.CurrentGameData.landsTransformed);
            }
            else if (inAppPurchases == 2)
            {
                Globals.Instance.FrameworkBindings.Analytics.SecondIAP(product.productId,
                    Global.Instance.CurrentGameData.landsTransformed);
            }
            else if (inAppPurchases == 3)
            {
                Globals.Instance.FrameworkBindings.Analytics.ThirdIAP(product.productId,
                    Global.Instance.CurrentGameData.landsTransformed);
            }

            Globals.Instance.FrameworkBindings.Analytics.InAppPurchase(product.productId,
                Global.Instance.CurrentGameData.landsTransformed);

            // Tier1 to Tier4 only log here and then break out to the currency grant after the
            // switch. Every other case returns, so the CurrencyProduct cast below is reached only
            // for the four tiers.
            switch (product.type)
            {
                case PurchaseType.Tier1:
                    Globals.Instance.FrameworkBindings.Analytics.Tier1IAP(
                        Global.Instance.CurrentGameData.landsTransformed);
                    break;
                case PurchaseType.Tier2:
                    Globals.Instance.FrameworkBindings.Analytics.Tier2IAP(
                        Global.Instance.CurrentGameData.landsTransformed);
                    break;
                case PurchaseType.Tier3:
                    Globals.Instance.FrameworkBindings.Analytics.Tier3IAP(
                        Global.Instance.CurrentGameData.landsTransformed);
                    break;
                case PurchaseType.Tier4:
                    Globals.Instance.FrameworkBindings.Analytics.Tier4IAP(
                        Global.Instance.CurrentGameData.landsTransformed);
                    break;
                case PurchaseType.FishBowl:
                    // The payout is the bowl's count times its multiplier, rounded: 20 fish at 1.1
                    // pays 22. The bowl purchase counter is pre-incremented, so analytics receives
                    // the new total.
                    var coins = Mathf.RoundToInt(GoldFishInBowl * _goldFishBowlMultiplier);
                    Globals.Instance.FrameworkBindings.Analytics.Fishbowl(
                        ++Global.Instance.CurrentGameData.shopData.fishBowlPurchases, coins,
                        Global.Instance.CurrentGameData.landsTransformed);


                    AppsFlyerHelper.PurchaseEvent(args, "fishbowl");
                    Globals.Instance.GameManager.GoldFish += coins;
                    // The multiplier is raised before the count is reset to 20 because the count
                    // setter redraws the HUD with the current multiplier. After 1.1 becomes 1.2,
                    // the HUD shows 24.
                    GoldFishBowlMultiplier += 0.1f;
                    GoldFishInBowl = 20;
                    return;
                case PurchaseType.StarterBundle:
                    Globals.Instance.FrameworkBindings.Analytics.StarterBundleIAP(
                        Global.Instance.CurrentGameData.landsTransformed);
                    AppsFlyerHelper.PurchaseEvent(args, "starterbundle");
                    // Bundle products carry a currency amount plus rain and boost durations. Each
                    // bundle grants the currency, starts a rain or rainbow event and a timed
                    // boost, then reports success to the stored callback.
                    var starterBundle = (BundleProduct) product;
                    Globals.Instance.GameManager.GoldFish += starterBundle.currencyAmount;
                    Globals.Instance.EventManager.EventTimers.ActivateBoost(BoostType.DoubleIncome1,
                        starterBundle.boostDuration);
                    Globals.Instance.EventManager.ActivateRainbow(starterBundle.rainDuration);
                    Global.Instance.CurrentGameData.starterBundleBought = true;
                    if (bundlePurchaseCallback != null)
                    {
                        bundlePurchaseCallback.Invoke(true);
                    }

                    return;
                case PurchaseType.BaitsBundle:
                    Globals.Instance.FrameworkBindings.Analytics.BaitsBundleIAP(
                        Global.Instance.CurrentGameData.landsTransformed);
                    AppsFlyerHelper.PurchaseEvent(args, "baitsbundle");
                    var baitsBundle = (BundleProduct) product;
                     Globals.Instance.GameManager.GoldFish += baitsBundle.currencyAmount;
                    Globals.Instance.EventManager.rainEvent.Activate(baitsBundle.rainDuration);
                    Globals.Instance.EventManager.EventTimers.ActivateBoost(BoostType.DoubleBaitChance1,
                        baitsBundle.boostDuration);
                    if (bundlePurchaseCallback != null)
                    {
                        bundlePurchaseCallback.Invoke(true);
                    }

                    return;
                case PurchaseType.RareFishingBundle:
                    Globals.Instance.FrameworkBindings.Analytics.RareBundleIAP(
                        Global.Instance.CurrentGameData.landsTransformed);
                    AppsFlyerHelper.PurchaseEvent(args, "rarebundle");
                    var rareFishingBundle = (BundleProduct) product;
                    Globals.Instance.GameManager.GoldFish += rareFishingBundle.currencyAmount;
                    Globals.Instance.EventManager.ActivateRainbow(rareFishingBundle.rainDuration);
                    Globals.Instance.EventManager.EventTimers.ActivateBoost(BoostType.DoubleRareFishRate1,
                        rareFishingBundle.boostDuration);
                    if (bundlePurchaseCallback != null)
                    {
                        bundlePurchaseCallback.Invoke(true);
                    }

                    return;
                case PurchaseType.GoldenFishingBundle:
                    Globals.Instance.FrameworkBindings.Analytics.GoldBundleIAP(
                        Global.Instance.CurrentGameData.landsTransformed);
                    AppsFlyerHelper.PurchaseEvent(args, "goldbundle");
                    var goldenFishingBundle = (BundleProduct) product;
                    Globals.Instance.GameManager.GoldFish += goldenFishingBundle.currencyAmount;
                    Globals.Instance.EventManager.ActivateRainbow(goldenFishingBundle.rainDuration);
                    Globals.Instance.EventManager.EventTimers.ActivateBoost(BoostType.DoubleGoldFishChance1,
                        goldenFishingBundle.boostDuration);
                    if (bundlePurchaseCallback != null)
                    {
                        bundlePurchaseCallback.Invoke(true);
                    }

                    return;
                default:
                    return;
            }

            var iapProduct = (CurrencyProduct) product;
            Globals.Instance.GameManager.GoldFish += iapProduct.currencyAmount;
            AppsFlyerHelper.PurchaseEvent(args, "goldfish");
        }

        public static void PurchaseBoost(BoostType type, Action callback = null)
        {
            var product = shopConfig.GetBoostProduct(type);

            // Boosts are paid in gold fish rather than through the store. The price is deducted
            // before the effect is applied, and the optional callback runs only on this paid
            // branch.
            if (Globals.Instance.GameManager.GoldFish >= product.price)
            {
                UIManager.Instance.shopPopup.Close();
                var pooledAudio = Globals.Instance.Pools
                    .AudioSourcePool.GetPooledObject();
                pooledAudio.gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(pooledAudio, AudioManager.SFXType.ShopPurchase);
                Globals.Instance.GameManager.GoldFish -= product.price;
                switch (product.type)
                {
                    case BoostType.RainBuff1:
                    case BoostType.RainBuff2:
                    case BoostType.RainBuff3:
                    case BoostType.RainBuff4:
                        // Rain boosts log their duration, then start the rain event with the
                        // product's duration.
                        Globals.Instance.FrameworkBindings.Analytics.Rain(product.duration,
                            Global.Instance.CurrentGameData.landsTransformed);
                        Globals.Instance.EventManager.rainEvent.Activate(product.duration);
                        break;
                    case BoostType.TimeSkipAd:
                        // The ad is shown only when an ad service exists and a rewarded ad is
                        // ready. The time skip itself is applied later, in AdFinished.
                        if (Global.Instance.AdManager.Ads != null)
                        {
                            var canShowAd = Global.Instance.AdManager.Ads.CanShowRewarded;
                            if (canShowAd)
                            {
                                Global.Instance.AdManager.Ads.ShowRewardedAd(AdFinished);
                            }
                        }
                        break;
                    case BoostType.TimeSkip1:
                    case BoostType.TimeSkip2:
                    case BoostType.TimeSkip3:
                    case BoostType.TimeSkip4:
                        BoostActivation(product);
                        break;
                    case BoostType.DoubleIncome1:
                    case BoostType.DoubleIncome2:
                    case BoostType.DoubleIncome3:
                    case BoostType.DoubleIncome4:
                        break;
                }

                if (callback != null)
                {
                    callback();
                }
            }
            else if (GoldFishInBowl >= product.price)
            {
                // Reached when gold fish fall short but the raw bowl count, not its multiplied
                // payout, covers the price. With neither, the shop opens on its Goldfish tab
                // instead.
                UIManager.Instance.hud.bowl.Open();
            }
            else
            {
                UIManager.Instance.shopPopup.Open();
                UIManager.Instance.shopPopup.NavigateTo(ShopPopup.ContentType.Goldfish);
            }
        }

        private static void AdFinished(bool? success)
        {
            // The nullable result counts only when it is true. Both false and null give no reward
            // and no count.
            if (success == true)
            {
                Global.Instance.CurrentGameData.timeSkipAdsWatched++;
                BoostActivation(shopConfig.GetBoostProduct(BoostType.TimeSkipAd));
            }
        }

        public static void BoostActivation(BoostProduct product)
        {
            timeSkipActive = true;
            // Skipped seconds are the product duration scaled by the TimeWaves perk multiplier and
            // floored, so 3600 at 1.5 gives 5400.
            var skippedSeconds = Mathf.FloorToInt(product.duration * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeWaves));
            Globals.Instance.FrameworkBindings.Analytics.TimeSkip(product.duration,
                Global.Instance.CurrentGameData.landsTransformed);
            // While DoubleIncome is on, the per-second rate is halved so the skip pays base
            // income. With CombinedFishPerSecond at 10 and DoubleIncome on, 5400 seconds add 5 ×
            // 5400 = 27000, floored to a whole number.
            Globals.Instance.GameManager.AddFish(
                decimal.Floor(
                (Globals.Instance.GameManager.DoubleIncome
                      ? Globals.Instance.GameManager.CombinedFishPerSecond / 2m
                      : Globals.Instance.GameManager.CombinedFishPerSecond) * skippedSeconds), 2f);
            // The same skipped seconds advance the event timers, the gold slot timer and the
            // investment cycles, keeping them in step with the granted income.
            Globals.Instance.EventManager.SkipTime(skippedSeconds);
            Globals.Instance.GridManager.GoldSlotTimer -= skippedSeconds;
            Globals.Instance.Player.Investing.SkipCycles(skippedSeconds) ;
            UIManager.Instance.shopPopup.timeskipHolder.PlayEffect(2f);
        }

        private static void DoubleIncomeActivation(BoostProduct product)
        {
            Globals.Instance.GameManager.DoubleIncome = true;
            Globals.Instance.EventManager.EventTimers
                .ActivateBoost(product.type, product.duration);
        }

        private static void DoubleRareFishChanceActivation(BoostProduct product)
        {
            Globals.Instance.GameManager.DoubleRareFishChance = true;
            Globals.Instance.EventManager.EventTimers
                .ActivateBoost(product.type, product.duration);
        }

        private static void DoubleBaitChanceActivation(BoostProduct product)
        {
            Globals.Instance.GameManager.DoubleBaitChance = true;
            Globals.Instance.EventManager.EventTimers
                .ActivateBoost(product.type, product.duration);
        }

        private static void DoubleGoldFishChanceActivation(BoostProduct product)
        {
            Globals.Instance.GameManager.DoubleGoldFishChance = true;
            Globals.Instance.EventManager.EventTimers
                .ActivateBoost(product.type, product.duration);
        }

        /// <summary>
        /// Null is the first member, with value 0, so a product left with an unset type matches no
        /// case in InAppPurchaseFinished and falls to default.
        /// </summary>
        public enum PurchaseType
        {
            Null,
            Tier1,
            Tier2,
            Tier3,
            Tier4,
            FishBowl,
            StarterBundle,
            BaitsBundle,
            RareFishingBundle,
            GoldenFishingBundle
        }

        /// <summary>
        /// In PurchaseBoost the numbered rain variants share one handler, as do the numbered
        /// time-skip variants; within each group only the product's duration and price tell the
        /// variants apart.
        /// </summary>
        public enum BoostType
        {
            Null,
            RainBuff1,
            RainBuff2,
            RainBuff3,
            RainBuff4,
            TimeSkip1,
            TimeSkip2,
            TimeSkip3,
            TimeSkip4,
            TimeSkipAd,
            DoubleIncome1,
            DoubleIncome2,
            DoubleIncome3,
            DoubleIncome4,
            DoubleBaitChance1,
            DoubleBaitChance2,
            DoubleBaitChance3,
            DoubleBaitChance4,
            DoubleRareFishRate1,
            DoubleRareFishRate2,
            DoubleRareFishRate3,
            DoubleRareFishRate4,
            DoubleGoldFishChance1,
            DoubleGoldFishChance2,
            DoubleGoldFishChance3,
            DoubleGoldFishChance4
        }
    }
}

/*
 * Holds one store object and one analytics object for the game, and runs the store's start-up as a
 * coroutine hosted by a MonoBehaviour the caller passes in. Analytics turns each event into a
 * single console line built from the event name and its arguments.
 */
using System.Collections;
using UnityEngine;

namespace ClickerFishing.Systems
{
    /// <summary>
    /// The platform services: the in-app purchase store and analytics.
    /// </summary>
    public class FrameworkBindings
    {
        public InAppPurchase InAppPurchase { get; } = new InAppPurchase();
        public Analytics Analytics { get; } = new Analytics();

        /// <summary>
        /// This has to be driven as a coroutine because it yields, and it ends only after the
        /// store's Reinitialize coroutine has run to its end.
        /// </summary>
        public IEnumerator AsyncInitialize(MonoBehaviour owner)
        {
            // Yielding the Coroutine that StartCoroutine returns suspends this coroutine until the
            // inner one finishes. The inner one runs on owner, so deactivating or destroying
            // owner's GameObject stops it.
            yield return owner.StartCoroutine(InAppPurchase.Reinitialize());
        }
    }

    /// <summary>
    /// Game events for analytics. No analytics service is bound, so each event is only logged.
    /// </summary>
    public class Analytics
    {
        /// <summary>
        /// Each method passes its own name, through nameof, and its arguments in order to Log. Most
        /// of them also carry the lands count.
        /// </summary>
        public void PerkUpgrade(string perkName, int level, int lands) => Log(nameof(PerkUpgrade), perkName, level, lands);
        public void UnlockPerkEarly(string perkName, int lands) => Log(nameof(UnlockPerkEarly), perkName, lands);
        public void IdleAnimalsOpened(bool appOpened, int lands) => Log(nameof(IdleAnimalsOpened), appOpened, lands);
        public void Ascend(int ascensionCount, float ascensionMultiplier, int lands, int currentLake) => Log(nameof(Ascend), ascensionCount, ascensionMultiplier, lands, currentLake);
        public void TutorialStart() => Log(nameof(TutorialStart));
        public void TutorialStep(int step) => Log(nameof(TutorialStep), step);
        public void TutorialComplete() => Log(nameof(TutorialComplete));
        public void BypassTimer(int purchases, int lands) => Log(nameof(BypassTimer), purchases, lands);
        public void LandTransformed(int lands) => Log(nameof(LandTransformed), lands);
        public void FirstIAP(string productId, int lands) => Log(nameof(FirstIAP), productId, lands);
        public void SecondIAP(string productId, int lands) => Log(nameof(SecondIAP), productId, lands);
        public void ThirdIAP(string productId, int lands) => Log(nameof(ThirdIAP), productId, lands);
        public void InAppPurchase(string productId, int lands) => Log(nameof(InAppPurchase), productId, lands);
        public void Tier1IAP(int lands) => Log(nameof(Tier1IAP), lands);
        public void Tier2IAP(int lands) => Log(nameof(Tier2IAP), lands);
        public void Tier3IAP(int lands) => Log(nameof(Tier3IAP), lands);
        public void Tier4IAP(int lands) => Log(nameof(Tier4IAP), lands);
        public void Fishbowl(int purchases, int coins, int lands) => Log(nameof(Fishbowl), purchases, coins, lands);
        public void StarterBundleIAP(int lands) => Log(nameof(StarterBundleIAP), lands);
        public void BaitsBundleIAP(int lands) => Log(nameof(BaitsBundleIAP), lands);
        public void RareBundleIAP(int lands) => Log(nameof(RareBundleIAP), lands);
        public void GoldBundleIAP(int lands) => Log(nameof(GoldBundleIAP), lands);
        public void Rain(int duration, int lands) => Log(nameof(Rain), duration, lands);
        public void TimeSkip(int duration, int lands) => Log(nameof(TimeSkip), duration, lands);

        /// <summary>
        /// The values are joined with a comma and a space after the event name: PerkUpgrade("Rod",
        /// 3, 2) logs "Analytics: PerkUpgrade Rod, 3, 2", and an event with no values ends in a
        /// trailing space.
        /// </summary>
        private static void Log(string eventName, params object[] values)
        {
            Debug.Log("Analytics: " + eventName + " " + string.Join(", ", values));
        }
    }
}

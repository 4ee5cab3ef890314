/*
 * Reports purchases and watched ads to the AppsFlyer SDK as rich events built from string
 * dictionaries. Initialize must run before PerkchaseEvent can send; Global.Initialize calls it at
 * startup, and PurchaseEvent logs an error and returns while the flag is still false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public static class AppsFlyerHelper
{
    /// <summary>
    /// Set only by Initialize and never cleared; PurchaseEvent refuses to send anything until it is
    /// true.
    /// </summary>
    private static bool initialized;

    public static void Initialize()
    {
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        // SDK debug logging follows Unity's development-build flag, so release builds run without
        // it.
        AppsFlyer.setIsDebug(Debug.isDebugBuild);

        AppsFlyer.setAppID("com.example.fishinggame");

        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

        initialized = true;
    }

    public static void PurchaseEvent(PurchaseEventArgs args, string category)
    {
        if (!initialized)
        {
            Debug.LogError("AppsFlyer not initialized.");
            return;
        }

        if (args == null)
        {
            Debug.LogError("Purchase event arguments are null. Not registering event in AppsFlyer.");
            return;
        }


        string eventName = "af_purchase";
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("af_content_id", args.purchasedProduct.definition.id);
        eventValue.Add("af_content_type", category);
        // Formatted with the invariant culture so revenue always uses a dot separator: a price of
        // 0.99 is sent as "0.99" even on a device whose locale would print "0,99".
        eventValue.Add("af_revenue", args.purchasedProduct.metadata.localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture));
        eventValue.Add("af_currency", args.purchasedProduct.metadata.isoCurrencyCode);
        // Each purchase is reported as a single unit.
        eventValue.Add("af_quantity", "1");
        AppsFlyer.trackRichEvent(eventName, eventValue);
    }

    public static void AdWatchedEvent(string adProviderName)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("ad_provider", adProviderName);

        AppsFlyer.trackRichEvent("ad_watched", eventValue);
    }
}

/*
 * [Serializable] bundle entry that extends IAPShopProduct with a name, boost and rain durations
 * and a currency amount.
 */
using System;
using UnityEngine;

namespace ClickerFishing.Shop
{
    [Serializable]
    public class BundleProduct : IAPShopProduct
    {
        public string name;

        public int boostDuration;
        public int rainDuration;
        public int currencyAmount;
    }
}

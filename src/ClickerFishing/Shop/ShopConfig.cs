/*
 * A ScriptableObject asset that lists the shop's currency, boost and bundle products. Its lookups
 * scan one list and return the first product of the requested type, or null. Shop loads it from
 * Resources under the name ShopConfig, so that asset must exist there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing.Shop
{
    [CreateAssetMenu(fileName = "ShopConfig", menuName = "Create/ShopConfig", order = 4)]
    public class ShopConfig : ScriptableObject
    {
        [SerializeField]
        public List<CurrencyProduct> currencyProducts;
        [SerializeField]
        public List<BoostProduct> boostProducts;
        [SerializeField]
        public List<BundleProduct> bundleProducts;

        /// <summary>
        /// Scans in list order, so with duplicate types the earlier entry wins. No match returns
        /// null, which Shop's purchase methods log as an error.
        /// </summary>
        public CurrencyProduct GetCurrencyProduct(Shop.PurchaseType type)
        {
            for (int i = 0; i < currencyProducts.Count; i++)
            {
                if (currencyProducts[i].type == type)
                {
                    return currencyProducts[i];
                }
            }
            return null;
        }

        public BoostProduct GetBoostProduct(Shop.BoostType type)
        {
            for (int i = 0; i < boostProducts.Count; i++)
            {
                if (boostProducts[i].type == type)
                {
                    return boostProducts[i];
                }
            }
            return null;
        }

        public BundleProduct GetBundleProduct(Shop.PurchaseType type)
        {
            for (int i = 0; i < bundleProducts.Count; i++)
            {
                if (bundleProducts[i].type == type)
                {
                    return bundleProducts[i];
                }
            }
            return null;
        }
    }

    public abstract class ShopProduct
    {
    }

    /// <summary>
    /// Store-bought products. productId keys the store request, and type selects the reward branch
    /// in Shop.InAppPurchaseFinished.
    /// </summary>
    public abstract class IAPShopProduct : ShopProduct
    {
        public string productId;
        public Shop.PurchaseType type;
    }

    [System.Serializable]
    public class CurrencyProduct : IAPShopProduct
    {
        public int currencyAmount;
    }

    [System.Serializable]
    public class BoostProduct : ShopProduct
    {
        public string name;
        public Shop.BoostType type;
        public int duration;
        public int price;

        /// <summary>
        /// Copies only the bundle's boost duration; name, type and price keep their defaults.
        /// </summary>
        public BoostProduct(BundleProduct bundle)
        {
            duration = bundle.boostDuration;
        }

        public BoostProduct()
        {
        }
    }
}

/*
 * One goldfish currency pack in the shop, filled on each enable from the currency product config
 * for its type: title, button text, amount with an icon and store price. RefreshPrice rewrites
 * only the price, and PurchasePressed starts the purchase through Shop.PurchaseGoldFish without a
 * result callback.
 */
using UnityEngine;

using TMPro;
using ClickerFishing.Shop;

namespace ClickerFishing.UI
{
    public class ShopGoldfishElement : MonoBehaviour
    {
        public Shop.Shop.PurchaseType type;

        public string nameKey;

        // Component stuff
        public TextMeshProUGUI title;
        public TextMeshProUGUI goldFishAmount;
        public TextMeshProUGUI purchaseText;
        public TextMeshProUGUI priceText;

        private void OnEnable()
        {
            CurrencyProduct currencyProduct = Shop.Shop.shopConfig.GetCurrencyProduct(type);

            title.text = Language.Get(nameKey);
            purchaseText.text = Language.Get("Goldfish_Purchase_Button");
            // The sprite tag draws the goldfish icon in front of the amount.
            goldFishAmount.text = string.Format("<sprite=\"iconsUI\" name=\"goldfish01\">{0}", currencyProduct.currencyAmount);
            priceText.text = Systems.Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(currencyProduct.productId);
        }

        // Public
        public void PurchasePressed()
        {
            Shop.Shop.PurchaseGoldFish(type);
        }

        public void RefreshPrice()
        {
            CurrencyProduct currencyProduct = Shop.Shop.shopConfig.GetCurrencyProduct(type);
            // Reads the price again from the in-app purchase bindings, so a refreshed store price
            // appears without a re-enable.
            priceText.text = Systems.Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(currencyProduct.productId);
        }
    } // class ShopGoldfishElement
} // namespace ClickerFishing.UI

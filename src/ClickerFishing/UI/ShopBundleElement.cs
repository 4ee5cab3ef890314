/*
 * One bundle row in the shop, filled from the bundle config for its type each time it is enabled:
 * title, price, goldfish amount and two content lines. RefreshPrice rewrites only the price when
 * new prices arrive, and PurchasePressed buys the bundle through Shop.PurchaseBundle.
 * ShopBundleHolder sets and shifts CurrentPositionIndex to choose which slot position the row
 * occupies.
 */
using UnityEngine;

using TMPro;
using ClickerFishing.Systems;
using ClickerFishing.Shop;

namespace ClickerFishing.UI
{
    public class ShopBundleElement : MonoBehaviour
    {
        public Shop.Shop.PurchaseType type;
        /// <summary>
        /// Index into the holder's elementPositions; it starts as the row's own array index and
        /// moves down or up by one as earlier rows are hidden or shown.
        /// </summary>
        public int CurrentPositionIndex { get; set; }

        public string nameKey;

        public string content1Key;
        public string content2Key;

        // Component stuff
        public TextMeshProUGUI title;
        public TextMeshProUGUI priceText;

        public TextMeshProUGUI goldFishText;
        public TextMeshProUGUI content1text;
        public TextMeshProUGUI content2text;

        public TextMeshProUGUI purchaseText;

        public RectTransform rTransform;

        private void Awake()
        {
            rTransform = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            // Refilling on every enable picks up a language change or new prices that arrived
            // while the row was hidden.
            UpdateLocalizations();
        }

        // To update the localization, we need to be able to set the amount of minutes to boost
        public void UpdateLocalizations()
        {
            title.text = Language.Get(nameKey);

            BundleProduct bundleProduct = Shop.Shop.shopConfig.GetBundleProduct(type);
            this.priceText.text = Systems.Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(bundleProduct.productId);

            // The TextMeshPro sprite tag puts the goldfish icon before the amount, so 500 is shown
            // as the icon followed by 500.
            this.goldFishText.text = string.Format("<sprite=\"iconsUI\" name=\"goldfish01\">{0}", bundleProduct.currencyAmount);
            // Content lines use boostDuration and then rainDuration, each divided by 60, e.g. 600
            // becomes 10.
            this.content1text.text = Language.GetWithParams(content1Key, bundleProduct.boostDuration / 60);
            this.content2text.text = Language.GetWithParams(content2Key, bundleProduct.rainDuration / 60);

            this.purchaseText.text = Language.Get("Goldfish_Purchase_Button");
        }

        public void RefreshPrice()
        {
            BundleProduct bundleProduct = Shop.Shop.shopConfig.GetBundleProduct(type);
            // Touches only the price text, so the localized texts stay as they are.
            priceText.text = Systems.Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(bundleProduct.productId);
        }

        // Public
        public void PurchasePressed()
        {
            Shop.Shop.PurchaseBundle(type, Callback);
        }

        private void Callback(bool success)
        {
            if (success)
            {
            }
        }
    } // class ShopBundleElement
} // namespace ClickerFishing.UI

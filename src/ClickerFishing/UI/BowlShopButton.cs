/*
 * Shows the localized store price of one currency product, chosen by the serialized purchase type,
 * and forwards presses to the owning BowlPanel.
 */
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class BowlShopButton : MonoBehaviour
    {
        [SerializeField]
        private Shop.Shop.PurchaseType type;
        [SerializeField]
        private TextMeshProUGUI priceText;
        [SerializeField]
        private BowlPanel bowlPanel;

        private CurrencyProduct _product;

        private void Awake()
        {
            // Falls back to the nearest BowlPanel among the parents when none is assigned.
            if (bowlPanel == null)
            {
                bowlPanel = GetComponentInParent<BowlPanel>();
            }

            _product = Shop.Shop.shopConfig.GetCurrencyProduct(type);
            priceText.text = Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(_product.productId);
        }

        /// <summary>
        /// Looks the product up again instead of reusing _product, so the text follows the current
        /// shop config and store price string.
        /// </summary>
        public void RefreshPrice()
        {
            _product = Shop.Shop.shopConfig.GetCurrencyProduct(type);

            priceText.text = Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(_product.productId);
        }

        public void PurchasePressed()
        {
            // Only the purchase type is passed; the panel carries out the purchase.
            bowlPanel.PurchasePressed(type);
        }
    }
}

/*
 * Goldfish shop section that sets its title and shows the error overlay on enable when in-app
 * purchasing is not initialized. UpdateButtonPrices pushes refreshed store prices to every pack
 * row.
 */
using UnityEngine;

using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class ShopGoldfishHolder : ShopCategoryHolder
    {
        public ShopGoldfishElement[] elements;
        public RectTransform errorOverlay;

        private void OnEnable()
        {
            this.title.text = Language.Get("Goldfish_Title");
            errorOverlay.gameObject.SetActive(!Globals.Instance.FrameworkBindings.InAppPurchase.Initialized);
        }

        public void UpdateButtonPrices()
        {
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i].RefreshPrice();
            }
        }
    } // class ShopGoldfishHolder
} // namespace ClickerFishing.UI

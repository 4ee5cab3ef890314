/*
 * Shows one rain boost product. Its duration label and goldfish price are rebuilt from the shop
 * config each time it is enabled, and its bonus text reflects how many rewarded ads remain before
 * the bonus rain. A purchase goes to the shop and then refreshes the holder's description.
 */
using ClickerFishing.Shop;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class ShopRainElement : MonoBehaviour
    {
        public Shop.Shop.BoostType type;
        public TextMeshProUGUI amountText;
        public TextMeshProUGUI priceText;
        public TextMeshProUGUI purchaseText;
        public TextMeshProUGUI bonusText;
        public ShopRainHolder holder;
        
        private BoostProduct _product;

        private void OnEnable()
        {
            _product = ClickerFishing.Shop.Shop.shopConfig.GetBoostProduct(type);

            // Durations of at least a week (604800 seconds) are shown in weeks, and shorter ones
            // in hours. The singular key is used when the hour value is 1 or less, so 3600 seconds
            // gives "Rain_Time_Hour" and 7200 gives "Rain_Time_Hours".
            if (_product.duration/60f/60f/24f/7f >= 1)
            {
                amountText.text = Language.GetWithParams("Rain_Time_Week",_product.duration/60/60/24/7);
            }
            else
            {
                string langKey = _product.duration/60/60 > 1 ? "Rain_Time_Hours" : "Rain_Time_Hour";
            
                amountText.text = Language.GetWithParams(langKey,_product.duration/60/60);
            }
            
            priceText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + _product.price;
        }

        /// <summary>
        /// Picks a text key by the number of ads remaining: 5 uses Adds1, 2 to 4 use Adds2 and 1
        /// uses Adds3. Any other value, such as 0 after the fifth ad, clears the text and hides the
        /// ad button through the holder. Nothing happens when bonusText is unset.
        /// </summary>
        public void SetAdString(int adsLeft)
        {
            if (bonusText != null)
            {
                switch (adsLeft)
                {
                    case 5: bonusText.text = Language.GetWithParams("Rain_Time_Adds1", adsLeft); holder.EnableAdButton(); break;
                    case 2:
                    case 3:
                    case 4: bonusText.text = Language.GetWithParams("Rain_Time_Adds2", adsLeft); holder.EnableAdButton(); break;
                    case 1: bonusText.text = Language.GetWithParams("Rain_Time_Adds3", adsLeft); holder.EnableAdButton(); break;
                    default: bonusText.text = string.Empty; holder.DisableAdButton(); break;
                }
            }
        }

        public void PurchasePressed()
        {
            ClickerFishing.Shop.Shop.PurchaseBoost(type);
            holder.rainDescription.text = holder.FormatDescription();
        }
    }
}

/*
 * Drives the gold fish bowl shop panel. On Awake it looks up the FishBowl product and loads or
 * defaults the bowl's contents into Shop's static state. On every enable or purchase press it
 * redraws sprites, glows, texts and price from that state. All bowl values are read from Shop,
 * whose setters also write them into the save data, so this component holds only UI references,
 * tier thresholds and the product.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace ClickerFishing.Shop
{


    public class GoldFishBowl : MonoBehaviour
    {
        /// <summary>
        /// Thresholds are tested from tier3 down, so they need rising values. With 50/100/200, a
        /// bowl of 120 fish shows three sprites and tier2Glow.
        /// </summary>
        public int tier1threshold;
        public int tier2threshold;
        public int tier3threshold;

        public string whiteColor;           
        public string greenColor;           

        public TextMeshProUGUI titleText;              
        public TextMeshProUGUI subTitleText;           
        public TextMeshProUGUI descriptionText;        
        public TextMeshProUGUI goldFishMultiplierText; 
        public TextMeshProUGUI totalGoldFishText;      
        public TextMeshProUGUI priceText;              
        public TextMeshProUGUI buyButtonText;          
        public UnityEngine.UI.Button purchaseButton;   

        public GameObject tier1sprite; 
        public GameObject tier2sprite; 
        public GameObject tier3sprite; 
        public GameObject tier4sprite; 

        public GameObject tier0Glow;
        public GameObject tier1Glow;
        public GameObject tier2Glow;
        public GameObject tier3Glow;

        // Private References
        private CurrencyProduct _product; 

        private void Awake()
        {
            // Awake runs before OnEnable, so _product and the loaded bowl state exist before the
            // first UpdateInfo reads them.
            _product = Shop.shopConfig.GetCurrencyProduct(Shop.PurchaseType.FishBowl);
            LoadData();
        }

        private void OnEnable()
        {
            UpdateInfo();
        }

        // private methods

        private void UpdateInfo()
        {
            // Each tier shows every sprite up to its own and lights exactly one glow. Zero or
            // fewer fish hides everything.
            if (Shop.GoldFishInBowl >= tier3threshold)
            {
                tier1sprite.SetActive(true);
                tier2sprite.SetActive(true);
                tier3sprite.SetActive(true);
                tier4sprite.SetActive(true);
                tier0Glow.SetActive(false);
                tier1Glow.SetActive(false);
                tier2Glow.SetActive(false);
                tier3Glow.SetActive(true);
            }
            else if (Shop.GoldFishInBowl >= tier2threshold)
            {
                tier1sprite.SetActive(true);
                tier2sprite.SetActive(true);
                tier3sprite.SetActive(true);
                tier4sprite.SetActive(false);
                tier0Glow.SetActive(false);
                tier1Glow.SetActive(false);
                tier2Glow.SetActive(true);
                tier3Glow.SetActive(false);
            }
            else if (Shop.GoldFishInBowl >= tier1threshold)
            {
                tier1sprite.SetActive(true);
                tier2sprite.SetActive(true);
                tier3sprite.SetActive(false);
                tier4sprite.SetActive(false);
                tier0Glow.SetActive(false);
                tier1Glow.SetActive(true);
                tier2Glow.SetActive(false);
                tier3Glow.SetActive(false);
            }
            else if (Shop.GoldFishInBowl > 0)
            {
                tier1sprite.SetActive(true);
                tier2sprite.SetActive(false);
                tier3sprite.SetActive(false);
                tier4sprite.SetActive(false);
                tier0Glow.SetActive(true);
                tier1Glow.SetActive(false);
                tier2Glow.SetActive(false);
                tier3Glow.SetActive(false);
            }
            else
            {
                tier1sprite.SetActive(false);
                tier2sprite.SetActive(false);
                tier3sprite.SetActive(false);
                tier4sprite.SetActive(false);
                tier0Glow.SetActive(false);
                tier1Glow.SetActive(false);
                tier2Glow.SetActive(false);
                tier3Glow.SetActive(false);
            }
            
            UpdateButtonInteractable();

            goldFishMultiplierText.text = "+" + ((Shop.GoldFishBowlMultiplier - 1) * 100).ToString("N0") + "%";
            // Renders the fish count in whiteColor and the bonus percent in greenColor. The
            // percent is (multiplier - 1) * 100 with no decimals, so 1.1 shows 10%.
            goldFishMultiplierText.text = string.Format("<color={0}>{1} + <color={2}>{3}%",
                this.whiteColor, Shop.GoldFishInBowl.ToString(), this.greenColor, ((Shop.GoldFishBowlMultiplier - 1) * 100).ToString("N0"));

            // Shows the payout the bowl would give, rounded to an int: 20 fish at 1.1 shows 22.
            totalGoldFishText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + Mathf.RoundToInt(Shop.GoldFishInBowl * Shop.GoldFishBowlMultiplier).ToString();

            priceText.text = Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(_product.productId);

            titleText.text = Language.Get("Fishbowl_Title");
            subTitleText.text = Language.Get("Fishbowl_Sub_Title");
            descriptionText.text = Language.Get("Fishbowl_Extra_Description");
            buyButtonText.text = Language.Get("Fishbowl_Button");
        }

        // public methods

        public void OnPurchasePressed()
        {
            // Starts the store purchase for the FishBowl product and redraws the panel at once.
            // The payout itself is applied by Shop when the store reports success.
            Shop.PurchaseGoldFishBowl();
            UpdateInfo();
        }

        public void LoadData()
        {
            // Bowl values come from save data only when a save file exists. The multiplier is
            // assigned first because the GoldFishInBowl setter refreshes the HUD with whatever
            // multiplier is stored at that moment.
            if (Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName()))
            {
                Shop.GoldFishBowlMultiplier = Global.Instance.CurrentGameData.shopData.bowlMultiplier;
                Shop.GoldFishInBowl = Global.Instance.CurrentGameData.shopData.goldFishInBowl;
            }
            else
            {
                Shop.GoldFishInBowl = 20;
                Shop.GoldFishBowlMultiplier = 1.1f;
            }

            // Both values are reset together when either is below its floor of 20 fish or 1.1, so
            // a save with 15 fish at 1.3 loads as 20 at 1.1.
            if(Shop.GoldFishInBowl < 20 || Shop.GoldFishBowlMultiplier < 1.1f)
            {
                Shop.GoldFishInBowl = 20;
                Shop.GoldFishBowlMultiplier = 1.1f; 
            }
        }

        private void UpdateButtonInteractable()
        {
            // Keeps the button usable only while the bowl holds at least one fish. It writes
            // interactable only when that state actually changes.
            if (Shop.GoldFishInBowl < 1 && purchaseButton.interactable)
            {
                purchaseButton.interactable = false;
            }
            else if (Shop.GoldFishInBowl > 0 && !purchaseButton.interactable)
            {
                purchaseButton.interactable = true;
            }
        }

        public enum GoldBowlTier
        {
            Null = -1,
            Tier0 = 0,
            Tier1 = 1,
            Tier2 = 2,
            Tier3 = 3,
            Tier4 = 4,
        }
    }
}

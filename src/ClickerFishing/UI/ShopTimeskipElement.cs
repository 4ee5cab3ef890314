/*
 * Shows one time-skip boost: the skip length with any extra time from the time-waves perk, its
 * goldfish price, and a live estimate of the fish the skip would earn. The button is made
 * non-interactable while a rainbow tapping event runs and interactable again when that event ends.
 */
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ShopTimeskipElement : MonoBehaviour
    {
        public Shop.Shop.BoostType type;
        public TextMeshProUGUI title;
        public TextMeshProUGUI purchaseText;
        public TextMeshProUGUI priceText;
        public TextMeshProUGUI fishGainText;
        
        private BoostProduct _product;
        private int _timeSkipAmount;
        private decimal fishGain;

        private void Start()
        {
            Globals.Instance.EventManager.TapEventStartedEvent += DisableButton;
        }

        private void OnEnable()
        {
            _product = ClickerFishing.Shop.Shop.shopConfig.GetBoostProduct(type);
            _timeSkipAmount = Mathf.FloorToInt(_product.duration);
        
            // _timeSkipAmount is an int, so the hour count uses integer division: 5400 seconds
            // gives 1 and the singular key, and 7200 gives 2 and the plural key.
            string key = _timeSkipAmount/60/60 > 1 ? "Time_Skip_Time_Hours" : "Time_Skip_Time_Hour";
        
            // With the perk, the extra time is the scaled length minus the base length; for
            // example, 3600 seconds with a multiplier of 1.5 shows an extra 1800 seconds in
            // brackets.
            if (Globals.Instance.Player.PerkManager.GetPlayerPerkByType(PerkBase.PerkType.TimeWaves).CurrentLevel > 0)
            {
                title.text = Language.GetWithParams(key,
                    _timeSkipAmount/60/60) + "\n" + 
                             "(+" + NumberFormatter.FormatTimeLeft(_timeSkipAmount * 
                                Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeWaves) - _timeSkipAmount,2)+ ")";
            }
            else
            {
                title.text = Language.GetWithParams(key,_timeSkipAmount/60/60);
            }
        
            priceText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + _product.price ;
        }

        private void Update()
        {
            try
            {
                // The estimate is fish per second, halved when DoubleIncome is on, times the
                // perk-scaled skip length in seconds. An overflow in the decimal math only logs a
                // warning and keeps the previous text.
                fishGain = (Globals.Instance.GameManager.DoubleIncome ? Globals.Instance.GameManager.CombinedFishPerSecond / 2 : Globals.Instance.GameManager.CombinedFishPerSecond) * (decimal)(_timeSkipAmount * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeWaves));
                fishGainText.text = "<sprite=\"IconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(fishGain);
            }
            catch (System.OverflowException _e)
            {
                Debug.LogWarning("Timeskip: "+ _e.Message);
            }
        }

        public void PurchasePressed()
        {
            ClickerFishing.Shop.Shop.PurchaseBoost(type);
        }

        /// <summary>
        /// EnableButton is subscribed only after a rainbow event starts, and it unsubscribes itself
        /// when that event ends.
        /// </summary>
        private void DisableButton(EventManager.TappingEventType type)
        {
            if (type != EventManager.TappingEventType.Rainbow) return;

            GetComponent<Button>().interactable = false;
            Globals.Instance.EventManager.TapEventEndedEvent += EnableButton;
        }
        
        private void EnableButton(EventManager.TappingEventType type)
        {
            if (type != EventManager.TappingEventType.Rainbow) return;
            
            GetComponent<Button>().interactable = true;
            Globals.Instance.EventManager.TapEventEndedEvent -= EnableButton;
        }
    }
}

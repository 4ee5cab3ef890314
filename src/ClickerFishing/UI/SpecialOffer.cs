/*
 * Shows one special-offer tile in a shop canvas and fills its price, duration and fish labels from
 * either a bundle product or a time-skip product. Awake finds the parent SpecialOfferCanvas, Start
 * asks that canvas for the product matching the tile's type, and UpdateInfo writes the labels
 * once. For time-skip tiles, LateUpdate rewrites the duration and fish estimate every second,
 * because the estimate depends on current income and perk level. Presses are handed back to the
 * canvas together with the tile's type.
 */
namespace ClickerFishing.UI
{
	using System;
	using ClickerFishing.Shop;
	using ClickerFishing.Systems;
	using UnityEngine;
	using UnityEngine.UI;

	public class SpecialOffer : MonoBehaviour
	{
		public SpecialOfferCanvas.OfferType type;
		public TMPro.TextMeshProUGUI price;
		public TMPro.TextMeshProUGUI duration;
		public TMPro.TextMeshProUGUI fishAmount;
		public Image offerImage;
		public string durationKey;

		/// <summary>
		/// Found in Awake from the parent hierarchy; Start and OfferPressed both depend on it being
		/// set.
		/// </summary>
		private SpecialOfferCanvas offerCanvas;
		private decimal fishGain;
		private BoostProduct boostProduct;
		private BundleProduct bundleProduct;
		private float timer;
		/// <summary>
		/// Seconds between time-skip label refreshes; both UpdateInfo and LateUpdate reset timer to
		/// this value.
		/// </summary>
		private float timeskipUpdateInterval = 1.0f;

		public RectTransform RTransform 
		{
			// Looks the component up on every access instead of caching it.
			get { return GetComponent<RectTransform>(); }
		}

		private void Awake()
		{
			this.offerCanvas = this.GetComponentInParent<SpecialOfferCanvas>();
		}

		private void Start()
		{
			// At most one of bundleProduct or boostProduct is set; any other type leaves both
			// null, and UpdateInfo then writes nothing.
			switch (this.type)
			{
				case SpecialOfferCanvas.OfferType.BossBundle:
				case SpecialOfferCanvas.OfferType.GoldBundle:
				case SpecialOfferCanvas.OfferType.RareBundle:
				case SpecialOfferCanvas.OfferType.StarterBundle:
					this.bundleProduct = this.offerCanvas.GetBundleProduct(this.type);
					break;
				case SpecialOfferCanvas.OfferType.TimeSkip4h:
				case SpecialOfferCanvas.OfferType.TimeSkip24h:
				case SpecialOfferCanvas.OfferType.TimeSkip3d:
					this.boostProduct = this.offerCanvas.GetBoostProduct(this.type);
					break;
			}

			this.UpdateInfo();
		}

		private void UpdateInfo()
		{
			if (this.bundleProduct != null)
			{
                // boostDuration is divided by 60 and given an m suffix, so 1800 becomes 30 m.
                this.duration.text = (this.bundleProduct.boostDuration / 60) + " m";
				this.fishAmount.text = this.bundleProduct.currencyAmount.ToString();
				this.price.text = Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(this.bundleProduct.productId);;
			}
			else if (boostProduct != null)
			{
				timer = timeskipUpdateInterval;
				this.price.text = this.boostProduct.price.ToString();

				int seconds = Mathf.FloorToInt((float)this.boostProduct.duration);
				// Whole hours decide the plural: 14400 s is 4 hours and picks the plural key,
				// while 3600 s gives 1 and picks the singular one.
				var key = seconds / 60 / 60 > 1 ? "Time_Skip_Time_Hours" : "Time_Skip_Time_Hour";
				
				// While the TimeWaves perk is above level zero, a second line shows the extra time
				// the perk multiplier adds; at 1.5, a 14400 s skip shows 7200 s more.
				if(Globals.Instance.Player.PerkManager.GetPlayerPerkByType(PerkBase.PerkType.TimeWaves).CurrentLevel > 0)
				{
					this.duration.text = Language.GetWithParams(key, seconds / 60 / 60)
					+ "\n(+" + NumberFormatter.FormatTimeLeft(seconds * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeWaves) - seconds, 2) + ")";
				}
				else{
					this.duration.text = Language.GetWithParams(key, seconds / 60 / 60);;
				}
				
				try 
				{
				// While DoubleIncome is on, half of CombinedFishPerSecond is used, then scaled by
				// the multiplied skip length; at 100 fish/s doubled, 4 hours at multiplier 1 gives
				// 50 × 14400 = 720000.
				this.fishGain = Globals.Instance.GameManager.DoubleIncome 
					? Globals.Instance.GameManager.CombinedFishPerSecond / 2 
					: Globals.Instance.GameManager.CombinedFishPerSecond;

				this.fishGain *= (decimal)(seconds * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeWaves));

				this.fishAmount.text = "<sprite=\"IconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(this.fishGain);
				}
				catch(OverflowException ex)
				{
				Debug.LogWarning("Timeskip: " + ex.Message);
				}

			}
		}

		private void LateUpdate()
		{
			// Bundle tiles never refresh; only the three time-skip types go on.
			if (this.type != SpecialOfferCanvas.OfferType.TimeSkip24h 
				&& this.type != SpecialOfferCanvas.OfferType.TimeSkip3d
				&& this.type != SpecialOfferCanvas.OfferType.TimeSkip4h)
			{ return; }

			this.timer -= Time.deltaTime;
			if (this.timer <= 0)
			{
				int seconds = Mathf.FloorToInt((float)this.boostProduct.duration);
				var key = seconds / 60 / 60 > 1 ? "Time_Skip_Time_Hours" : "Time_Skip_Time_Hour";
				
				if(Globals.Instance.Player.PerkManager.GetPlayerPerkByType(PerkBase.PerkType.TimeWaves).CurrentLevel > 0)
				{
					this.duration.text = Language.GetWithParams(key, seconds / 60 / 60)
					+ "\n(+" + NumberFormatter.FormatTimeLeft(seconds * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeWaves) - seconds, 2) + ")";
				}
				else{
					this.duration.text = Language.GetWithParams(key, seconds / 60 / 60);;
				}
				
				try 
				{
				this.fishGain = Globals.Instance.GameManager.DoubleIncome 
					? Globals.Instance.GameManager.CombinedFishPerSecond / 2 
					: Globals.Instance.GameManager.CombinedFishPerSecond;

				this.fishGain *= (decimal)(seconds * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeWaves));;

				this.fishAmount.text = "<sprite=\"IconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(this.fishGain);
				}
				catch(OverflowException ex)
				{
				Debug.LogWarning("Timeskip: " + ex.Message);
				}
				this.timer = timeskipUpdateInterval;
			}
		}

		public void OfferPressed()
		{
			// Purchase handling is left to the canvas, keyed by this tile's type.
			this.offerCanvas.OfferPressed(this.type);
		}
	}
}

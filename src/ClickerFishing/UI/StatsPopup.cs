/*
 * Fills a statistics popup with the player's fish totals, income multipliers, boost timers and an
 * overall progress bar. OnEnable writes the values that are read once per opening, including the
 * localized labels and the progress bar. Update rewrites the fish count, the boost timers and the
 * rain and rainbow values every frame, so they tick down while the popup is visible. Open and
 * Close return early when the popup is already in the requested state, so repeated calls play no
 * extra sound.
 */
namespace ClickerFishing.UI
{
	using DG.Tweening;
	using ClickerFishing.Systems;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class StatsPopup : Popup
	{
		[SerializeField]
		private TextMeshProUGUI _title;
		[SerializeField]
		private TextMeshProUGUI _fps;
		[SerializeField]
		private TextMeshProUGUI _fpt;
		[SerializeField]
		private TextMeshProUGUI _fish;

		[SerializeField]
		private TextMeshProUGUI _goldfish;

		[SerializeField]
		private TextMeshProUGUI _doubleIncome;
		[SerializeField]
		private TextMeshProUGUI _doubleIncomeTimer;

		[SerializeField]
		private TextMeshProUGUI _doubleBaits;
		[SerializeField]
		private TextMeshProUGUI _doubleBaitsTimer;

		[SerializeField]
		private TextMeshProUGUI _doubleRare;
		[SerializeField]
		private TextMeshProUGUI _doubleRareTimer;

		[SerializeField]
		private TextMeshProUGUI _doubleGoldfish;
		[SerializeField]
		private TextMeshProUGUI _doubleGoldfishTimer;

		[SerializeField]
		private TextMeshProUGUI _lakeMultiplier;

		[SerializeField]
		private TextMeshProUGUI _ascensionMultiplier;

		[SerializeField]
		private TextMeshProUGUI _rainMultiplier;

		[SerializeField]
		private TextMeshProUGUI _rainMultiplierTimer;

		[SerializeField]
		private TextMeshProUGUI _rainbowMultiplier;

		[SerializeField]
		private TextMeshProUGUI _rainbowMultiplierTimer;

		[SerializeField]
		private Image _progressBar;

		[SerializeField]
		private TextMeshProUGUI _progressBarPercentage;

		[SerializeField]
		private TextMeshProUGUI _progressBarTitle;
		

		private void OnEnable()
		{
			this._title.text = Language.Get("Stats_Title");

			// Gold fish, fish per second and fish per tap are read only when the popup is enabled
			// and stay fixed while it remains open.
			this._goldfish.text = Globals.Instance.GameManager.GoldFish.ToString();

			this._fps.text = Globals.Instance.GameManager.CombinedFishPerSecond.ToString("0.##");
			this._fpt.text = Globals.Instance.GameManager.FishPerTap.ToString("0.##");
			// Multipliers are held as bonuses, so 1 is added before display: 0.5 shows as X1.5,
			// and "#.##" drops trailing zeros.
			this._lakeMultiplier.text = "X" + (1f + Globals.Instance.GameManager.LakeMultiplier).ToString("#.##");
			this._ascensionMultiplier.text = "X" + (1f + Globals.Instance.GameManager.AscensionMultiplier).ToString("#.##");

			this._doubleIncome.text = Language.Get("Boost_DoubleIncome");
			this._doubleBaits.text = Language.Get("Boost_DoubleBaits");
			this._doubleRare.text = Language.Get("Boost_DoubleRare");
			this._doubleGoldfish.text = Language.Get("Boost_DoubleGoldfish");

			this._progressBarTitle.text = Language.Get("Stats_Progress");

			this.UpdateTotalProgress();
		}

		private void Update()
		{
			// The collected count is floored so that partial fish are never shown.
			this._fish.text = decimal.Floor(Globals.Instance.GameManager.GetFishCollected()).ToString();

			this._doubleIncomeTimer.text = NumberFormatter.FormatTimeLeft(Globals.Instance.EventManager.EventTimers.doubleIncomeTimer, 3);
			this._doubleBaitsTimer.text = NumberFormatter.FormatTimeLeft(Globals.Instance.EventManager.EventTimers.doubleBaitChanceTimer, 3);
			this._doubleRareTimer.text = NumberFormatter.FormatTimeLeft(Globals.Instance.EventManager.EventTimers.doubleRareFishChanceTimer, 3);
			this._doubleGoldfishTimer.text = NumberFormatter.FormatTimeLeft(Globals.Instance.EventManager.EventTimers.doubleGoldFishChanceTimer, 3);

			this._rainMultiplier.text = "X" + (1f + Globals.Instance.GameManager.RainMultiplier).ToString("#.##");
			// The rain timer shows a dash while the rain event is inactive, whereas the rainbow
			// timer shows a dash only when no rainbow event object exists.
			this._rainMultiplierTimer.text = Globals.Instance.EventManager.rainEvent.IsActive ? NumberFormatter.FormatTimeLeft(Globals.Instance.EventManager.rainEvent.durationLeft, 3) : "-";

			this._rainbowMultiplier.text = "X" + (1f + Globals.Instance.GameManager.RainbowMultiplier).ToString("#.##");
			this._rainbowMultiplierTimer.text = Globals.Instance.EventManager.rainbowEvent != null ? NumberFormatter.FormatTimeLeft(Globals.Instance.EventManager.rainbowEvent.DurationLeft, 3) : "-";
		}

		public override void Open()
		{
			// This guard keeps a second Open from replaying the sound and re-running base.Open.
			if (this.gameObject.activeInHierarchy)
			{
				return;
			}

			base.Open();

			AudioSource audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			audio.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(audio, Audio.AudioManager.SFXType.ButtonClose);

			this.gameObject.SetActive(true);
		}

		public override void Close()
		{
			if (!this.gameObject.activeInHierarchy)
			{
				return;
			}

			base.Close();

			AudioSource audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			audio.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(audio, Audio.AudioManager.SFXType.ButtonClose);

			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Combines perk bonuses, unique fish and bosses into one weighted fraction; for example,
		/// 10 unique fish and 5 bosses give 15/48 = 0.3125, shown as 31.25%.
		/// </summary>
		private void UpdateTotalProgress()
        {
			float filled = 0;
            //Perks fill
			int adBonusCount = Globals.Instance.Player.PerkManager.GetPerkTotalAdBonusCount();
			int chestBonusCount = Globals.Instance.Player.PerkManager.GetPerkTotalChestBonusCount();
			int uniqueFishCaught = Globals.Instance.UniqueFishManager.GetTotalUniqueFishCount();
			int bossesCaught = Globals.Instance.EventManager.GetTotalBossesCaught();
			filled += adBonusCount * 0.0017361111f; //1/576
			filled += chestBonusCount * 0.0023148148f; //1/432
			filled += uniqueFishCaught * 0.020833334f; //1/48
			filled += bossesCaught * 0.020833334f; //1/48
			// Unity clamps fillAmount to the 0 to 1 range, but the percentage text uses the
			// unclamped sum.
			this._progressBar.fillAmount = filled;
            this._progressBarPercentage.text = (filled * 100).ToString("0.##") + "%";
		}
    }
}

/*
 * Runs the player's fish investments. Invest puts a third of the collected fish into each unlocked
 * risk track, and while any track exists Update counts down a cycle timer; when it expires every
 * track takes one random step. Track values, the cycle time and invested flags are mirrored into
 * the current game data, so LoadInvestingData, called from Awake when a save exists, can rebuild
 * the tracks and replay offline time through SkipCycles. Withdraw pays each track's current value
 * back as fish and clears the state, and the investing panel and button are refreshed after each
 * of these steps.
 */
using System;
using System.Collections.Generic;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace ClickerFishing {
	public class Investing : MonoBehaviour {
		public LowRiskTrack lowRiskTrack;
		public MediumRiskTrack mediumRiskTrack;
		public HighRiskTrack highRiskTrack;

		/// <summary>
		/// Unlock flags decide which tracks Invest creates; they are read from save data on load
		/// and cleared by Reset.
		/// </summary>
		public bool lowRiskUnlocked;
		public bool mediumRiskUnlocked;
		public bool highRiskUnlocked;

		/// <summary>
		/// Holds only the tracks created by the current investment, in low, medium, high order;
		/// cycle updates, totals and Withdraw all iterate it.
		/// </summary>
		private List<InvestmentTrack> investmentTracks;

		[SerializeField] private ProgressBar _progressBar;
		/// <summary>
		/// Seconds left in the current cycle; RunCycleTimer counts it down and refills it to
		/// currentCycleDuration when it reaches zero.
		/// </summary>
		[SerializeField] private float nextCycleTimer;
		public float baseCycleDuration = 60f;

		private bool _invested;
		public bool Invested {
			get { return _invested; }
			set { _invested = value; }
		}

		public float CycleTimer {
			get { return nextCycleTimer; }
		}

		/// <summary>
		/// Fish deducted by the last Invest or restored from save; it is the base for
		/// GetTotalChange.
		/// </summary>
		private decimal initialInvestment;

		/// <summary>
		/// Cycle length in seconds: baseCycleDuration minus the LiquidationExpert perk multiplier,
		/// e.g. 60 - 10 = 50.
		/// </summary>
		[SerializeField] private float currentCycleDuration;

		private void Awake() {
			investmentTracks = new List<InvestmentTrack>();
			
			// The save check comes first so a loaded game restores its tracks instead of showing
			// the default values.
			if (Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName())) {
				LoadInvestingData();
			}
			else { // no save yet, just update the values to show the initial values
				UIManager.Instance.investingPanel.UpdateValues();
			}
		}

		private void Update() {
			// The timer runs only while at least one track field is set, so it stops once Withdraw
			// nulls them.
			if (lowRiskTrack != null || mediumRiskTrack != null || highRiskTrack != null) {
				RunCycleTimer();
			}
		}

		public void Invest() {
			currentCycleDuration = baseCycleDuration - Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.LiquidationExpert);
			Global.Instance.CurrentGameData.investingData.investmentCycleTime = currentCycleDuration;

			// Each unlocked track receives a third of the current fish. With 900 fish and all
			// three unlocked, each gets 300 and all 900 are deducted; with only low risk unlocked,
			// 300 go in and 600 stay.
			decimal initialFishCount =
				Globals.Instance.GameManager.GetFishCollected() / 3m;
			decimal requiredFishCount = decimal.Zero;

			nextCycleTimer = currentCycleDuration;
			
			// The button's timer is started from the same duration as nextCycleTimer so both count
			// the same cycle.
			UIManager.Instance.mainPanel.investingButton.StartTimer(currentCycleDuration);
			
			if (lowRiskUnlocked) {
				// Each track's max multiplier comes from its perk, so the perk level at the moment
				// of investing fixes that track's swing range.
				lowRiskTrack = new LowRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.LowRiskFinvesting));
				lowRiskTrack.Initialize(initialFishCount);
				requiredFishCount += initialFishCount;
				investmentTracks.Add(lowRiskTrack);
				
				Global.Instance.CurrentGameData.investingData.lowRiskInvested = true;
			}

			if (mediumRiskUnlocked) {
				mediumRiskTrack =
					new MediumRiskTrack(
						Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.MediumRiskFinvesting));
				mediumRiskTrack.Initialize(initialFishCount);
				requiredFishCount += initialFishCount;
				investmentTracks.Add(mediumRiskTrack);
				
				Global.Instance.CurrentGameData.investingData.mediumRiskInvested = true;
			}

			if (highRiskUnlocked) {
				highRiskTrack = new HighRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.HighRiskFinvesting));
				highRiskTrack.Initialize(initialFishCount);
				requiredFishCount += initialFishCount;
				investmentTracks.Add(highRiskTrack);
				
				Global.Instance.CurrentGameData.investingData.highRiskInvested = true;
			}
			
			// The deduction comes after all tracks are built, so requiredFishCount holds the
			// summed stake.
			Globals.Instance.GameManager.DecreaseFishCollected(requiredFishCount);
			initialInvestment = requiredFishCount;
			_invested = true;
			
			// The graph reads per-track max multipliers through GetMaxValues, so this must follow
			// the track field assignments.
			UIManager.Instance.investingPanel.InitializeGraph(GetMaxValues());
			UIManager.Instance.investingPanel.UpdateValues();
			
			Global.Instance.CurrentGameData.investingData.totalInvestment = initialInvestment;
		}

		public void Withdraw() {
			// Each track pays its current value, not its stake, so a loss returns fewer fish than
			// were invested.
			foreach (InvestmentTrack track in investmentTracks) {
				// give value to player
				Globals.Instance.GameManager.AddFish(track.GetCurrentValue());
			}

			// Clearing the list and nulling the fields together stops Update from running the
			// timer and brings GetTotalValue back to zero.
			investmentTracks.Clear();
			lowRiskTrack = null;
			mediumRiskTrack = null;
			highRiskTrack = null;

			_invested = false;
			_progressBar.ResetProgress();
			Global.Instance.CurrentGameData.investingData.ResetData();

			UIManager.Instance.investingPanel.InvestingGraph.Reset();
			UIManager.Instance.investingPanel.UpdateValues();
			
			UIManager.Instance.mainPanel.investingButton.HideTimer();
		}

		private void RunCycleTimer() {
			// Time.deltaTime makes the countdown real seconds; the remaining time is saved every
			// frame.
			nextCycleTimer -= Time.deltaTime;
			Global.Instance.CurrentGameData.investingData.investmentCycleTimer = nextCycleTimer;
			
			_progressBar.UpdateProgressBar(nextCycleTimer, false);
			
			// When the cycle ends every track takes one random step, the timer refills and the
			// total value is saved.
			if (nextCycleTimer <= 0) {
				foreach (InvestmentTrack track in investmentTracks) {
					track.UpdateTrack();
					nextCycleTimer = currentCycleDuration;
					_progressBar.Initialize(currentCycleDuration);
					Global.Instance.CurrentGameData.investment = GetTotalValue();
				}

				UIManager.Instance.investingPanel.UpdateValues();
			}
		}

		public void SkipCycles(float timePassedInSeconds) {
			if (!_invested)
				return;

			// Offline time becomes whole cycles: with 50 s cycles and 130 s elapsed, 2 cycles run
			// and the 30 s remainder is taken off the timer at the end; the count is capped at the
			// graph's point count.
			int amountOfCycles = Mathf.FloorToInt(timePassedInSeconds / currentCycleDuration);
			amountOfCycles = Mathf.Min(amountOfCycles, UIManager.Instance.investingPanel.InvestingGraph.PointsInGraph);

			for (int i = 0; i < amountOfCycles; i++) {
				foreach (InvestmentTrack track in investmentTracks) {
					track.UpdateTrack();
				}

				UIManager.Instance.investingPanel.UpdateValues();
			}

			Global.Instance.CurrentGameData.investment = GetTotalValue();

			nextCycleTimer -= timePassedInSeconds % currentCycleDuration;
		}

		public void LoadInvestingData() {
			// Fields are restored before any track is built because the unlock flags and cycle
			// duration feed the UI calls below.
			initialInvestment = Global.Instance.CurrentGameData.investingData.totalInvestment;
			lowRiskUnlocked = Global.Instance.CurrentGameData.investingData.lowRiskTrackUnlocked;
			mediumRiskUnlocked = Global.Instance.CurrentGameData.investingData.mediumRiskTrackUnlocked;
			highRiskUnlocked = Global.Instance.CurrentGameData.investingData.highRiskTrackUnlocked;
			currentCycleDuration = Global.Instance.CurrentGameData.investingData.investmentCycleTime;
			// The cycle restarts at full length on load; elapsed offline time is applied
			// afterwards by SkipCycles.
			nextCycleTimer = currentCycleDuration;

			// Unlocked but not invested: the button is enabled without a timer.
			if (lowRiskUnlocked || mediumRiskUnlocked || highRiskUnlocked) {
				UIManager.Instance.mainPanel.investingButton.Enable();
			}

			if (Global.Instance.CurrentGameData.investingData.lowRiskInvested
			    || Global.Instance.CurrentGameData.investingData.mediumRiskInvested
			    || Global.Instance.CurrentGameData.investingData.highRiskInvested) {
				UIManager.Instance.mainPanel.investingButton.Enable(currentCycleDuration);
				_invested = true;

				// Tracks are built with the current perk multiplier, then LoadData overwrites it
				// with the saved one, so the graph gets the saved ranges.
				if (Global.Instance.CurrentGameData.investingData.lowRiskInvested) {
					lowRiskTrack =
						new LowRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.LowRiskFinvesting));
					investmentTracks.Add(lowRiskTrack);
				}

				if (Global.Instance.CurrentGameData.investingData.mediumRiskInvested) {
					mediumRiskTrack =
						new MediumRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.MediumRiskFinvesting));
					investmentTracks.Add(mediumRiskTrack);
				}

				if (Global.Instance.CurrentGameData.investingData.highRiskInvested) {
					highRiskTrack =
						new HighRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.HighRiskFinvesting));
					investmentTracks.Add(highRiskTrack);
				}

				foreach (InvestmentTrack track in investmentTracks) {
					track.LoadData();
				}

				UIManager.Instance.investingPanel.InitializeGraph(GetMaxValues());
				// History loads after InitializeGraph, and SkipCycles runs last so catch-up cycles
				// are appended after the restored points.
				UIManager.Instance.investingPanel.InvestingGraph.LoadGraphHistory();
				UIManager.Instance.investingPanel.UpdateValues();

				SkipCycles(TimePassedChecker.GetTimePassedInSeconds());
			}
			else {
				UIManager.Instance.investingPanel.UpdateValues();
			}
		}

		public void Reset() {
			// Save data and unlock flags are cleared in both places, so the next load and the next
			// Invest find no track unlocked.
			Global.Instance.CurrentGameData.investingData.ResetData();

			lowRiskUnlocked = false;
			Global.Instance.CurrentGameData.investingData.lowRiskTrackUnlocked = false;
			mediumRiskUnlocked = false;
			Global.Instance.CurrentGameData.investingData.mediumRiskTrackUnlocked = false;
			highRiskUnlocked = false;
			Global.Instance.CurrentGameData.investingData.highRiskTrackUnlocked = false;

			UIManager.Instance.investingPanel.InvestingGraph.Reset();
		}

		public decimal GetTotalValue() {
			decimal total = decimal.Zero;
			// An overflow while summing yields decimal.MaxValue instead of an exception.
			try {
				foreach (InvestmentTrack track in investmentTracks) {
					total += track.GetCurrentValue();
				}
			}
			catch (OverflowException e) {
				Debug.Log("Investing: " + e.Message);
				total = decimal.MaxValue;
			}

			return total;
		}

		public float GetTotalChange() {
			float percentChange = 0f;

			// A zero total or zero stake gives 0 %. Otherwise, e.g., a total of 1200 on a stake of
			// 1000 gives (1200 / 1000 - 1) × 100 = 20 %.
			if (GetTotalValue() != decimal.Zero && initialInvestment != decimal.Zero) {
				try {
					percentChange = (float) ((GetTotalValue() / initialInvestment - decimal.One) * 100m);
				}
				catch (DivideByZeroException e) {
					percentChange = 0;
					Debug.LogError(e.Message);
				}
			}
			else {
				percentChange = 0f;
			}

			return percentChange;
		}

		public void UpdateCycleDuration() {
			// Recomputes the cycle length from the current perk; the running timer keeps its value
			// until its next refill.
			currentCycleDuration = baseCycleDuration - Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.LiquidationExpert);
			Global.Instance.CurrentGameData.investingData.investmentCycleTime = currentCycleDuration;
		}

		public float[] GetMaxValues() {
			// Index 0 is low, 1 medium, 2 high; a missing track reports 0.
			float[] maxValues = new float[3];
			maxValues[0] = lowRiskTrack != null ? lowRiskTrack.MaxMultiplier : 0f;
			maxValues[1] = mediumRiskTrack != null ? mediumRiskTrack.MaxMultiplier : 0f;
			maxValues[2] = highRiskTrack != null ? highRiskTrack.MaxMultiplier : 0f;
			return maxValues;
		}
	}
}

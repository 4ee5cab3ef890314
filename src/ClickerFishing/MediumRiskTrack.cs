/*
 * Medium-risk track: half of all cycles leave the value unchanged; of the rest, 96.6 % of rolls
 * take a small step, 3.2 % a medium one and about 0.2 % a big one, so it moves more often and more
 * sharply than the low-risk track. Its state goes to the medium-risk fields of the current game
 * data, from which LoadData restores it.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing {
	public class MediumRiskTrack : InvestmentTrack {
		public MediumRiskTrack(float maxReturn) {
			maxMultiplier = maxReturn;
			
			noChangeChance = 50f;
			smallChangeChance = 96.6f;
			mediumChangeChance = 3.2f;
		}

		public override void Initialize(decimal initialValue) {
			base.Initialize(initialValue);

			Global.Instance.CurrentGameData.investingData.mediumRiskInitialValue = initialValue;
			// Stake, value and max are written right after the base sets them, so a save taken
			// before the first cycle already holds them.
			Global.Instance.CurrentGameData.investingData.mediumRiskCurrentValue = currentValue;
			Global.Instance.CurrentGameData.investingData.mediumRiskMaxMultiplier = maxMultiplier;
			Global.Instance.CurrentGameData.investingData.mediumRiskCurrentMultiplier = currentMultiplier;
			Global.Instance.CurrentGameData.investingData.mediumRiskHistory =
				new float[UIManager.Instance.investingPanel.InvestingGraph.PointsInGraph];
		}

		public override void UpdateTrack() {
			base.UpdateTrack();
			
			// Saved after every step so a reload resumes from this cycle's value and multiplier.
			Global.Instance.CurrentGameData.investingData.mediumRiskCurrentValue = currentValue;
			Global.Instance.CurrentGameData.investingData.mediumRiskCurrentMultiplier = currentMultiplier;
			
			UpdateHistory();
		}

		public override void LoadData() {
			base.LoadData();
			initialValue = Global.Instance.CurrentGameData.investingData.mediumRiskInitialValue;
			currentValue = Global.Instance.CurrentGameData.investingData.mediumRiskCurrentValue;
			maxMultiplier = Global.Instance.CurrentGameData.investingData.mediumRiskMaxMultiplier;
			currentMultiplier = Global.Instance.CurrentGameData.investingData.mediumRiskCurrentMultiplier;
			// The walk goes on from the saved offset.
			multiplierValue = currentMultiplier - 1;

			// The step ranges are not saved; they are rebuilt from the restored maximum.
			smallChangeRange = maxMultiplier / 3f;
			mediumChangeRange = maxMultiplier / 2f;
			bigChangeRange = maxMultiplier;
		}

		public override void UpdateHistory() {
			float[] history = Global.Instance.CurrentGameData.investingData.mediumRiskHistory;
			for (int i = 0; i < history.Length - 1; i++) {
				history[i] = history[i + 1];
			}
			
			// The newest percent change goes in the last slot after the older entries slide down
			// one place.
			history[history.Length - 1] = GetCurrentChange();
			Global.Instance.CurrentGameData.investingData.mediumRiskHistory = history;
		}
	}
}

/*
 * Low-risk track: the value stays unchanged on 60 % of cycles, and otherwise a small step is taken
 * on 96.9 % of rolls and a medium one on 3 %, leaving about 0.1 % for big steps. Every change is
 * written to the low-risk fields of the current game data so LoadData can rebuild the track.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing {
	public class LowRiskTrack : InvestmentTrack {
		public LowRiskTrack(float maxReturn) {
			maxMultiplier = maxReturn;
			
			noChangeChance = 60f;
			smallChangeChance = 96.9f;
			mediumChangeChance = 3f;
		}

		public override void Initialize(decimal initialValue) {
			base.Initialize(initialValue);

			Global.Instance.CurrentGameData.investingData.lowRiskInitialValue = initialValue;
			Global.Instance.CurrentGameData.investingData.lowRiskCurrentValue = currentValue;
			Global.Instance.CurrentGameData.investingData.lowRiskMaxMultiplier = maxMultiplier;
			Global.Instance.CurrentGameData.investingData.lowRiskCurrentMultiplier = currentMultiplier;
			// History is sized to the graph's point count, one entry per point.
			Global.Instance.CurrentGameData.investingData.lowRiskHistory =
				new float[UIManager.Instance.investingPanel.InvestingGraph.PointsInGraph];
		}

		public override void UpdateTrack() {
			base.UpdateTrack();

			Global.Instance.CurrentGameData.investingData.lowRiskCurrentValue = currentValue;
			Global.Instance.CurrentGameData.investingData.lowRiskCurrentMultiplier = currentMultiplier;

			UpdateHistory();
		}

		public override void LoadData() {
			base.LoadData();
			// Fields are restored before the ranges are recomputed because the ranges derive from
			// the saved maxMultiplier.
			initialValue = Global.Instance.CurrentGameData.investingData.lowRiskInitialValue;
			currentValue = Global.Instance.CurrentGameData.investingData.lowRiskCurrentValue;
			maxMultiplier = Global.Instance.CurrentGameData.investingData.lowRiskMaxMultiplier;
			currentMultiplier = Global.Instance.CurrentGameData.investingData.lowRiskCurrentMultiplier;
			// The walk goes on from the saved offset.
			multiplierValue = currentMultiplier - 1;
			
			smallChangeRange = maxMultiplier / 3f;
			mediumChangeRange = maxMultiplier / 2f;
			bigChangeRange = maxMultiplier;
		}

		public override void UpdateHistory() {
			float[] history = Global.Instance.CurrentGameData.investingData.lowRiskHistory;
			// Shifts left by one and writes the newest percent change at the end, so [a, b, c]
			// becomes [b, c, new] and the oldest entry is dropped.
			for (int i = 0; i < history.Length - 1; i++) {
				history[i] = history[i + 1];
			}
			
			history[history.Length - 1] = GetCurrentChange();
			Global.Instance.CurrentGameData.investingData.lowRiskHistory = history;
		}
	}
}

/*
 * Runs the high-risk investment track and mirrors its state into the highRisk fields of the global
 * game data's investingData. Initialize calls the base setup, then copies the initial value,
 * current value, multipliers and a fresh history array into that save data. UpdateTrack advances
 * the base track, writes back the current value and multiplier, and shifts the history. LoadData
 * goes the other way: it reads those fields back and rebuilds the walk offset and change ranges,
 * so a track can resume from a save without Initialize.
 */
namespace ClickerFishing
{
    /// <summary>
    /// High Risk investment track, offers much lower chances for returns but has the highest possible multiplier of the available tracks
    /// </summary>
    public class HighRiskTrack : InvestmentTrack
    {
        public HighRiskTrack(float maxReturn) // Constructor takes in max return
        {
            // The maximum multiplier here is the only per-instance setting; the chance values
            // below are fixed for every high-risk track.
            maxMultiplier = maxReturn;

            noChangeChance = 40f;            
            smallChangeChance = 96.3f;
            mediumChangeChance = 3.4f;
        }

        public override void Initialize(decimal initialValue)
        {
            base.Initialize(initialValue);
            Systems.Global.Instance.CurrentGameData.investingData.highRiskInitialValue = initialValue;
            Systems.Global.Instance.CurrentGameData.investingData.highRiskCurrentValue = currentValue;
            Systems.Global.Instance.CurrentGameData.investingData.highRiskMaxMultiplier = maxMultiplier;
            Systems.Global.Instance.CurrentGameData.investingData.highRiskCurrentMultiplier = currentMultiplier;
            // The history is sized to the graph's point count and starts all zeros, so the graph
            // fills from the right as UpdateHistory shifts entries in.
            Systems.Global.Instance.CurrentGameData.investingData.highRiskHistory = new float[UI.UIManager.Instance.investingPanel.InvestingGraph.PointsInGraph];
        }

        public override void UpdateTrack()
        {
            base.UpdateTrack();
            Systems.Global.Instance.CurrentGameData.investingData.highRiskCurrentValue = currentValue;
            Systems.Global.Instance.CurrentGameData.investingData.highRiskCurrentMultiplier = currentMultiplier;
            UpdateHistory();
        }

        public override void LoadData()
        {
            base.LoadData();
            // Each field restored here is one that Initialize or UpdateTrack wrote, so a save made
            // after either call round-trips.
            initialValue = Systems.Global.Instance.CurrentGameData.investingData.highRiskInitialValue;
            currentValue = Systems.Global.Instance.CurrentGameData.investingData.highRiskCurrentValue;
            maxMultiplier = Systems.Global.Instance.CurrentGameData.investingData.highRiskMaxMultiplier;
            currentMultiplier = Systems.Global.Instance.CurrentGameData.investingData.highRiskCurrentMultiplier;
            // The walk goes on from the saved offset.
            multiplierValue = currentMultiplier - 1;
            // The ranges come from the maximum multiplier, for example 9 gives 3, 4.5 and 9.
            smallChangeRange = maxMultiplier / 3;
            mediumChangeRange = maxMultiplier / 2;
            bigChangeRange = maxMultiplier;
        }

        public override void UpdateHistory()
        {
            float[] history = Systems.Global.Instance.CurrentGameData.investingData.highRiskHistory;
            // Shifts every entry one slot left and drops the oldest, for example [a,b,c,d] becomes
            // [b,c,d,new]; the array must hold at least one entry.
            for (int i = 0; i < history.Length - 1; i++)
            {
                history[i] = history[i + 1];
            }
            history[history.Length - 1] = GetCurrentChange();
            // The array was changed in place, so this stores the same reference back.
            Systems.Global.Instance.CurrentGameData.investingData.highRiskHistory = history;
        }
    }
}

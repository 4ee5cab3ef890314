/*
 * Base for tackle tools that produce fish per tap and per second. UpdateStats removes this tool's
 * previous rates from the player's combined totals and recomputes them from its active level,
 * which adds any vacuum boost on its slot. It then applies the perk, slot and tier multipliers and
 * the price, and adds the new rates back, so the totals hold the sum of current contributions. The
 * cost methods price levels on a geometric curve scaled by a perk and return -1 on overflow.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing
{
    [System.Serializable]
    public class FishingTackleBase : ToolBase
    {
        #region Variables

        /// <summary>
        /// Rates per active level; UpdateStats multiplies them by _activeLevel.
        /// </summary>
        public float basefishPerSecond;
        public float fishPerSecondChange;

        public float basefishPerTap;
        public float fishPerTapChange;

        /// <summary>
        /// Last computed rates, kept so UpdateStats can subtract exactly what it added before.
        /// </summary>
        protected float _currentFishPerSecond;
        protected float _currentFishPerTap;

        #endregion

        #region Properties

        public float CurrentFishperSecond { get { return _currentFishPerSecond; } }
        public float CurrentFishPerTap { get { return _currentFishPerTap; } }

        /// <summary>
        /// The properly formatted description, to be used by the UI
        /// </summary>
        public override string FormattedDescription
        {
            // The base description's {0} and {1} are first wrapped in ContraptionStat material
            // tags, then filled with the formatted per-tap and per-second rates.
            get
            {
                // stat 0 is fpt
                // stat 1 is fps

                string baseDescription = string.Format(base.FormattedDescription, "<material=\"ContraptionStat\">{0}</material>", "<material=\"ContraptionStat\">{1}</material>");

                string correctedDescription = string.Format(baseDescription, NumberFormatter.FormatNumber((decimal)_currentFishPerTap), NumberFormatter.FormatNumber((decimal)_currentFishPerSecond));

                return correctedDescription;
            }
        }

        #endregion

        #region Override Methods

        public override void Upgrade(int upgradeCount)
        {
            base.Upgrade(upgradeCount);

            UpdateStats(); // had to call updatestats after the inherited method or else it would have outdated data
        }

        public override void UpdateStats()
        {
            // Withdrawing the old rates first stops repeated updates from inflating the combined
            // totals.
            Globals.Instance.Player.ContraptionManager.CombinedFPT -= (decimal)_currentFishPerTap;
            Globals.Instance.Player.ContraptionManager.CombinedFPS -= (decimal)_currentFishPerSecond;

            if (_state == State.Deactivated)
            {
                _activeLevel = 0; // an inactive tackle has no levels
            }
            else
            {
                _activeLevel = _currentLevel + _slot.slotTackleLevelBoost; // total level is our current, plus any boost added from neighbors
            }

            // Example: basefishPerTap 0.5 at level 4 with a vacuum boost of 2 gives 0.5 × 6 = 3
            // per tap before multipliers.
            _currentFishPerTap = basefishPerTap * _activeLevel; // base FPT times our level
            _currentFishPerSecond = basefishPerSecond * _activeLevel; // base FPS times our level

            AddMultipliers();
            CalculateNewPrice();

            Globals.Instance.Player.ContraptionManager.CombinedFPT += (decimal)_currentFishPerTap;
            Globals.Instance.Player.ContraptionManager.CombinedFPS += (decimal)_currentFishPerSecond;

            base.UpdateStats(); // call last because otherwise the status panel will have outdated data
        }

        public override void AddMultipliers()
        {
            // Subclasses apply their own perk before calling this, so the full chain is subclass
            // perk, OldTimer perk, slot multiplier, then tier multiplier, all as float products
            // with no rounding.
            _currentFishPerSecond *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.OldTimer); // perk multiplier
            _currentFishPerTap *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.OldTimer); // perk multiplier

            _currentFishPerSecond *= _slot.slotMultiplier; // slot multiplier
            _currentFishPerTap *= _slot.slotMultiplier; // slot multiplier

            _currentFishPerSecond *= CalculateTierMultiplier();
            _currentFishPerTap *= CalculateTierMultiplier(); // tier multiplier
            
            base.AddMultipliers();
        }

        public override void CalculateNewPrice()
        {
            base.CalculateNewPrice();

            try
            {
                // cost = ceiling(baseCost × costMultiplier^level × FishyDeals multiplier), with -1
                // on overflow.
                _currentCost = decimal.Ceiling(((decimal)baseCost * (decimal)(Mathf.Pow(costMultiplier, _currentLevel) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishyDeals))));
            }
            catch (System.OverflowException e)
            {
                UnityEngine.Debug.LogWarning("FishingTackle: " + e.Message);
                _currentCost = -1;
            }
        }

        /// <summary>
        /// Same formula for any level, without touching _currentCost.
        /// </summary>
        public override decimal GetCostByLevel(int level)
        {
            try
            {
                return decimal.Ceiling(((decimal)baseCost * (decimal)(Mathf.Pow(costMultiplier, level) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishyDeals))));
            }
            catch (System.OverflowException e)
            {
                UnityEngine.Debug.LogWarning("FishingTackle: " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Sums the prices of the next upgradeCount levels starting at _currentLevel; returns 0
        /// when upgradeCount is 0 or less and -1 if any step overflows.
        /// </summary>
        public override decimal GetUpgradeCost(int upgradeCount)
        {
            decimal cost = 0;

            try
            {
                for (int i = 0; i < upgradeCount; i++)
                {
                    cost += decimal.Ceiling(((decimal)baseCost * (decimal)(Mathf.Pow(costMultiplier, _currentLevel + i) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishyDeals))));
                }
            }
            catch (System.OverflowException e)
            {
                UnityEngine.Debug.LogWarning("FishingTackle: " + e.Message);
                cost = -1;
            }

            return cost;
        }

        #endregion
    }
}

using UnityEngine;

namespace ClickerFishing
{
    /// <summary>
    /// Contraption that adds its boost to the tackle level of every slot in range and shows an
    /// effect on each tackle while selected.
    /// </summary>
    [System.Serializable]
	public class Humidifier : ContraptionBase
	{
        #region Constructors
        public Humidifier() { }

        /// <summary>
        /// Copies only the boost and direction settings; level, cost and state start at their
        /// defaults.
        /// </summary>
        public Humidifier(ContraptionBase toolInfo)
        {
            baseLevelBoost = toolInfo.baseLevelBoost;
            levelBoostChange = toolInfo.levelBoostChange;
            direction = toolInfo.direction;
        }
        #endregion

        #region Methods
        public override void Selected()
        {
            base.Selected();
            // Set the visual effect for the tool
            if (_isActive)
            {
                foreach (GridSlot slot in _gridsInRange)
                {
                    if (slot.tool is FishingTackleBase)
                    {
                        // Only slots holding a fishing tackle get an effect, so Deselected returns
                        // effects from those same slots.
                        slot.VisualEffect = Systems.Globals.Instance.Pools.ToolEffectPool.GetEffectByType(toolType);
                        slot.VisualEffect.transform.position = slot.transform.position;
                        slot.VisualEffect.transform.localRotation = Quaternion.identity;
                        slot.VisualEffect.gameObject.SetActive(true);
                    }
                }
            }
        }

        public override void Deselected()
        {
            // _gridsInRange may still be null if stats were never computed, so there is nothing to
            // return.
            base.Deselected();
            // Return the visual effect to the pool
            if (_gridsInRange == null)
                return;
            foreach (GridSlot slot in _gridsInRange)
            {
                if (slot.tool is FishingTackleBase && slot.VisualEffect != null)
                {
                    Systems.Globals.Instance.Pools.ToolEffectPool.ReturnObjectToPool(slot.VisualEffect);
                }
            }
        }

        /// <summary>
        /// Recomputes this tool's boost and pushes it to the slots in range. The old boost must be
        /// taken off before the new one is added, or each call would stack it again.
        /// </summary>
        public override void UpdateStats()
        {
            // Update the fishing tackle first in case it has some boost from this tool, it will be readded otherwise
            if (_gridsInRange != null)
            {
                foreach (var slot in _gridsInRange)
                {
                    // Removes the boost added on the previous call, rounded the same way it was
                    // added so the slot total returns to its prior value.
                    slot.slotTackleLevelBoost -= Mathf.RoundToInt(_currentLevelBoost);

                    // Check if the slot is active and has a fishing tackle installed
                    if (slot.tool != null && slot.tool is FishingTackleBase)
                    {
                        slot.tool.UpdateStats();
                    }
                }
            }

            #region Change Tool Properties
            // A deactivated humidifier contributes a level of 0, so its boost becomes 0 and the
            // slots lose it.
            if (_state == State.Deactivated)
            {
                _activeLevel = 0;
            }
            else
            {
                GetActiveLevel();
            }

            // Calculate the current boost
            _currentLevelBoost = baseLevelBoost * _activeLevel;

            // Calculate multipliers for fish per second
            AddMultipliers();

            // Calculate new fish per second
            CalculateNewPrice();
            #endregion

            #region Apply Modified Stats
            // Update the fishing tackle with the new values
            if (_gridsInRange != null)
            {
                foreach (var slot in _gridsInRange)
                {
                    // Adds the new boost and refreshes each tackle so it picks up the change. For
                    // example, baseLevelBoost 2 at active level 3 gives 6, times the
                    // WetnessScientist multiplier, then rounded.
                    slot.slotTackleLevelBoost += Mathf.RoundToInt(_currentLevelBoost);

                    // Check if the slot is active and has a fishing tackle installed
                    if (slot.tool != null && slot.tool is FishingTackleBase)
                    {
                        slot.tool.UpdateStats();
                    }
                }
            }
            #endregion

            // Runs last so the Normal or Boosted state reflects the active level just computed.
            base.UpdateStats();
        }

        /// <summary>
        /// Scales the boost by the WetnessScientist perk and rounds it to a whole number. A
        /// multiplier of 0 (perk missing) zeroes the boost.
        /// </summary>
        public override void AddMultipliers()
        {
            _currentLevelBoost = Mathf.RoundToInt(_currentLevelBoost * Systems.Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WetnessScientist));

            base.AddMultipliers();
        }

        /// <summary>
        /// Active level is the tool's own level plus any contraption boost on its slot.
        /// </summary>
        protected override int GetActiveLevel()
        {
            _activeLevel = _currentLevel + _slot.slotContraptionLevelBoost;
            return _activeLevel;
        }
        #endregion
    }
}

/*
 * Amplifier is a contraption whose level boost goes into slotContraptionLevelBoost on every slot
 * in its range, and FishVacuum adds that value to its own active level. UpdateStats takes the
 * previous boost off those slots, recomputes it from the current level and the perk, slot and tier
 * multipliers, then adds it back. It refreshes each vacuum or humidifier in range so their stats
 * follow the change. Selected and Deselected show and return pooled effects on those same affected
 * slots.
 */
using UnityEngine;
using ClickerFishing.Systems;
using System;

namespace ClickerFishing
{
    [Serializable]
    public class Amplifier : ContraptionBase
    {
        #region Constructors

        public Amplifier() { }

        /// <summary>
        /// Copies the boost, direction and range settings from a template contraption into a new
        /// instance.
        /// </summary>
        public Amplifier(ContraptionBase toolInfo)
        {
            baseLevelBoost = toolInfo.baseLevelBoost;
            levelBoostChange = toolInfo.levelBoostChange;

            direction = toolInfo.direction;

            verticalRange = toolInfo.verticalRange;
            horizontalRange = toolInfo.horizontalRange;
        }

        #endregion

        #region Override Methods

        public override void Selected()
        {
            base.Selected();

            // Each vacuum or humidifier in range gets its own pooled effect, placed on that slot
            // and shown.
            foreach (GridSlot slot in _gridsInRange)
            {
                if (slot.tool is FishVacuum || slot.tool is Humidifier)
                {
                    slot.VisualEffect = Globals.Instance.Pools.ToolEffectPool.GetEffectByType(toolType);
                    slot.VisualEffect.transform.position = slot.transform.position;
                    slot.VisualEffect.gameObject.SetActive(true);
                }
            }
        }

        public override void Deselected()
        {
            base.Deselected();

            foreach (GridSlot slot in _gridsInRange)
            {
                if (slot.tool is FishVacuum || slot.tool is Humidifier)
                {
                    Globals.Instance.Pools.ToolEffectPool.ReturnObjectToPool(slot.VisualEffect);
                }
            }
        }

        /// <summary>
        /// Subtracting the old boost before recomputing keeps each slot's total equal to the sum of
        /// current contributions; without it this amplifier would be counted again on every update.
        /// Needs _gridsInRange, which Activate builds.
        /// </summary>
        public override void UpdateStats()
        {
            foreach (GridSlot slot in _gridsInRange)
            {
                slot.slotContraptionLevelBoost -= Mathf.RoundToInt(_currentLevelBoost);

                if ((slot.tool != null) && slot.tool is FishVacuum || slot.tool is Humidifier)
                {
                    slot.tool.UpdateStats();
                }
            }

            if (_state == State.Deactivated)
            {
                _activeLevel = 0; // an inactive amplifier has no levels
            }
            else
            {
                GetActiveLevel();
            }

            // Example: baseLevelBoost 2 at level 3 gives 6 before multipliers.
            _currentLevelBoost = baseLevelBoost * _activeLevel; // base boost times our level

            AddMultipliers();
            CalculateNewPrice();

            foreach (GridSlot slot in _gridsInRange)
            {
                slot.slotContraptionLevelBoost += Mathf.RoundToInt(_currentLevelBoost);

                if ((slot.tool != null) && slot.tool is FishVacuum || slot.tool is Humidifier)
                {
                    slot.tool.UpdateStats();
                }
            }

            base.UpdateStats();
        }

        public override void AddMultipliers()
        {
            // Overclocking is applied and rounded first, then base.AddMultipliers applies its own
            // perk, slot and tier factors. Example: 6 with a 1.5 multiplier becomes 9.
            _currentLevelBoost = Mathf.RoundToInt(_currentLevelBoost * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Overclocking)); // perk multiplier

            base.AddMultipliers();
        }

        protected override int GetActiveLevel()
        {
            // Only the amplifier's own level counts; unlike FishVacuum it takes no boost from its
            // slot.
            _activeLevel = _currentLevel;
            return _activeLevel;
        }

        #endregion
    }
}

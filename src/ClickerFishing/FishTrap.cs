/*
 * Fishing tackle whose fish-per-tap and fish-per-second are scaled by the Camouflage perk before
 * FishingTackleBase applies its shared perk, slot and tier multipliers. Its UpdateStats only
 * forwards to the shared tackle update, and the template constructor copies the base rates and
 * per-level changes from another tackle definition.
 */
using UnityEngine;
using ClickerFishing.Systems;
using System;

namespace ClickerFishing
{
    [Serializable]
    public class FishTrap : FishingTackleBase
    {
        #region Constructors

        public FishTrap() { }

        public FishTrap(FishingTackleBase toolInfo)
        {
            basefishPerTap = toolInfo.basefishPerTap;
            basefishPerSecond = toolInfo.basefishPerSecond;

            fishPerSecondChange = toolInfo.fishPerSecondChange;
            fishPerTapChange = toolInfo.fishPerTapChange;
        }

        #endregion

        #region Override Methods

        public override void UpdateStats()
        {
            base.UpdateStats();
        }

        public override void AddMultipliers()
        {
            _currentFishPerSecond *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Camouflage); // perk multiplier
            _currentFishPerTap *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Camouflage); // perk multiplier

            base.AddMultipliers();
        }

        #endregion
    }
}

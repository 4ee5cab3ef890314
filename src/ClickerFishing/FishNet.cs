/*
 * Fishing tackle whose fish-per-tap and fish-per-second are scaled by the Networking perk before
 * FishingTackleBase applies its shared perk, slot and tier multipliers. The template constructor
 * copies the base rates and per-level changes from another tackle definition.
 */
using UnityEngine;
using ClickerFishing.Systems;
using System;

namespace ClickerFishing
{
    [Serializable]
    public class FishNet : FishingTackleBase
    {
        #region Constructors

        public FishNet() { }

        public FishNet(FishingTackleBase toolInfo)
        {
            basefishPerTap = toolInfo.basefishPerTap;
            basefishPerSecond = toolInfo.basefishPerSecond;

            fishPerSecondChange = toolInfo.fishPerSecondChange;
            fishPerTapChange = toolInfo.fishPerTapChange;
        }

        #endregion

        #region Override Methods

        public override void AddMultipliers()
        {
            _currentFishPerSecond *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Networking); // perk multiplier
            _currentFishPerTap *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Networking); // perk multiplier

            base.AddMultipliers();
        }

        #endregion
    }
}

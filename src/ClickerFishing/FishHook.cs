/*
 * Fishing tackle whose fish-per-tap and fish-per-second are scaled by the WigglierWorms perk,
 * after which FishingTackleBase applies its shared perk, slot and tier multipliers. The template
 * constructor copies the base rates and per-level changes into a new instance.
 */
using UnityEngine;
using ClickerFishing.Systems;
using System;

namespace ClickerFishing
{
    [Serializable]
    public class FishHook : FishingTackleBase
    {
        #region Constructors

        public FishHook() { }

        public FishHook(FishingTackleBase toolInfo)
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
            _currentFishPerSecond *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WigglierWorms);
            _currentFishPerTap *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WigglierWorms);

            base.AddMultipliers();
        }

        #endregion
    }
}

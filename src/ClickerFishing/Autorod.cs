/*
 * Perk that adds fish on a one-second timer once bought. The first upgrade, or a load at a level
 * above zero, registers it with the player and shows its sprite. AutomaticTaps then adds a whole
 * number of fish each second, built from the tap yield, the idle and TimeMachine multipliers and
 * the perk effect. Fractions are carried in a float surplus between ticks.
 */
using UnityEngine;
using ClickerFishing.UI;
using ClickerFishing.Systems;
using ClickerFishing.Data;
using System;

namespace ClickerFishing
{
    [System.Serializable]
	public class Autorod : PerkBase
	{
		/// <summary>
		/// Set only by the constructor taking a button; Upgrade and Load call through it.
		/// </summary>
		private Player _player;

		/// <summary>
		/// Fractional fish carried between ticks; it is below one after each completed
		/// CalculateFishToGain.
		/// </summary>
		private float _fishSurplus = 0;

		/// <summary>
		/// Cleared by the first Upgrade or by Load, so the autorod is registered with the player
		/// once.
		/// </summary>
		private bool _firstUpgrade = true;

		#region Constructors
		public Autorod() { }

		public Autorod(UpgradeButton UIButton)
		{
			this.UIButton = UIButton;
			_player = Globals.Instance.Player;
		}
		#endregion

		#region Properties
		public override string FormattedDescription
		{
			get
			{
				// Shows at least one level's worth: with effectChange 0.5 it reads 0.5 at level 0
				// and 1.5 at level 3.
				float effectValue = effectChange * Mathf.Max(_currentLevel, 1);
				return string.Format(base.FormattedDescription, effectValue.ToString("0.##"));
			}
		}
		#endregion

		#region Methods
		public override void Upgrade(bool payment = true)
		{
			base.Upgrade(payment);

			// If leveling up for the first time enable the autotap
			if (_firstUpgrade)
			{
				_player.AddAutorod(this);
				Globals.Instance.Player.ShowAutorodSprite(true);
				_firstUpgrade = false;
			}
		}

		public System.Collections.IEnumerator AutomaticTaps()
		{
			while (true)
			{
				yield return new WaitForSeconds(1);

				// Calculate the fishToGain
				decimal fishToGain = CalculateFishToGain();

				Globals.Instance.GameManager.AddFish(fishToGain);
			}
		}

		public decimal GetFishPerSecond()
		{
			// Same product as CalculateFishToGain but floored with no surplus, e.g. 10 per tap ×
			// (1.2 + 0) × 0.25 = 3.
			decimal fishPerSecond = Globals.Instance.GameManager.FishPerTap * ((decimal)Globals.Instance.GameManager.CombinedIdleMultiplier + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeMachine)) * (decimal)_currentEffect;
			fishPerSecond = decimal.Floor(fishPerSecond);

			return fishPerSecond;
		}

		private decimal CalculateFishToGain()
		{
			decimal fishToGain = decimal.Zero;

			try
			{
				fishToGain = Globals.Instance.GameManager.FishPerTap * ((decimal)Globals.Instance.GameManager.CombinedIdleMultiplier + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeMachine)) * (decimal)_currentEffect;

				// Trace at 0.4 per tick: the surplus goes 0.4, 0.8, 1.2, so the first two ticks
				// return 0 and the third returns 1 and keeps 0.2 carried.
				if (fishToGain < 1)
				{
					_fishSurplus += (float)fishToGain;
				}
				else
				{
					decimal floored = decimal.Floor(fishToGain);

					// To deal with fractions we keep track of the surplus fish and add it to the total tap yield when enough have accumulated
					_fishSurplus += (float)fishToGain - (float)floored;
				}

				if (_fishSurplus >= 1 && fishToGain < 1)
				{
					// Round down the current surplus value so we can add them together
					float surplus = Mathf.Floor(_fishSurplus);
					fishToGain = (decimal)surplus;
					_fishSurplus -= surplus;
				}
				else if (_fishSurplus >= 1)
				{
					// Round down the current surplus value so we can add them together
					float surplus = Mathf.Floor(_fishSurplus);
					fishToGain += (decimal)surplus;
					_fishSurplus -= surplus;
				}
			}
			catch (OverflowException e)
			{
				Debug.LogWarning("Autorod: " + e.Message);
				// An overflowing product is paid out as the largest decimal instead of ending the
				// coroutine.
				return decimal.MaxValue;
			}

			return decimal.Floor(fishToGain);
		}

		public override void Load(PerkData data)
		{
			base.Load(data);

            if (_currentLevel > 0)
			{
				_player.AddAutorod(this);
				Globals.Instance.Player.ShowAutorodSprite(true);
				_firstUpgrade = false;
			}
		}

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void IncreaseAdBonus()
        {
            base.IncreaseAdBonus();
            // Fires only when the count reaches exactly 4, the cap that
            // PerkManager.GetAdBonusTarget checks.
            if (_adBonusCount == 4)
            {
                UIManager.Instance.camMovement.perkButton.GetComponent<PerkActionChecker>().UpdateUnlockNotification(true);
            }

        }
        #endregion
    }
}

/*
 * Multiplier perk adding no behavior; everything comes from MultiplierPerkBase.
 */
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing
{
	public class BaitBait : MultiplierPerkBase
	{
		#region Constructors
		public BaitBait() { }

		public BaitBait(UpgradeButton UIButton)
		{
			this.UIButton = UIButton;
		}
		#endregion
	}
}

/*
 * Multiplier perk that, after each upgrade and whenever its target is updated, asks the grid
 * manager to refresh stats for Deep Water slots; GetEffect only defers to the base class.
 */
using UnityEngine;

namespace ClickerFishing
{
    [System.Serializable]
	public class AbyssAdept : MultiplierPerkBase
	{
		#region Constructors
		public AbyssAdept() { }

		public AbyssAdept(UI.UpgradeButton UIButton)
		{
			this.UIButton = UIButton;
		}
		#endregion

		#region Methods
		public override void Upgrade(bool payment = true)
		{
			base.Upgrade(payment);

			// Update Deep Water slots
			Systems.Globals.Instance.GridManager.UpdateSlotStats(GridManager.SlotType.DeepWater);
		} 

		public override float GetEffect()
		{
			return base.GetEffect();
		}

		public override void UpdateTarget()
		{
			Systems.Globals.Instance.GridManager.UpdateSlotStats(GridManager.SlotType.DeepWater);
		}
		#endregion
	}
}

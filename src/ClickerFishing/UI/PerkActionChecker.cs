/*
 * Drives two perk notifications. Every checkInterval seconds it shows the upgrade marker if any
 * unlocked, non-maxed perk costs no more than the fish collected. When a grid slot is cleared, it
 * pulses the unlock marker for newly available level-0 perks, and switching the camera to the
 * Upgrades view hides that pulse.
 */
using UnityEngine;

namespace ClickerFishing.UI
{
	public class PerkActionChecker : MonoBehaviour
	{
		public Transform notification;
		public Transform upgradeNotification;
		public float checkInterval = 2f;
		public PerkManager perkManager;

		private float _eventTime;

		private void Awake()
		{
			_eventTime = Time.time;
			Systems.Globals.Instance.GridManager.SlotClearedEvent += SlotCleared;
			UIManager.Instance.camMovement.ViewChangedEvent += ViewChanged;
		}

		private void ViewChanged(CameraMovement.View newView)
		{
			if (newView == CameraMovement.View.Upgrades)
			{
				if (notification.gameObject.activeInHierarchy)
				{
					UpdateUnlockNotification(false);
				}
			}
		}

		private void SlotCleared(int waterSlots)
		{
			CheckPerkUnlocks();
		}

		// Update is called once per frame
		private void Update()
		{
			// Polls every checkInterval seconds (2 by default) rather than every frame.
			if (Time.time - _eventTime >= checkInterval)
			{
				UpdateUpgradeNotification(UpgradesAvailable());
				_eventTime = Time.time;
			}
		}

		private bool UpgradesAvailable()
		{
			foreach (PerkBase perk in perkManager.playerPerks)
			{
				// Skips locked perks, perks at level 20 or above, and negative levels.
				if (perk.UIButton.Locked || perk.CurrentLevel >= 20 || perk.CurrentLevel < 0) continue;

				if (perk.CurrentCost <= Systems.Globals.Instance.GameManager.GetFishCollected())
				{
					return true;
				}
			}
			return false;
		}

		private void CheckPerkUnlocks()
		{
			foreach (PerkBase perk in perkManager.playerPerks)
			{
				if (perk.UIButton.Locked || perk.CurrentLevel >= 20 || perk.UIButton.introduced) continue;

				// Only perks still at level 0 count. Marking them introduced means each one pulses
				// the notification only once.
				if (perk.CurrentLevel != 0) continue;

				perk.UIButton.introduced = true;
				UpdateUnlockNotification(true);
			}
		}

		private void UpdateUpgradeNotification(bool enable)
		{
			upgradeNotification.gameObject.SetActive(enable);
		}

		public void UpdateUnlockNotification(bool enable)
		{
			if (enable)
			{
				notification.GetComponent<SimplePulse>().Show();
			}
			else
			{
				notification.GetComponent<SimplePulse>().Hide();
			}
		}
	}
}

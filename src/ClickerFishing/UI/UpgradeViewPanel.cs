using ClickerFishing.Systems;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
	/// <summary>
	/// Perk list; it keeps every button's purchase state in line with the current fish count each
	/// frame.
	/// </summary>
	public class UpgradeViewPanel : MonoBehaviour
	{
		public string unlockOneText;
		public string unlockMultipleText;

		public RectTransform buttonHolder;
		public Image backgroundGradient;

		public EventPopup eventActivatedPopup;

		public List<UpgradeButton> upgradeButtons;

		public TextMeshProUGUI title;

		public AudioSource perkASource;

		public void Initialize()
		{
			// Get and set the list of upgrade buttons
			upgradeButtons = new List<UpgradeButton>();
			// Passing true also finds buttons on inactive objects, so locked perk buttons are in
			// the list too.
			UpgradeButton[] buttons = GetComponentsInChildren<UpgradeButton>(true);
			for (int i = 0; i < buttons.Length; i++) // Don't really want to repurpose the array
			{
				upgradeButtons.Add(buttons[i]);
			}

			// Subscribe to slot cleared method to test what perks need unlocking; a reset calls
			// this again, so the earlier subscription is removed first.
			Globals.Instance.GridManager.SlotClearedEvent -= OpenNextPerkButton;
			Globals.Instance.GridManager.SlotClearedEvent += OpenNextPerkButton;
		}

		private void Start()
		{
			UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTitle;
		}

		public void UpdateTitle()
		{
			title.text = Language.Get("Perk_Title");
		}

		public void UpdateButtonInfo()
		{
			foreach (UpgradeButton button in upgradeButtons)
			{
				button.UpdateButtonInfo();
			}
		}

		/// <summary>
		/// Shows a hidden perk button once the water slots are within 3 of its requirement, e.g.
		/// requirement 10 shows at 7 slots.
		/// </summary>
		private void OpenNextPerkButton(int waterSlots)
		{
			foreach (UpgradeButton upgradeButton in upgradeButtons)
			{
				if (upgradeButton.gameObject.activeInHierarchy == false)
				{
					if ((upgradeButton.Perk.waterRequirement - Globals.Instance.GridManager.waterSlots) <= 3)
					{
						upgradeButton.EnableButton();
							
					}
				}
			}
		}

		/// <summary>
		/// Empties the list and then builds it again from the children, so buttons that are still
		/// hidden come back too.
		/// </summary>
		public void ResetPerkButtons(bool hardReset = false) // Call on reset, gets called before the buttons are quite reinitialized... pretty annoying
		{
			foreach (UpgradeButton button in upgradeButtons)
			{
				button.UpdateProgressBar(0);

				if (hardReset == true)
				{
					button.ResetData();
				}
			}

			// Initialize adds every button again; without clearing, each one would be in the list
			// twice.
			upgradeButtons.Clear();

			Initialize();
		}

		public void Open()
		{
			gameObject.SetActive(true);

			// The flag makes sure this tutorial popup shows only once, as soon as the Autorod ad
			// bonus count is 4.
			if (!Global.Instance.CurrentGameData.hasMaxedAdBonus && Globals.Instance.Player.PerkManager.GetPlayerPerkByType(PerkBase.PerkType.Autorod).AdBonusCount == 4) // They're going to be maxing out the ad bonus, and this hasn't triggered yet!
			{
				// Trigger the popup, tell the player they can use the ad on that specific perk, once per reset.
				TutorialTextBox popup = Instantiate(Globals.Instance.GameManager.TutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialTextBox>();
				popup.Open(Language.Get("Tutorial_Description_AdBonusMaxed"), Language.Get("Tutorial_Title_AdBonusMaxed"));
				Global.Instance.CurrentGameData.hasMaxedAdBonus = true;
			}
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}

		private void Update()
		{
			UpdateButtonInteractable();

			UpdateBackgroundGradient();
		}

		private void UpdateBackgroundGradient()
		{
			// Alpha follows scroll position as a share of holder height, e.g. y 200 of 800 gives
			// 0.25.
			float currentYPosPercent = (buttonHolder.localPosition.y) / buttonHolder.sizeDelta.y;

			backgroundGradient.color = new Color(backgroundGradient.color.r, backgroundGradient.color.g, backgroundGradient.color.b, currentYPosPercent);
		}

		/// <summary>
		/// Every button in the list is tested until one is affordable.
		/// </summary>
		public bool CheckIfPerksAvailable()
		{
			foreach (UpgradeButton button in upgradeButtons)
			{
				if (Globals.Instance.GameManager.GetFishCollected() >= button.Perk.CurrentCost) // If we have enough fish...
				{
					return true; // Perks are available, quit function
				}
				else // We don't have enough fish, try the next perk
				{
					continue;
				}
			}

			return false; // We didn't have enough fish for anything
		}

		/// <summary>
		/// Each frame every purchase button is enabled exactly when the fish count covers its
		/// current cost.
		/// </summary>
		private void UpdateButtonInteractable()
		{
			foreach (UpgradeButton button in upgradeButtons)
			{
				if (Globals.Instance.GameManager.GetFishCollected() >= button.Perk.CurrentCost) // If we have enough fish...
				{
					if (button._purchaseButton.interactable == false) // If the button isn't interactable (we probably hit the perk limit for the earlier lakes)
					{
						button._purchaseButton.interactable = true;	// Unlock it!
					}
				}
				else
				{
					if (button._purchaseButton.interactable == true)
					{
						button._purchaseButton.interactable = false;
					}
				}
			}
		}
	}
}

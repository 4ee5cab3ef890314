/*
 * Contraption view panel whose title shows the current lake's translated name, refreshed on open
 * and whenever the language changes. Closing it also closes its sub-panels and clears the grid's
 * selected slot.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
	public class ContraptionViewPanel : MonoBehaviour
	{
		public TextMeshProUGUI title;
		public Inventory inventory;

		public ContraptionUpgradePanel contraptionUpgradePanel;

		public ContraptionInfoPanel contraptionInfoPanel;

		public LandTileInfoWindow landTileInfoWindow;

		public SalvagePanel salvagePanel;

		public AudioSource toolsASource;

		private void Awake()
		{
			// Searches children, inactive ones included, and overwrites any references set on the
			// component.
			contraptionUpgradePanel = GetComponentInChildren<ContraptionUpgradePanel>(true);
			contraptionInfoPanel = GetComponentInChildren<ContraptionInfoPanel>(true);

			UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
		}

		private void UpdateTextFields()
		{
			// The 0# format pads the lake number to two digits, so lake 3 reads the key
			// Lake_03_Name.
			title.text = Language.Get(string.Format("Lake_{0}_Name", Globals.Instance.GridManager.currentLake.ToString("0#")));
		}

		public void Close()
		{
			landTileInfoWindow.Close();
			contraptionUpgradePanel.Close();
			contraptionInfoPanel.Close();

			// The salvage panel is closed only while it is showing.
			if (salvagePanel.gameObject.activeInHierarchy)
			{
				salvagePanel.Close();
			}

			Globals.Instance.GridManager.SelectedSlot = null;
			gameObject.SetActive(false);
		}

		public void Open()
		{
			gameObject.SetActive(true);
			title.text = Language.Get(string.Format("Lake_{0}_Name", Globals.Instance.GridManager.currentLake.ToString("0#")));
		}

		// Called by button.
		public void ToggleInventory()
		{
			inventory.gameObject.SetActive(!inventory.gameObject.activeInHierarchy);
		}
	}
}

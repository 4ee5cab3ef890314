/*
 * Holds the shop's inventory items and their two section titles. The contraption title is shown
 * only if a vacuum, amplifier or humidifier item is unlocked, the titles follow language changes,
 * and opening is gated on tutorial progress.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using ClickerFishing;
using ClickerFishing.Systems;
using ClickerFishing.Tutorial;
using ClickerFishing.UI;

public class Inventory : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI tackleTitle;
    [SerializeField] private TextMeshProUGUI contraptionTitle;

    public List<ClickerFishing.UI.InventoryItem> items;

    private void Awake()
    {
        // The titles are refreshed only when the language changes, so until then they keep
        // whatever text the scene set.
        UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
    }

    private void OnEnable()
    {
        foreach (ClickerFishing.UI.InventoryItem item in items)
        {
            if (item.toolType == ToolBase.Tool.FishVacuum || item.toolType == ToolBase.Tool.Amplifier
                || item.toolType == ToolBase.Tool.Humidifier)
            {
                if (item.Unlocked)
                {
                    contraptionTitle.enabled = true;
                    // Returns on the first unlocked contraption item. It reads each item's cached
                    // Unlocked flag, which the item sets in its own OnEnable.
                    return;
                }
            }
        }
        
        contraptionTitle.enabled = false;
    }

    /// <summary>
    /// Opens only once the tutorial has reached PurchaseHook or the saved tutorial state is
    /// Finished; otherwise the call does nothing.
    /// </summary>
    public void Open()
    {
        // The comparison depends on the order of the TutorialStateType values: states declared at
        // or after PurchaseHook pass.
        if (Globals.Instance.GameManager.TutorialManager.currentStateType >= TutorialManager.TutorialStateType.PurchaseHook ||
            Global.Instance.CurrentGameData.tutorialState == TutorialManager.TutorialStateType.Finished)
        {
            gameObject.SetActive(true);
        }
    }

    private void UpdateTextFields()
    {
        tackleTitle.text = Language.Get("Grid_Tackles");
        contraptionTitle.text = Language.Get("Grid_Contraptions");
    }
}

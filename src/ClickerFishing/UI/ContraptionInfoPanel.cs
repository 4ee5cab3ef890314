/*
 * Shows the name, base cost, icon and localized description of one tool type, looked up in the
 * player's contraption manager lists. Fishing tackle gets its per-tap and per-second changes
 * formatted into the description, while other contraptions show their description text unchanged.
 * The shown type is remembered so a language change can rebuild the text. Close clears that type,
 * notifies WindowClosedEvent listeners and reopens the inventory.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ContraptionInfoPanel : MonoBehaviour
    {
        public delegate void WindowClosed();
        public event WindowClosed WindowClosedEvent;

        public TextMeshProUGUI toolName;
        public TextMeshProUGUI costText;
        public TextMeshProUGUI toolCost;
        public TextMeshProUGUI toolLevel;
        public TextMeshProUGUI contraptionMainStat;
        public TextMeshProUGUI toolDescription;

        public Image toolIcon;
        public Button closeButton;

        private ToolBase.Tool _currentToolType;

        private void Awake()
        {
            // Subscribed once in Awake; UpdateTextFields acts only while a tool type is shown.
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
        }

        private void UpdateTextFields()
        {
            if (_currentToolType != ToolBase.Tool.Null)
            {
                GetRelatedContraptionInfo(_currentToolType);
            }
        }

        public void Close()
        {
            // Closing an already hidden panel returns early, so listeners are not notified twice.
            if (!gameObject.activeInHierarchy) { return; }

            if (WindowClosedEvent != null)
            {
                WindowClosedEvent();
            }

            _currentToolType = ToolBase.Tool.Null;

            gameObject.SetActive(false);
            UIManager.Instance.contraptionPanel.inventory.Open();
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Opening for a type closes the tile and upgrade windows and hides the inventory, which
        /// Close later reopens.
        /// </summary>
        public void Open(ToolBase.Tool type)
        {
            UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();

            GetRelatedContraptionInfo(type);

            gameObject.SetActive(true);
            UIManager.Instance.contraptionPanel.inventory.gameObject.SetActive(false);
        }

        private void GetRelatedContraptionInfo(ToolBase.Tool type)
        {
            _currentToolType = type;

            ToolBase contraption = null;
            // Three types are looked up in the tackle list and three in the contraption list. The
            // code below reads contraption without a check, so the type must match an entry in one
            // of them.
            if (type == ToolBase.Tool.FishHook || type == ToolBase.Tool.FishTrap || type == ToolBase.Tool.FishNet)
            {
                foreach (FishingTackleBase fishingTackleTool in Globals.Instance.Player.ContraptionManager.toolList.fishingTackleList)
                {
                    if (fishingTackleTool.toolType == type)
                    {
                        contraption = fishingTackleTool;
                        string effectStringKey = Language.Get(contraption.descriptionKey);
                        // Three formatting passes. First the localized text is wrapped in a
                        // material tag. Then its {0} and {1} are replaced with tagged
                        // placeholders. Finally the numbers are filled in, so "Adds {0} per tap"
                        // ends as "Adds <material="ContraptionStat">2</material> per tap" inside
                        // the outer tag.
                        string desc = string.Format("<material=\"contraptionInfo\">{0}</material>", effectStringKey);
                        desc = string.Format(desc, "<material=\"ContraptionStat\">{0}</material>", "<material=\"ContraptionStat\">{1}</material>");
                        desc = string.Format(desc, fishingTackleTool.fishPerTapChange, fishingTackleTool.fishPerSecondChange);
                        toolDescription.text = desc;
                        // The cost label is set only for tackle; for other types it keeps whatever
                        // text it already had.
                        costText.text = Language.Get("Grid_Cost");
                        // <NEWLINE> markers in the localized text become real line breaks.
                        toolDescription.text = toolDescription.text.Replace("<NEWLINE>", "\n");
                        break;
                    }
                }
            }
            else if (type == ToolBase.Tool.FishVacuum || type == ToolBase.Tool.Amplifier || type == ToolBase.Tool.Humidifier)
            {
                foreach (ContraptionBase civicContraption in Globals.Instance.Player.ContraptionManager.toolList.contraptionList)
                {
                    if (civicContraption.toolType == type)
                    {
                        contraption = civicContraption;
                        toolDescription.text = Language.Get(contraption.descriptionKey);
                        toolDescription.text = toolDescription.text.Replace("<NEWLINE>", "\n");
                        break;
                    }
                }
            }

            // Name, cost and icon come from the matched entry for both groups.
            toolName.text = Language.Get(contraption.toolNameKey);
            toolCost.text = NumberFormatter.FormatNumber(contraption.baseCost);
            toolIcon.sprite = contraption.icon;
        }
    }
}

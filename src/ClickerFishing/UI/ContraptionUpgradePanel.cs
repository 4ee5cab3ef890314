/*
 * Runs the upgrade window for one placed tool in the contraption view. Open takes the tool, closes
 * the other contraption windows and fills in name, price, level, description, icon and tier
 * progress. UpgradeClicked spends fish through the contraption manager and calls Open again to
 * refresh; Close reopens the inventory and raises WindowClosedEvent. The purchase multiplier is
 * shared state: PurchaseMultiplierClicked cycles it, CheckPurchaseMultipliers steps it down when a
 * bulk count is not allowed, and GetPurchaseMultiplier turns it into the level count passed to the
 * cost and upgrade calls. Update reads selectedTool every frame while the panel is active.
 */
using System;
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ContraptionUpgradePanel : MonoBehaviour
    {
        public TextMeshProUGUI contraptionName;
        public TextMeshProUGUI contraptionPrice;
        public TextMeshProUGUI contraptionLevel;
        public TextMeshProUGUI contraptionMainStat;
        public TextMeshProUGUI contraptionDescription;
        public Image contraptionIcon;
        public Button purchaseButton;
        public Button rotateButton;
        public TextMeshProUGUI currentTierMultiplierText;
        public TextMeshProUGUI nextTierMultiplierText;
        public Image progressBar;
        public TextMeshProUGUI purchaseMultiplierText;


        /// <summary>
        /// Set by Open and cleared by Close.
        /// </summary>
        private ToolBase selectedTool;
        /// <summary>
        /// Awake overwrites this with the level label's starting colour.
        /// </summary>
        public Color normalLevelColor;
        public Color boostedLevelColor;
        public delegate void WindowClosed();
        /// <summary>
        /// Close raises this only when the panel was active, before the inventory reopens.
        /// </summary>
        public event WindowClosed WindowClosedEvent;
        public ContraptionViewPanel toolViewPanel;
        /// <summary>
        /// Starts at Single in Awake and carries over between Open calls. CheckPurchaseMultipliers
        /// steps it down when the tool cannot take it.
        /// </summary>
        private PurchaseMultiplier purchaseMultiplier;
        private bool allowMultipliers;

        public void Awake() {

            normalLevelColor = contraptionLevel.color;
            // Localized fields are rebuilt whenever the settings panel changes language, even
            // while this panel is hidden.
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
            purchaseMultiplier = PurchaseMultiplier.Single;
             purchaseMultiplierText.text = "1x";
        }

        /// <summary>
        /// Rebuilds only the localized texts, and does nothing when no tool is selected.
        /// </summary>
        private void UpdateTextFields() {
            if (selectedTool != null) {
                contraptionName.text = string.Format("{0} {1}", Language.Get(selectedTool.toolNameKey), string.Format(Language.Get("Grid_Tool_Level"), selectedTool.CurrentLevel));
                contraptionDescription.text = selectedTool.FormattedDescription;
                // Descriptions mark line breaks with a <NEWLINE> token, which is turned into a
                // real newline here and in Open.
                contraptionDescription.text = contraptionDescription.text.Replace("<NEWLINE>", "\n");
                purchaseButton.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Grid_Upgrade");
            }
           
        }

        public enum PurchaseMultiplier
        {
            Single,
            Five,
            Ten,
            Max
        }

        private void Update() {
            // Each frame, the upgrade button is enabled only if the fish held cover the cost of
            // the current multiplier's level count.
            if (Globals.Instance.GameManager.GetFishCollected() >= selectedTool.GetUpgradeCost(GetPurchaseMultiplier())) {
                purchaseButton.interactable = true;     
            } else {
                purchaseButton.interactable = false;
            }

            // In Max mode the price is rewritten every frame, so it follows whatever
            // GetMaxUpgradeCount returns now. Other modes set the price only in Open and
            // PurchaseMultiplierClicked.
            if (purchaseMultiplier == PurchaseMultiplier.Max) {
                contraptionPrice.text = string.Format("<sprite=\"IconsUI\" name=\"fish02\">{0}", NumberFormatter.FormatNumber( selectedTool.GetUpgradeCost(GetPurchaseMultiplier())));
                
            }


        }

        public void Open(ToolBase tool) {

            // The other contraption windows share the screen, so they are closed and the inventory
            // is hidden. Close reopens the inventory.
            UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
            UIManager.Instance.contraptionPanel.inventory.gameObject.SetActive(false);

            selectedTool = tool;
            // Clamps a carried-over Five or Ten setting before the price below is computed with
            // it.
            CheckPurchaseMultipliers();

            contraptionName.text = string.Format("{0} {1}", Language.Get(selectedTool.toolNameKey), string.Format(Language.Get("Grid_Tool_Level"), selectedTool.CurrentLevel)); 
            contraptionPrice.text =string.Format( "<sprite=\"IconsUI\" name=\"fish02\">{0}", NumberFormatter.FormatNumber(tool.GetUpgradeCost(GetPurchaseMultiplier())));
            contraptionDescription.text = selectedTool.FormattedDescription;
            contraptionDescription.text = contraptionDescription.text.Replace("<NEWLINE>", "\n");

            // A deactivated tool keeps whatever level colour was set last.
            if (tool.CurrentState == ToolBase.State.Boosted) {
                contraptionLevel.color = boostedLevelColor;
            } else if (tool.CurrentState != ToolBase.State.Deactivated) {
                contraptionLevel.color = normalLevelColor;
            }

            // The level label shows ActiveLevel, while the name shows CurrentLevel.
            contraptionLevel.text = string.Format("<sprite=\"iconsUI\" name=\"lvl\">{0}", selectedTool.ActiveLevel.ToString());

            contraptionIcon.sprite = selectedTool.icon;
		    
            // The bar shows progress within the current block of ten levels. Level 7 fills 0.7;
            // level 23 gives 23 - 10*2 = 3 and fills 0.3; level 30 fills 0. Both branches set the
            // same tier texts, with the next tier shown as the current one plus one.
            if(tool.CurrentLevel < 10) {
			    progressBar.fillAmount = 0.1f * tool.CurrentLevel;
			    currentTierMultiplierText.text = "x" +(tool.CalculateTierMultiplier());
			    nextTierMultiplierText.text = "x" +(tool.CalculateTierMultiplier() + 1);
		    } else {
			    progressBar.fillAmount = 0.1f * (tool.CurrentLevel - 10*Mathf.Floor((tool.CurrentLevel / 10)));
			    currentTierMultiplierText.text = "x" + (tool.CalculateTierMultiplier());
			    nextTierMultiplierText.text = "x" + (tool.CalculateTierMultiplier() + 1);
		    }

            // Only a FishVacuum gets the rotate button, which RotateClicked relies on when it
            // casts.
            rotateButton.gameObject.SetActive(tool is FishVacuum);
            gameObject.SetActive(true);
        } 

        public void Close() {
            // The early return stops a second Close from raising the event or reopening the
            // inventory again.
            if (!gameObject.activeInHierarchy) {
                return;
            }

            if (WindowClosedEvent != null) {
                WindowClosedEvent();
            }

            UIManager.Instance.contraptionPanel.inventory.Open();
            // For a contraption, the grid slot's visual effect is handed back to the tool effect
            // pool when the window closes.
            if (selectedTool != null && selectedTool is ContraptionBase) {
                Globals.Instance.Pools.ToolEffectPool.ReturnObjectToPool(selectedTool.Slot.VisualEffect);
            }

            selectedTool = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Button handler that also hides the grid selection rectangle before closing.
        /// </summary>
        public void ClosePressed() {
            Globals.Instance.GridManager.selectionRectangle.Hide();
            Close();
        }

        public void UpgradeClicked() {

            decimal totalCost = 0;
            // Max prices the full count from GetMaxUpgradeCount; the other modes price 1, 5 or 10
            // levels.
            if(purchaseMultiplier != PurchaseMultiplier.Max) {
                totalCost = selectedTool.GetUpgradeCost(GetPurchaseMultiplier());
            } else {
                totalCost = selectedTool.GetUpgradeCost(selectedTool.GetMaxUpgradeCount());
            }
            // Upgrades only when affordable; otherwise only the multiplier check at the end runs.
            if(Globals.Instance.GameManager.GetFishCollected() >= totalCost) {
                // The tier is the level's block of ten. Going from level 9 to 10 moves tier 0 to
                // 1, which plays the maxed sound and punches both tier texts. Staying in the same
                // block plays the normal upgrade sound.
                int preTier = Mathf.FloorToInt(selectedTool.CurrentLevel / 10);
                Globals.Instance.Player.ContraptionManager.UpgradeTool(selectedTool, GetPurchaseMultiplier());
                // Calling Open again refreshes every field for the new level before the tier is
                // read a second time.
                Open(selectedTool);
                int newTier = Mathf.FloorToInt(selectedTool.CurrentLevel / 10);
                if(preTier >= newTier) {
                    Globals.Instance.AudioManager.PlayAudio(toolViewPanel.toolsASource, AudioManager.SFXType.PerkUpgrade);
                } else {
                    Globals.Instance.AudioManager.PlayAudio(toolViewPanel.toolsASource, AudioManager.SFXType.PerkMaxed);
                    // Finishing any running punch first keeps a new one from stacking on a
                    // half-scaled text. The id set below ties each punch to its text, so
                    // DOComplete can find it.
                    currentTierMultiplierText.DOComplete();
                    nextTierMultiplierText.DOComplete();
                    currentTierMultiplierText.transform.DOPunchScale(new Vector3(1,1,0), 0.5f,5,0.1f).SetId(currentTierMultiplierText);
                    nextTierMultiplierText.transform.DOPunchScale(new Vector3(1, 1, 0), 0.5f, 5, 0.1f).SetId(nextTierMultiplierText);
                }
            }
            // After an upgrade the larger bulk counts may no longer be allowed, so the setting is
            // stepped down if needed.
            CheckPurchaseMultipliers();
        }

        public void RotateClicked() {
            // The cast gives a FishVacuum because the rotate button is shown only for that tool.
            FishVacuum vacuum = selectedTool as FishVacuum;

            // The click sound plays on a pooled audio source that is activated for it.
            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonOpen);

            vacuum.RotateClicked();


        }

        public void PurchaseMultiplierClicked() {
            Globals.Instance.AudioManager.PlayAudio(toolViewPanel.toolsASource, AudioManager.SFXType.ButtonOpen);
            // Cycles Single, Five, Ten, Max, then back to Single. A disallowed Five moves on to
            // Ten and a disallowed Ten moves on to Max, so from Single with neither allowed, one
            // click lands on Max.
            if(purchaseMultiplier < PurchaseMultiplier.Max) {
                purchaseMultiplier++;
            } else {
                purchaseMultiplier = PurchaseMultiplier.Single;
            }

            if (purchaseMultiplier == PurchaseMultiplier.Five && !x5Allowed()) {
                purchaseMultiplier++;
            }

            if (purchaseMultiplier == PurchaseMultiplier.Ten && !x10Allowed()) {
                purchaseMultiplier++;
            }

            contraptionPrice.text = string.Format("<sprite=\"IconsUI\" name=\"fish02\">{0}", NumberFormatter.FormatNumber(selectedTool.GetUpgradeCost(GetPurchaseMultiplier())));
            UpdatePurchaseMultiplierText();
        }

        /// <summary>
        /// Ten is checked before Five, so a disallowed Ten can fall through to a disallowed Five
        /// and end at Single in one call. Max is never changed here.
        /// </summary>
        private void CheckPurchaseMultipliers() {
            if (purchaseMultiplier == PurchaseMultiplier.Ten && !x10Allowed()) {
                purchaseMultiplier = PurchaseMultiplier.Five;
            }
            

            if (purchaseMultiplier == PurchaseMultiplier.Five && !x5Allowed()) {
                purchaseMultiplier = PurchaseMultiplier.Single;
            }

            UpdatePurchaseMultiplierText();
        }

        private void UpdatePurchaseMultiplierText() {
            switch (purchaseMultiplier) {
                case PurchaseMultiplier.Single:
                    purchaseMultiplierText.text = "1x";
                    break;
                case PurchaseMultiplier.Five:
                    purchaseMultiplierText.text = "5x";
                    break;
                case PurchaseMultiplier.Ten:
                    purchaseMultiplierText.text = "10x";
                    break;
                case PurchaseMultiplier.Max:
                    purchaseMultiplierText.text = "MAX";
                    break;
            }
        }

        /// <summary>
        /// A bulk count is allowed only when its cost comes back below decimal.MaxValue.
        /// </summary>
        private bool x5Allowed() {
            return selectedTool.GetUpgradeCost(5) < decimal.MaxValue;
        }

        private bool x10Allowed() {
            return selectedTool.GetUpgradeCost(10) < decimal.MaxValue;
        }

        /// <summary>
        /// Max uses the count returned by the tool's GetMaxUpgradeCount.
        /// </summary>
        private int GetPurchaseMultiplier() {
            int multiplier = 1;
            switch (purchaseMultiplier) {
                
                case PurchaseMultiplier.Single:
                    multiplier = 1;
                    break;
                case PurchaseMultiplier.Five:
                    multiplier = 5;
                    break;
                case PurchaseMultiplier.Ten:
                    multiplier = 10;
                    break;
                case PurchaseMultiplier.Max:
                    multiplier = selectedTool.GetMaxUpgradeCount();
                    break;
            }
            return multiplier;
        }
    }
}

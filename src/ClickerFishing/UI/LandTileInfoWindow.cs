/*
 * Shows details for one selected grid slot and lets the player spend fish to clear land or golden
 * land. Open fills the window from the slot's type and whirlpool flag, then activates it. While
 * the window is active, Update re-checks each frame whether the purchase button may be pressed and
 * refreshes the golden-tile timer. PurchasePressed plays a sound, hands the slot to
 * GridManager.PurchaseNewWaterSlot, then either closes the window or switches the price to the
 * gold-fish cost. Close fires WindowClosedEvent, reopens the inventory and clears the selection. A
 * language change re-applies the title and description through UpdateTextFields.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI {
    public class LandTileInfoWindow : MonoBehaviour {
        /// <summary>
        /// Parameterless signature used by WindowClosedEvent.
        /// </summary>
        public delegate void WindowClosed();

        // Translation keys for the info
        public string landNameKey;

        /// <summary>
        /// Each slot type has a name and a description key; the sparkling keys are used instead of
        /// the shallow or deep ones when the slot has a whirlpool.
        /// </summary>
        public string goldNameKey;
        public string shallowNameKey;
        public string sparklingShallowNameKey;
        public string deepNameKey;
        public string sparklingDeepNameKey;
        public string landDescriptionKey;
        public string goldDescriptionKey;
        public string shallowDescriptionKey;
        public string sparklingShallowDescriptionKey;
        public string deepDescriptionKey;
        public string sparklingDeepDescriptionKey;
        public TextMeshProUGUI title;
        public TextMeshProUGUI price;
        public TextMeshProUGUI description;
        public TextMeshProUGUI goldTileTimer;
        public TextMeshProUGUI buttonTitleText;
        public Image icon;
        public Button purchaseButton;
        public Button closeButton;

        public bool goldSlotSetToClear;

        /// <summary>
        /// Cached in Awake; Open falls back to FindObjectOfType if it is still null.
        /// </summary>
        private GridManager _gridManager;
        /// <summary>
        /// Set by Open and cleared by Close; Update and PurchasePressed read it without checking
        /// it, so they rely on Open having run first.
        /// </summary>
        private GridSlot _slotSelected;
        /// <summary>
        /// The price text uses regularMaterial for fish costs and goldMaterial for the gold-fish
        /// cost of a golden tile being cleared.
        /// </summary>
        public Material regularMaterial;
        public Material goldMaterial;

        /// <summary>
        /// Fired when the window is closed
        /// </summary>
        public event WindowClosed WindowClosedEvent;

        private void Awake() {
            _gridManager = Globals.Instance.GridManager;
            // Lets the title and description switch language while the window is open.
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
        }

        /// <summary>
        /// Triggered by the language change event, updates all title and description text
        /// </summary>
        private void UpdateTextFields() {
            // After Close clears the selection, a language change leaves the texts untouched.
            if (_slotSelected != null) {
                if (_slotSelected.type == GridManager.SlotType.Land) {
                    title.text = Language.Get(landNameKey);
                    description.text = Language.Get(landDescriptionKey);
                }
                else if (_slotSelected.type == GridManager.SlotType.GoldenLand) {
                    title.text = Language.Get(goldNameKey);
                    description.text = Language.Get(goldDescriptionKey);
                }
                else if (_slotSelected.type == GridManager.SlotType.ShallowWater) {
                    if (!_slotSelected.hasWhirlpool) {
                        title.text = Language.Get(shallowNameKey);
                        description.text = Language.Get(shallowDescriptionKey);
                    }
                    else {
                        title.text = Language.Get(sparklingShallowNameKey);
                        description.text = Language.Get(sparklingShallowDescriptionKey);
                    }
                }
                else if (_slotSelected.type == GridManager.SlotType.DeepWater) {
                    if (!_slotSelected.hasWhirlpool) {
                        title.text = Language.Get(deepNameKey);
                        description.text = Language.Get(deepDescriptionKey);
                    }
                    else {
                        title.text = Language.Get(sparklingDeepNameKey);
                        description.text = Language.Get(sparklingDeepDescriptionKey);
                    }
                }

                // For every slot type, the button label is set to the Grid_Remove text.
                purchaseButton.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Grid_Remove");
            }
        }

        private void Update() {
            // Because && binds tighter than ||, each line is a separate case that enables the
            // button. Land with enough fish for NewWaterSlotPrice; golden land ready to break;
            // golden land not yet set to clear, with no gold slot clearing in the grid and enough
            // fish; golden land already set to clear, where the gold-fish amount is not checked.
            // Example: land priced at 100 with 90 fish collected disables the button. Water slots
            // always fall to the else, but their button is hidden anyway.
            if (_slotSelected.type == GridManager.SlotType.Land &&
                Globals.Instance.GameManager.GetFishCollected() >= _gridManager.NewWaterSlotPrice ||
                _slotSelected.type == GridManager.SlotType.GoldenLand && _slotSelected.ReadyToBreak ||
                _slotSelected.type == GridManager.SlotType.GoldenLand &&
                !_slotSelected.SetToClear && !_gridManager.goldSlotClearing &&
                Globals.Instance.GameManager.GetFishCollected() >= _gridManager.NewWaterSlotPrice ||
                _slotSelected.type == GridManager.SlotType.GoldenLand && _slotSelected.SetToClear) {
                purchaseButton.interactable = true;
            }
            else {
                purchaseButton.interactable = false;
            }

            // A golden tile being cleared shows its countdown. Once it is ready to break, the
            // price is blanked, the timer shows a dash, and the button label drops from y 27 to 0
            // to fill the space the price used.
            if (_slotSelected.type == GridManager.SlotType.GoldenLand) {
                if (_slotSelected.SetToClear && !_slotSelected.ReadyToBreak) {
                    goldTileTimer.text = "<sprite=\"iconsUI\" name=\"clock\">" + NumberFormatter.FormatTimeLeft(_slotSelected.GoldSlotTimer, 3);
                }
                else if (_slotSelected.ReadyToBreak) {
                    price.text = string.Empty;
                    goldTileTimer.text = "<sprite=\"iconsUI\" name=\"clock\"> -";
                    buttonTitleText.rectTransform.localPosition = new Vector3(buttonTitleText.rectTransform.localPosition.x,0, buttonTitleText.rectTransform.localPosition.z);
                }
            }
        }

        /// <summary>
        /// Used to open the window from grid manager
        /// </summary>
        public void Open(GridSlot slot) {
            // The contraption panels and the inventory are hidden so they don't overlap this
            // window; Close reopens only the inventory.
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
            // Resets the label to y 27, since a ready golden tile shown earlier may have left it
            // at 0.
            buttonTitleText.rectTransform.localPosition = new Vector3(buttonTitleText.rectTransform.localPosition.x,27, buttonTitleText.rectTransform.localPosition.z);
            if (_gridManager == null) {
                _gridManager = FindObjectOfType<GridManager>();
            }

            UIManager.Instance.contraptionPanel.inventory.gameObject.SetActive(false);
            // Stored before the branches so the later steps and Update all see the new slot.
            _slotSelected = slot;

            // Plain land costs NewWaterSlotPrice in regular fish and has no timer.
            if (slot.type == GridManager.SlotType.Land) {
                icon.sprite = _slotSelected.slotObjectSprite;
                purchaseButton.gameObject.SetActive(true);
                title.text = Language.Get(landNameKey);
                price.fontMaterial = regularMaterial;
                price.text = "<sprite=\"iconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(_gridManager.NewWaterSlotPrice);
                description.text = Language.Get(landDescriptionKey);
                goldTileTimer.text = string.Empty;
            }
            else if (slot.type == GridManager.SlotType.GoldenLand) {
                purchaseButton.gameObject.SetActive(true);
                title.text = Language.Get(goldNameKey);
                icon.sprite = _slotSelected.slotObjectSprite;
                if (_slotSelected.ReadyToBreak) {
                    price.fontMaterial = regularMaterial;
                    buttonTitleText.rectTransform.localPosition = new Vector3(buttonTitleText.rectTransform.localPosition.x,0, buttonTitleText.rectTransform.localPosition.z);
                }
                else if (!_slotSelected.SetToClear) {
                    price.fontMaterial = regularMaterial;
                    price.text = "<sprite=\"iconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(_gridManager.NewWaterSlotPrice);
                    goldTileTimer.text = string.Empty;
                }
                else {
                    price.fontMaterial = goldMaterial;
                    price.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + _slotSelected.GoldSlotPrice;
                }

                description.text = Language.Get(goldDescriptionKey);
            }
            else if (slot.type == GridManager.SlotType.ShallowWater) {
                icon.sprite = _gridManager.shallowWaterSprite;
                price.text = string.Empty;
                goldTileTimer.text = string.Empty;
                purchaseButton.gameObject.SetActive(false);
                if (!slot.hasWhirlpool) {
                    title.text = Language.Get(shallowNameKey);
                    description.text = Language.Get(shallowDescriptionKey);
                }
                else {
                    title.text = Language.Get(sparklingShallowNameKey);
                    description.text = Language.Get(sparklingShallowDescriptionKey);
                }
            }
            else if (slot.type == GridManager.SlotType.DeepWater) {
                icon.sprite = _gridManager.deepWaterSprite;
                price.text = string.Empty;
                goldTileTimer.text = string.Empty;
                purchaseButton.gameObject.SetActive(false);
                if (!slot.hasWhirlpool) {
                    title.text = Language.Get(deepNameKey);
                    description.text = Language.Get(deepDescriptionKey);
                }
                else {
                    title.text = Language.Get(sparklingDeepNameKey);
                    description.text = Language.Get(sparklingDeepDescriptionKey);
                }
            }

            // Activating last means Update only starts once the content and the selection are set.
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Closes the window and fires the Window closed event to deselect the grid slot
        /// </summary>
        public void Close() {
            // Closing an inactive window does nothing, so the event and the inventory reopening
            // happen at most once for each Open.
            if (!gameObject.activeInHierarchy)
                return;

            // Fired while _slotSelected still refers to the slot, before it is cleared below.
            WindowClosedEvent?.Invoke();
            UIManager.Instance.contraptionPanel.inventory.Open();
            _slotSelected = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The close button also hides the grid's selection rectangle; a Close called from
        /// PurchasePressed does not.
        /// </summary>
        public void ClosePressed() {
            Globals.Instance.GridManager.selectionRectangle.Hide();
            Close();
        }

        /// <summary>
        /// Pressed from button, turns the slotSelected land into water, remove the amount of fish needed.
        /// </summary>
        public void PurchasePressed() {
            // Only the sound depends on the state. The first press on golden land plays
            // GoldSelect. A clearing tile plays GoldRemove only if GoldFish covers GoldSlotPrice.
            // A ready tile plays GoldRemove, and land plays LandRemove. The purchase call below
            // runs in every case.
            if (_slotSelected.type == GridManager.SlotType.GoldenLand) {
                if (!_slotSelected.ReadyToBreak && !_slotSelected.SetToClear) {
                    var aSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                    aSource.gameObject.SetActive(true);
                    Globals.Instance.AudioManager.PlayAudio(aSource, AudioManager.SFXType.GoldSelect);
                }
                else if (!_slotSelected.ReadyToBreak && _slotSelected.SetToClear) {
                    if (Globals.Instance.GameManager.GoldFish >= _slotSelected.GoldSlotPrice) {
                        var aSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                        aSource.gameObject.SetActive(true);
                        Globals.Instance.AudioManager.PlayAudio(aSource, AudioManager.SFXType.GoldRemove);
                    }
                }
                else if (_slotSelected.ReadyToBreak) {
                    var aSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                    aSource.gameObject.SetActive(true);
                    Globals.Instance.AudioManager.PlayAudio(aSource, AudioManager.SFXType.GoldRemove);
                }
            }
            else if (_slotSelected.type == GridManager.SlotType.Land) {
                var aSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                aSource.gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(aSource, AudioManager.SFXType.LandRemove);
            }

            // The grid manager decides the effect, such as turning land into water or starting or
            // finishing a golden clear.
            _gridManager.PurchaseNewWaterSlot(_slotSelected);
            // Read after the purchase, so it shows the price as it stands once the purchase call
            // returns.
            price.text = "<sprite=\"iconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(_gridManager.NewWaterSlotPrice);
            // For a normal land slot, close the window after the purchase remove
            if (_slotSelected != null && _slotSelected.type != GridManager.SlotType.GoldenLand && !_slotSelected.SetToClear)
                Close();
                // Otherwise if the user selected gold tile, update its price since its being cleared
            else if (_slotSelected != null) {
                // Replaces the fish price just written with the tile's gold-fish cost. This branch
                // also covers any non-golden slot with SetToClear set, which keeps the window
                // open.
                price.fontMaterial = goldMaterial;
                price.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + _slotSelected.GoldSlotPrice;
            }
        }
    }
}

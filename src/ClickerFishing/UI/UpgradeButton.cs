/*
 * Shows one row in the perk upgrade list: the perk's name, level, cost, progress and ad or chest
 * bonus marks. It buys upgrades through the player's perk manager and manages a lock tied to
 * cleared water slots. Initialize binds the perk and subscribes CheckLocked to the grid's
 * slot-cleared event, so each cleared slot re-evaluates the lock. Unlock removes that handler and
 * records the perk as unlocked, visible and introduced in the saved perk button data. Load applies
 * the saved entry for this perk type, then checks the lock against the saved water slot count.
 * Most methods read _perk, so Initialize has to come first.
 */
using System;
using System.Collections.Generic;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ClickerFishing.Data;
using ClickerFishing.Audio;

namespace ClickerFishing.UI
{
    public class UpgradeButton : MonoBehaviour
    {
        public PerkBase.PerkType perkType;

        public Image icon;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI descriptionText;
        public TextMeshProUGUI priceText;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI buyingMultiplier;
        public Button _purchaseButton;

        public GameObject perkLockedOverlay;
        public Button unlockButton;
        public TextMeshProUGUI unlockRequirementText;
        public TextMeshProUGUI unlockButtonText;
        public TextMeshProUGUI orText;
        public TextMeshProUGUI unlockButtonPriceText;

        public Image progressBar;

        [SerializeField]
        private Image[] adBonusImages;
        [SerializeField]
        private Sprite adBonusUnlockedSprite;

        [SerializeField]
        private Image[] chestBonusImages;
        [SerializeField]
        private Sprite chestBonusUnlockedSprite;
        [SerializeField]
        private TextMeshProUGUI[] chestBonusTexts;
        public Transform adButton;
        public TextMeshProUGUI adBonusText;

        /// <summary>
        /// Starts true; Load replaces it with the saved state and Unlock clears it.
        /// </summary>
        private bool locked = true;
        private PerkManager _upgradeManager;
        private UpgradeViewPanel _upgradeViewPanel;

        private PerkBase _perk;
        public bool introduced;

        public bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }

        public PerkBase Perk
        {
            get { return _perk; }
        }

        /// <summary>
        /// Stops the language handler from being added more than once across repeated enables.
        /// Nothing here removes it, so texts keep updating while the button is disabled.
        /// </summary>
        private bool listeningLanguageEvent;

        void OnEnable()
        {
            // Texts are filled directly only on the first enable; later language changes arrive
            // through the event.
            if (!listeningLanguageEvent)
            {
                UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
                listeningLanguageEvent = true;
                UpdateTextFields();
            }
        }

        private void UpdateTextFields()
        {
            this.nameText.text = Language.Get(_perk.nameKey);
            this.unlockButtonText.text = Language.Get("Perk_Unlock_Button");
            this.orText.text = Language.Get("Perk_Choise");
            this.descriptionText.text = this._perk.FormattedDescription;
            this.buyingMultiplier.text = Language.Get("Perk_Upgrade_Button");
            // Levels below 20 show the number; level 20 and above show the localized max label.
            this.levelText.text = string.Format("<sprite=\"iconsUI\" name=\"lvl\">{0}", _perk.CurrentLevel < 20 ? _perk.CurrentLevel.ToString() : Language.Get("Perk_Max"));

            // Uses the plural key when more than one tile is missing and the singular key for
            // exactly one. When none are missing the text is left unchanged.
            if (_perk.waterRequirement - Globals.Instance.GridManager.waterSlots > 1)
            {
                unlockRequirementText.text = Language.GetWithParams("Perk_Water_Tiles", _perk.waterRequirement - Globals.Instance.GridManager.waterSlots);
            }
            else if (_perk.waterRequirement - Globals.Instance.GridManager.waterSlots == 1)
            {
                unlockRequirementText.text = Language.GetWithParams("Perk_Water_Tile", _perk.waterRequirement - Globals.Instance.GridManager.waterSlots);
            }
        }

        /// <summary>
        /// Slot-cleared handler: it re-runs the lock check with notifications requested.
        /// </summary>
        void CheckLocked(int waterSlots)
        {
            UpdateLockedStatus(waterSlots, true);
        }

        /// <summary>
        /// While locked and short of the water requirement, this shows the overlay with the missing
        /// tile count and gold fish price; every other case goes to Unlock. For example, a
        /// requirement of 8 with 5 slots leaves 3 tiles missing, uses the plural text and prices
        /// the unlock at 15.
        /// </summary>
        void UpdateLockedStatus(int waterSlots, bool showNotification = false)
        {
            if (_perk.waterRequirement > waterSlots && locked)
            {
                this.perkLockedOverlay.SetActive(true);
                if (_perk.waterRequirement - waterSlots > 1)
                {
                    unlockRequirementText.text = Language.GetWithParams("Perk_Water_Tiles", _perk.waterRequirement - waterSlots);
                }
                else if (_perk.waterRequirement - waterSlots == 1)
                {
                    unlockRequirementText.text = Language.GetWithParams("Perk_Water_Tile", _perk.waterRequirement - waterSlots);
                }

                // The early unlock costs 5 gold fish per missing tile, the same price
                // UnlockClicked checks and charges.
                unlockButtonPriceText.text = string.Format("<sprite=\"iconsUI\" name=\"goldfish01\">x {0}", (_perk.waterRequirement - waterSlots) * 5);
            }
            else if(locked)
            {
                // Enough slots are now cleared, so the button unlocks and stops listening to slot
                // clears.
                Unlock(showNotification);
            }
            else if(!locked)
            {
                // An already unlocked button still goes through Unlock, so its overlay is hidden
                // and its saved entry stays marked unlocked.
                Unlock(showNotification);
            }
        }

        public void Initialize(PerkBase perk)
        {
            this._perk = perk;
            _upgradeViewPanel = UIManager.Instance.upgradePanel;

            // Replaces the inspector reference with the first text found under the locked overlay,
            // inactive children included.
            unlockRequirementText = perkLockedOverlay.GetComponentInChildren<TextMeshProUGUI>(true);

            this.icon.sprite = this._perk.icon;
            this.nameText.text = Language.Get(_perk.nameKey);
            this.unlockButtonText.text = Language.Get("Perk_Unlock_Button");
            this.orText.text = Language.Get("Perk_Choise");
            this.descriptionText.text = this._perk.FormattedDescription;
            this.levelText.text = string.Format("<sprite=\"iconsUI\" name=\"lvl\">{0}", _perk.CurrentLevel < 20 ? _perk.CurrentLevel.ToString(): Language.Get("Perk_Max"));
            this.priceText.text = string.Format("<sprite=\"IconsUI\" name=\"fish02\">{0}", NumberFormatter.FormatNumber(this._perk.CurrentCost));    

            // At level 20 or above the purchase button is hidden; below that it is reactivated if
            // it was hidden.
            if (perk.CurrentLevel >= 20)
            {
                this._purchaseButton.gameObject.SetActive(false);
            }
            else if (!_purchaseButton.gameObject.activeInHierarchy)
            {
                this._purchaseButton.gameObject.SetActive(true);
            }
            // Unlock removes this handler, so further cleared slots no longer re-check the lock.
            // Each reset initializes the button again, so an earlier subscription is removed first.
            Globals.Instance.GridManager.SlotClearedEvent -= CheckLocked;
            Globals.Instance.GridManager.SlotClearedEvent += CheckLocked;

            this.buyingMultiplier.text = Language.Get("Perk_Upgrade_Button");
        }

        public void UpdateButtonInfo()
        {
            this.priceText.text = string.Format("<sprite=\"IconsUI\" name=\"fish02\">{0}", NumberFormatter.FormatNumber(this._perk.CurrentCost));
            this.levelText.text = string.Format("<sprite=\"iconsUI\" name=\"lvl\">{0}", _perk.CurrentLevel < 20 ? _perk.CurrentLevel.ToString() : Language.Get("Perk_Max"));
            this.descriptionText.text = this._perk.FormattedDescription;
            // Refreshes the cost, level, description and progress fill after a level change.
            UpdateProgressBar(_perk.CurrentLevel);
            if (_perk.CurrentLevel >= 20)
            {
                _purchaseButton.gameObject.SetActive(false);
            }
            else if (!_purchaseButton.gameObject.activeInHierarchy)
            {
                _purchaseButton.gameObject.SetActive(true);
            }
        }

        public void UpdateAdBonusInfo()
        {
            // Shows the ad bonus total as a percentage: the count times the per-bonus effect times
            // 100.
            adBonusText.text = string.Format("{0}%", Perk.AdBonusCount * _perk.adBonusEffect*100);
            // Every index below AdBonusCount must exist in adBonusImages, or this loop throws.
            for (int i = 0; i < Perk.AdBonusCount; i++)
            {
                adBonusImages[i].sprite = adBonusUnlockedSprite;
            }
        }

        public void UpdateChestBonusInfo()
        {
            // ChestBonusCount must not exceed the length of either array, since both are indexed.
            for (int i = 0; i < Perk.ChestBonusCount; i++)
            {
                chestBonusImages[i].sprite = chestBonusUnlockedSprite;
                chestBonusTexts[i].color = new Color(0.2509804f, 1f, 0.654902f, 1f);
            }
        }

        public void UnlockClicked()
        {
            // Costs 5 gold fish per missing water slot; for example, a requirement of 8 with 6
            // slots costs 10.
            if (Globals.Instance.GameManager.GoldFish >= (_perk.waterRequirement - Globals.Instance.GridManager.waterSlots) * 5)
            {
                Globals.Instance.AudioManager.PlayAudio(_upgradeViewPanel.perkASource, AudioManager.SFXType.PerkMaxed);
                Globals.Instance.GameManager.GoldFish -= ((int)_perk.waterRequirement - Globals.Instance.GridManager.waterSlots) * 5;

                this.Unlock(false);
                Perk.Upgrade(false);
                Perk.Save();
                Globals.Instance.FrameworkBindings.Analytics.UnlockPerkEarly(nameText.text, Systems.Global.Instance.CurrentGameData.landsTransformed);
            }
            else if (Shop.Shop.GoldFishInBowl >= (_perk.waterRequirement - Globals.Instance.GridManager.waterSlots) * 5)
            {
                UIManager.Instance.hud.bowl.Open();
            }
            else
            {
                UIManager.Instance.shopPopup.Open();
                UIManager.Instance.shopPopup.NavigateTo(ShopPopup.ContentType.Goldfish);
            }
        }

        public void UpgradeButtonClicked()
        {
            // The perk manager performs the purchase, and the sound is then picked from the
            // resulting level, the maxed sound once it reaches 20.
            Globals.Instance.Player.PerkManager.UpgradePerk(this._perk);
            if (_perk.CurrentLevel < 20)
            {
                Globals.Instance.AudioManager.PlayAudio(_upgradeViewPanel.perkASource, AudioManager.SFXType.PerkUpgrade);
            }
            else
            {
                Globals.Instance.AudioManager.PlayAudio(_upgradeViewPanel.perkASource, AudioManager.SFXType.PerkMaxed);
            }
        }

        public void UpdateProgressBar(int level)
        {
            int checkLevel = 10;
            int index = 1;
            while (level >= checkLevel)
            {
                index += 1;
                checkLevel *= 10;
            }
            // Fill is 5% per level, so level 7 fills 0.35 and level 20 fills the bar and turns it
            // green; anything short of full is orange.
            progressBar.fillAmount = 0.05f* level;
            if (progressBar.fillAmount >= 1)
            {
                progressBar.color = new Color(0.2509804f, 1f, 0.654902f, 1f);

            }
            else
            {
                progressBar.color = new Color(1, 0.7076588f, 0f, 1f);
            }
        }
        /// <summary>
        /// Shows the button and marks it visible in the saved data, adding an entry for this perk
        /// type if none exists.
        /// </summary>
        public void EnableButton()
        {
            this.gameObject.SetActive(true);

            List<PerkButtonData> list = Global.Instance.CurrentGameData.playerData.perkButtonDatas;

            PerkButtonData currentPerk = null;
            // Every entry with a matching type is updated, not only the first.
            foreach (PerkButtonData p in list)
            {
                if (p.type == _perk.type)
                {
                    currentPerk = p;
                    p.visible = true;
                }
            }
            if (currentPerk == null)
            {
                PerkButtonData perk = new PerkButtonData
                {
                    type = _perk.type,
                    visible = true
                };
                Global.Instance.CurrentGameData.playerData.perkButtonDatas.Add(perk);
            }
        }

        public void Unlock(bool showNotification = false)
        {
            this.locked = false;
            this.perkLockedOverlay.SetActive(false);
            // Unlocked buttons no longer need to re-check the lock when slots are cleared.
            Globals.Instance.GridManager.SlotClearedEvent -= CheckLocked;

            List<PerkButtonData> list = Global.Instance.CurrentGameData.playerData.perkButtonDatas;

            PerkButtonData currentPerk = null;
            foreach (PerkButtonData p in list)
            {
                if (p.type == _perk.type)
                {
                    currentPerk = p;

                    p.unlocked = true;
                    p.visible = true;
                    p.introduced = true;
                }
            }
            // With no saved entry for this perk type, a new one is added already marked unlocked,
            // visible and introduced.
            if (currentPerk == null)
            {
                PerkButtonData perk = new PerkButtonData
                {
                    type = _perk.type,
                    unlocked = true,
                    visible = true,
                    introduced = true
                };
                Global.Instance.CurrentGameData.playerData.perkButtonDatas.Add(perk);
            }
        }

        /// <summary>
        /// Saved state is read first so that UpdateLockedStatus sees the loaded locked flag. The
        /// lock is then checked against the lake data's saved water slot count rather than the
        /// grid's live count.
        /// </summary>
        public void Load()
        {
            this.LoadData();
            UpdateLockedStatus(Global.Instance.CurrentGameData.lakeData.waterSlots);
        }

        private void LoadData()
        {
            foreach (var data in Global.Instance.CurrentGameData.playerData.perkButtonDatas)
            {
                // A null reference while reading an entry is logged, and the loop moves on to the
                // next entry.
                try
                {
                    if (data.type == _perk.type)
                    {
                        // Only the first matching entry is applied; later duplicates are ignored.
                        this.locked = !data.unlocked;
                        this.gameObject.SetActive(data.visible);
                        this.introduced = data.introduced;

                        break;
                    }
                }
                catch (NullReferenceException e)
                {
                    Debug.LogError($"Perk button load: {e.Message}");
                }
            }
        }

        /// <summary>
        /// Marks this perk's first saved entry locked and hidden, leaving its introduced flag and
        /// this button's own state as they are.
        /// </summary>
        public void ResetData()
        {
            foreach (var data in Global.Instance.CurrentGameData.playerData.perkButtonDatas)
            {
                if (data.type == _perk.type)
                {
                    data.unlocked = false;
                    data.visible = false;
                    break;
                }
            }
        }
    }
}

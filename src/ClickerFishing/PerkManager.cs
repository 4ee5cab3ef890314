/*
 * Builds and tracks the player's perks. Initialize collects every UpgradeButton under the upgrade
 * panel, then creates one perk per perkList entry, fills it from that preset, ties it to its
 * button and adds a save entry if none exists. LoadPerks must follow, copying saved levels by type
 * and then refreshing buttons, prices and perks that depend on others. Other systems read perk
 * effects through GetMultiplier, and AscensionReset rebuilds the whole set from reset save data.
 */
using UnityEngine;
using System.Collections.Generic;
using ClickerFishing.UI;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using Debug = UnityEngine.Debug;

namespace ClickerFishing
{
    public class PerkManager : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Preset asset whose entries supply each perk's type and stats; its order sets the order
        /// of playerPerks.
        /// </summary>
        public PerkList perkList;
        public List<UpgradeButton> perkButtons;
        public float combinedFishPerSecond;
        /// <summary>
        /// Rebuilt from perkList on each InitializePerks, so references taken before an ascension
        /// no longer point into this list.
        /// </summary>
        public List<PerkBase> playerPerks;

        [SerializeField] private FishpocalypseEffect _fishpocalypseEffect;

		private bool _perkReadyToBuy = false;
		#endregion

		#region Enums
		public enum PerkType { Null, Multiplier, Autorod}
        #endregion

        #region Delegates
        public delegate void AutorodPurchased();
        public event AutorodPurchased AutorodPurchasedEvent;

        public delegate void PerkMaxed();
        public event PerkMaxed PerkMaxedEvent;
        #endregion

        public void Initialize()
        {
            // Create playerPerks out of the selected perks from the selector
            UpgradeButton[] buttons = UIManager.Instance.upgradePanel.GetComponentsInChildren<UpgradeButton>(true);
            for (int i = 0; i < buttons.Length; i++)
            {
                perkButtons.Add(buttons[i]);
            }

            InitializePerks();
        }


        private void InitializePerks(bool ascension = false)
        {
            // Clear the player perks
            if (playerPerks.Count > 0)
            {
                playerPerks.Clear();
            }

            playerPerks = new List<PerkBase>();

            // Create new perks from the stored perk list
            foreach (var perk in perkList.perkList)
            {
                playerPerks.Add(CreateNewPerk(perk.type, ascension));
            }
        }

        public void UpgradePerk(PerkBase perk)
        {
            perk.Upgrade();

            // Fires on every upgrade at or beyond level 20, not only the one that first reaches
            // it.
            if (perk.CurrentLevel >= 20)
            {
                PerkMaxedEvent?.Invoke();
            }

            perk.Save();

            // Only the Autorod type raises this event; SecondAutorod and ThirdAutorod do not.
            if (perk.type == PerkBase.PerkType.Autorod)
            {
                AutorodPurchasedEvent?.Invoke();
            }
        }



        private PerkBase CreateNewPerk(PerkBase.PerkType type, bool ascension = false)
        {
            PerkBase perk = null;

            UpgradeButton button = null;
            // No break, so if several buttons share a type the last one in perkButtons is used.
            foreach (var item in perkButtons)
            {
                if (item.perkType == type)
                {
                    button = item;
                }
            }

            switch (type)
            {
                // All three autorod types map to the same Autorod class; only the type field set
                // below tells them apart.
                case PerkBase.PerkType.Autorod:
                case PerkBase.PerkType.SecondAutorod:
                case PerkBase.PerkType.ThirdAutorod: perk = new Autorod(button); break;
                case PerkBase.PerkType.WigglierWorms: perk = new WigglierWorms(button); break;
                case PerkBase.PerkType.RainHat: perk = new RainHat(button); break;
                case PerkBase.PerkType.FishSense: perk = new FishSense(button); break;
                case PerkBase.PerkType.Camouflage: perk = new Camouflage(button); break;
                case PerkBase.PerkType.FishyDeals: perk = new FishyDeals(button); break;
                case PerkBase.PerkType.HopelessChromantic: perk = new HopelessChromantic(button); break;
                case PerkBase.PerkType.Networking: perk = new Networking(button); break;
                case PerkBase.PerkType.Terraforming: perk = new Terraforming(button); break;
                case PerkBase.PerkType.GoldDigger: perk = new GoldDigger(button); break;
                case PerkBase.PerkType.SuctionScientist: perk = new SuctionScientist(button); break;
                case PerkBase.PerkType.Perky: perk = new Perky(button); break;
                case PerkBase.PerkType.Overclocking: perk = new Overclocking(button); break;
                case PerkBase.PerkType.SharkTank: perk = new SharkTank(button); break;
                case PerkBase.PerkType.CertifiedRecycler: perk = new CertifiedRecycler(button); break;
                case PerkBase.PerkType.WetnessScientist: perk = new WetnessScientist(button); break;
                case PerkBase.PerkType.SardinePacking: perk = new SardinePacking(button); break;
                case PerkBase.PerkType.RemoteControl: perk = new RemoteControl(button); break;
                case PerkBase.PerkType.WaterFiltering: perk = new WaterFiltering(button); break;
                case PerkBase.PerkType.Lucky: perk = new Lucky(button); break;
                case PerkBase.PerkType.LowRiskFinvesting: perk = new LowRiskFinvesting(button); break;
                case PerkBase.PerkType.AbyssAdept: perk = new AbyssAdept(button); break;
                case PerkBase.PerkType.Harpoonery: perk = new Harpoonery(button); break;
                case PerkBase.PerkType.OldTimer: perk = new OldTimer(button); break;
                case PerkBase.PerkType.Completionist: perk = new Completionist(button); break;
                case PerkBase.PerkType.MediumRiskFinvesting: perk = new MediumRiskFinvesting(button); break;
                case PerkBase.PerkType.FishOiledMachine: perk = new FishOiledMachine(button); break;
                case PerkBase.PerkType.FishGauntlet: perk = new FishGauntlet(button); break;
                case PerkBase.PerkType.LiquidationExpert: perk = new LiquidationExpert(button); break;
                case PerkBase.PerkType.TouchTapping: perk = new TouchTapping(button); break;
                case PerkBase.PerkType.TopSpot: perk = new TopSpot(button); break;
                case PerkBase.PerkType.HighRiskFinvesting: perk = new HighRiskFinvesting(button); break;
                case PerkBase.PerkType.TimeMachine: perk = new TimeMachine(button); break;
                case PerkBase.PerkType.Fishpocalypse: perk = new Fishpocalypse(button); break;
                case PerkBase.PerkType.TimeWaves: perk = new TimeWaves(button); break;
                case PerkBase.PerkType.MemoryLane: perk = new MemoryLane(button); break;
                case PerkBase.PerkType.BaitBait: perk = new BaitBait(button); break;
                case PerkBase.PerkType.SecretLure: perk = new SecretLure(button); break;
            }

            // The preset is the matching template from perkList; the fields copied below give the
            // new perk its stats, while saved progress is applied later by LoadPerks.
            var preset = GetPerkStatsByType(type);

            // MAKE SURE YOU ARE SETTING ALL THE FIELDS
            perk.type = type;
            perk.name = preset.name;
            perk.nameKey = preset.nameKey;
            perk.description = preset.description;
            perk.descriptionKey = preset.descriptionKey;

            perk.icon = preset.icon;

            perk.baseCost = preset.baseCost;
            perk.costMultiplier = preset.costMultiplier;
            perk.waterRequirement = preset.waterRequirement;
            perk.lakeMultiplier = preset.lakeMultiplier;
            perk.effect = preset.effect;
            perk.effectChange = preset.effectChange;
            // CurrentEffect starts at the preset's base effect.
            perk.CurrentEffect = preset.effect;
            perk.adBonusEffect = preset.adBonusEffect;
            perk.chestBonusEffect = preset.chestBonusEffect;

            // Cost = ceiling(baseCost × costMultiplier^level × waterRequirement^lakeMultiplier);
            // e.g. baseCost 100, costMultiplier 1.5 at level 0, waterRequirement 2 and
            // lakeMultiplier 1 give 100 × 1 × 2 = 200. The powers are computed in float, and a
            // result too large for decimal makes the cast throw OverflowException.
            perk.CurrentCost = decimal.Ceiling(
                perk.baseCost * (decimal)(Mathf.Pow(perk.costMultiplier, perk.CurrentLevel) * Mathf.Pow(perk.waterRequirement, perk.lakeMultiplier)));

            // The button found above is bound to the perk before its save entry is made.
            perk.UIButton.Initialize(perk);

            // Save the Perk
            SavePerk(perk);

            return perk;
        }

        private void SavePerk(PerkBase perk)
        {
            var perkDatas = Systems.Global.Instance.CurrentGameData.playerData.perkDatas;

            // Scans the saved list by type; an existing entry is left untouched, so a saved level
            // survives rebuilding the perks, and a new entry starts from the perk's current level
            // and unlock flag.
            bool isNewEntry = true;
            foreach (var data in perkDatas)
            {
                if (data.type == perk.type)
                {
                    isNewEntry = false;
                    break;
                }
            }

            if (isNewEntry)
            {
                var data = new PerkData
                {
                    type = perk.type,
                    currentLevel = perk.CurrentLevel,
                    unlocked = perk.Unlocked
                };

                perkDatas.Add(data);
            }
        }

        public void LoadPerks()
        {
            var perkDatas = Systems.Global.Instance.CurrentGameData.playerData.perkDatas;

            // Load player perk levels from the playerdata
            foreach (var perk in playerPerks)
            {
                // Only the first saved entry with a matching type is applied; perks with no entry
                // keep their preset values.
                foreach (var data in perkDatas)
                {
                    if (perk.type == data.type)
                    {
                        perk.Load(data);
                        break;
                    }
                }
            }

            // Increase the level indicator
            foreach (var b in perkButtons)
            {
                b.Load();
            }

            // Calculate the new prices after loading the up the perks we have achieved already
            RefreshPerkPrices();

            // So that the Completionist perk updates on start
            RefreshCompletionist();

            Systems.Globals.Instance.GridManager.RefreshLakeMultiplier();

            RefreshFishGauntlet();

			RefreshGoldTileTimer();
		}

        private void RefreshGoldTileTimer()
        {
			// The timer button is enabled only while a gold slot is set to clear and not yet ready
			// to break, using the time from GetGoldSlotTime.
			GridSlot gold = Systems.Globals.Instance.GridManager.GoldSlotSetToClear;
			if (gold != null && !gold.ReadyToBreak)
			{
				UI.UIManager.Instance.mainPanel.goldenLandButton.Enable(Systems.Globals.Instance.GridManager.GetGoldSlotTime());
			}
        }

        public void RefreshFishGauntlet()
        {
            FishGauntlet gauntlet = null;
            // Only the first FishGauntlet in the list has its tool count updated.
            foreach (PerkBase perk in playerPerks)
            {
                if (perk.type == PerkBase.PerkType.FishGauntlet)
                {
                    gauntlet = perk as FishGauntlet;
                    gauntlet.UpdateToolCount();
                    break;
                }
            }
        }

        private void RefreshCompletionist()
        {
            Completionist completionist = null;
            foreach (PerkBase perk in playerPerks)
            {
                if (perk.type == PerkBase.PerkType.Completionist)
                {
                    completionist = perk as Completionist;
                    break;
                }
            }

            // Each perk at level 20 or above, the Completionist itself included, is added once per
            // call; a Completionist must exist in playerPerks.
            foreach (PerkBase perk in playerPerks)
            {
                if (perk.CurrentLevel >= 20)
                {
                    completionist.AddCompletedPerk();
                }
            }
        }

        public void RefreshPerkPrices()
        {
            foreach (PerkBase perk in playerPerks)
            {
                perk.RefreshPrice();
            }
        }

        public PerkBase GetAdBonusTarget()
        {
            // Scans in list order and returns the first perk with fewer than 4 ad bonuses, or null
            // once every perk has reached 4.
            for (int i = 0; i < playerPerks.Count; i++)
            {
                if (playerPerks[i].AdBonusCount < 4)
                {
                    return playerPerks[i];
                }
            }
            return null;
        }

        public float GetMultiplier(PerkBase.PerkType type)
        {
            foreach (PerkBase perk in playerPerks)
            {
                // Returns the first matching perk's GetEffect, or 0 when the type is absent, so
                // callers that multiply by it (UniqueFishManager with SecretLure) get zero while
                // callers that add it (Autorod with TimeMachine) are unchanged.
                if (perk.type == type)
                {
                    return perk.GetEffect();
                }
            }
            return 0;
        }

        /// <summary>
        /// hardReset is only passed on to the upgrade panel's button reset.
        /// </summary>
        public void AscensionReset(bool hardReset = false)
		{
			// Order matters: save data is reset before the perks are rebuilt, and LoadPerks reads
			// it back, so the new perks take the reset levels.
			UI.UIManager.Instance.mainPanel.investingButton.Disable();

			var playerData = Systems.Global.Instance.CurrentGameData.playerData;
			// Reset the perk datas
			playerData.PerkAscensionReset();

			// Reset the buttons
			UIManager.Instance.upgradePanel.ResetPerkButtons(hardReset);

			// Reset fishpocalypse
			StopFishpocalypse();

			InitializePerks();

			LoadPerks();

            // Hide the autorod
            Globals.Instance.Player.ShowAutorodSprite(false);

            Globals.Instance.Player.Investing.Reset();
        }

        public void UpdatePerkPrices()
        {
            // Only refreshes the upgrade panel's button info; per-perk prices are recomputed by
            // RefreshPerkPrices.
            UIManager.Instance.upgradePanel.UpdateButtonInfo();
        }

        public decimal GetAutorodFPS()
        {
            decimal fishPerSecond = decimal.Zero;

            // Sums GetFishPerSecond over the player's registered autorods; each term is floored
            // first, so 2.6 + 2.6 adds up to 4, not 5.
            foreach (var autorod in Globals.Instance.Player.Autorods)
            {
                fishPerSecond += autorod.GetFishPerSecond();
            }

            return fishPerSecond;
        }


        /// <summary>
        /// Returns the Base Perk with the stats from the scriptable object.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public PerkBase GetPerkStatsByType(PerkBase.PerkType type)
        {
            // Returns the template from perkList, not the player's instance; GetPlayerPerkByType
            // gives that.
            foreach (var perk in perkList.perkList)
            {
                if (perk.type == type)
                {
                    return perk;
                }
            }

            Debug.LogWarning("PerkManager: Perk of type: " + type + " could not be found.");
            return null; // Shouldn't get to this!
        }

        /// <summary>
        /// Returns a perk installed on the player.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public PerkBase GetPlayerPerkByType(PerkBase.PerkType type)
        {
            // Returns null with a warning when the type was never created.
            foreach (var perk in playerPerks)
            {
                if (perk.type == type)
                {
                    return perk;
                }
            }

            Debug.LogWarning("PerkManager: Perk of type: " + type + " could not be found.");
            return null; // Shouldn't get to this!
        }

        public PerkBase GetPerkByIndex(int index)
        {
            // The index must lie within playerPerks, or the List indexer throws
            // ArgumentOutOfRangeException.
            return playerPerks[index];
        }

        public int GetPerkTotalAdBonusCount()
        {
            int totalAdBonusCount = 0;
            // Adds up AdBonusCount over every perk; an empty list gives 0.
            for (int i = 0; i < playerPerks.Count; i++)
            {
                totalAdBonusCount += playerPerks[i].AdBonusCount;
            }

            return totalAdBonusCount;
        }

        public int GetPerkTotalChestBonusCount()
        {
            int totalChestBonusCount = 0;
            // Same sum for chest bonuses.
            for (int i = 0; i < playerPerks.Count; i++)
            {
                totalChestBonusCount += playerPerks[i].ChestBonusCount;
            }

            return totalChestBonusCount;
        }

        public void StartFishpocalypse()
		{
            _fishpocalypseEffect.StartEffect(false);
        }

        public void StopFishpocalypse()
		{
            _fishpocalypseEffect.StopEffect();
        }


        #region Cheats
        public void UnlockAllPerks()
        {
            // Only locked perks are touched; already unlocked ones keep their button state.
            foreach (PerkBase perk in playerPerks)
            {
                if (!perk.Unlocked)
                {
                    perk.UIButton.EnableButton();
                    perk.UIButton.Unlock(false);
                }
            }
        }
        #endregion
    }
}

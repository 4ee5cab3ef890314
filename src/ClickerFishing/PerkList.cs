/*
 * Defines the perk catalogue and each perk's runtime state. PerkList is an editor-created asset
 * that holds a serialized list of PerkBase entries. PerkBase tracks level, cost, effect and
 * ad/chest bonus counts. Its Upgrade method charges fish through GameManager, raises the level,
 * then recomputes the effect and the price. Subclasses extend Upgrade and UpdateTarget to push the
 * new effect into contraptions, events, grid slots or game multipliers. Save copies state into the
 * matching PerkData of the current game data, and Load restores it and refreshes the button and
 * target.
 */
using System.Collections.Generic;
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    /// <summary>
    /// The CreateAssetMenu attribute lets designers create this asset from the editor's Create
    /// menu, where it appears as a Perk List entry.
    /// </summary>
    [CreateAssetMenu(fileName = "PerkList", menuName = "Create/Perk List", order = 7)]
    [System.Serializable]
    public class PerkList : ScriptableObject
    {
        /// <summary>
        /// Perk definitions edited in the inspector; each entry carries its own cost, water and
        /// effect tuning values.
        /// </summary>
        public List<PerkBase> perkList;
    }

    [System.Serializable]
    public class PerkBase
    {
        /// <summary>
        /// Identifies a perk. Save matches PerkData entries by this value, and FormattedDescription
        /// special-cases FishSense. Unity serializes enum fields as their integer value, so
        /// inserting or reordering members changes what existing assets resolve to.
        /// </summary>
        public enum PerkType
        {
            /// <summary>
            /// First member, value 0, so it is what an unset type field holds.
            /// </summary>
            Null,
            Autorod,
            WigglierWorms,
            RainHat,
            FishSense,
            Camouflage,
            FishyDeals,
            HopelessChromantic,
            Networking,
            Terraforming,
            GoldDigger,
            SuctionScientist,
            Perky,
            SecondAutorod,
            Overclocking,
            SharkTank,
            CertifiedRecycler,
            WetnessScientist,
            SardinePacking,
            RemoteControl,
            WaterFiltering,
            Lucky,
            LowRiskFinvesting,
            AbyssAdept,
            Harpoonery,
            ThirdAutorod,
            OldTimer,
            Completionist,
            MediumRiskFinvesting,
            FishOiledMachine,
            FishGauntlet,
            LiquidationExpert,
            TouchTapping,
            TopSpot,
            HighRiskFinvesting,
            TimeMachine,
            Fishpocalypse,
            TimeWaves,
            MemoryLane,
            BaitBait,
            SecretLure,
        }

        /// <summary>
        /// Used as the analytics label in Upgrade and in the chest-cap error log; the displayed
        /// text comes from the keys instead.
        /// </summary>
        public string name = "New Perk";
        public string nameKey;
        /// <summary>
        /// FormattedDescription looks up descriptionKey through Language.Get and never reads this
        /// field.
        /// </summary>
        public string description = "!Missing Description!";
        public string descriptionKey;
        public PerkType type;
        public Sprite icon;

        /// <summary>
        /// RefreshPrice multiplies baseCost by costMultiplier raised to the current level.
        /// </summary>
        public int baseCost;
        public float costMultiplier;

        /// <summary>
        /// Adds a second price factor, waterRequirement raised to lakeMultiplier; with
        /// waterRequirement 1 this factor is 1 at any exponent.
        /// </summary>
        public float waterRequirement;
        public float lakeMultiplier;

        /// <summary>
        /// RefreshEffect starts from effect and adds effectChange once per level.
        /// </summary>
        public float effect;
        public float effectChange;

        /// <summary>
        /// Each ad or chest bonus adds its value to the factor that scales the per-level part of
        /// the effect.
        /// </summary>
        public float adBonusEffect;
        public float chestBonusEffect;

        /// <summary>
        /// Set by the subclass constructors that take a button. RefreshPrice, Load, IncreaseAdBonus
        /// and IncreaseChestBonus all call methods on it.
        /// </summary>
        public UI.UpgradeButton UIButton;

        /// <summary>
        /// Kept as decimal because it is compared with and subtracted from the fish count through
        /// GameManager.
        /// </summary>
        protected decimal _currentCost;
        public decimal CurrentCost
        {
            get { return _currentCost; }
            set { _currentCost = value; }
        }

        /// <summary>
        /// Only Upgrade raises it by one, and Load overwrites it from save data. The cap of 20 is
        /// checked only on paid upgrades.
        /// </summary>
        protected int _currentLevel = 0;
        public int CurrentLevel
        {
            get { return _currentLevel; }
        }

        /// <summary>
        /// Written by RefreshEffect, and some subclasses then multiply it by a count, so its
        /// meaning can differ from the plain formula.
        /// </summary>
        protected float _currentEffect;
        public float CurrentEffect
        {
            get { return _currentEffect; }
            set { _currentEffect = value; }
        }

        protected float _currentEffectChange;

        /// <summary>
        /// Becomes true on the first successful upgrade and is otherwise only set by Load.
        /// </summary>
        protected bool _unlocked = false;
        public bool Unlocked
        {
            get { return _unlocked; }
        }

        /// <summary>
        /// No upper limit is applied to the ad bonus count anywhere in this class.
        /// </summary>
        protected int _adBonusCount = 0;
        public int AdBonusCount
        {
            get { return _adBonusCount; }
            set { _adBonusCount = value; }
        }

        /// <summary>
        /// The cap of 3 is checked only in IncreaseChestBonus; the setter and Load assign any
        /// value.
        /// </summary>
        protected int _chestBonusCount = 0;
        public int ChestBonusCount
        {
            get { return _chestBonusCount; }
            set { _chestBonusCount = value; }
        }

        /// <summary>
        /// Builds the description in two passes and leaves a {0} slot for subclasses to fill with
        /// the number. Example: localized text "Catch {0} more" becomes
        /// "&lt;style=PerkDescription&gt;Catch {0} more&lt;/style&gt;". The second pass then turns
        /// {0} into "&lt;style=PerkPercent&gt;{0}&lt;/style&gt;".
        /// </summary>
        public virtual string FormattedDescription
        {
            get
            {
                string baseDescription;

                if(type == PerkType.FishSense && _currentLevel > 1)
                {
                    // The localized text is passed as a format argument here, so its braces are
                    // kept literally until the next Format call.
                    baseDescription = string.Format("<style=\"PerkDescription\">{0}</style>", Language.Get("Perk_Fishsense_Descriptions_02"));
                }
                else
                {
                    baseDescription = string.Format("<style=\"PerkDescription\">{0}</style>", Language.Get(descriptionKey));
                }
                
                // At level 20 or above, the number gets the max style instead of the normal one.
                if (_currentLevel >= 20) //20 is the default max level
                {
                    // The styled string is now used as the format, so a {0} in the localized text
                    // is replaced. Any other brace in that text must be doubled, or string.Format
                    // throws FormatException.
                    baseDescription = string.Format(baseDescription, "<style=\"PerkPercentMax\">{0}</style>");
                }
                else
                {
                    baseDescription = string.Format(baseDescription, "<style=\"PerkPercent\">{0}</style>");
                }

                return baseDescription;
            }
        }

        /// <summary>
        /// Passing payment as false skips the balance check, the level cap and the charge. A paid
        /// upgrade needs balance &gt;= cost and level &lt; 20, and a refused one changes nothing.
        /// Subclass code after base.Upgrade still runs on refusal. Upgrade does not call Save
        /// itself.
        /// </summary>
        public virtual void Upgrade(bool payment = true)
        {
            if (!payment || (Globals.Instance.GameManager.GetFishCollected() >= _currentCost && _currentLevel < 20))
            {
                if (payment)
                {
                    Globals.Instance.GameManager.DecreaseFishCollected(_currentCost);
                }

                _unlocked = true;
                // The level is raised before both refreshes, so the new price uses the new level.
                // Example: baseCost 100, costMultiplier 1.5, level 2→3, water factor 1 gives
                // ceil(337.5) = 338.
                _currentLevel++;
                RefreshEffect();
                RefreshPrice();

                // Reports the perk name, the new level and landsTransformed from Global.Instance,
                // which is a different singleton from Globals.Instance.
                Globals.Instance.FrameworkBindings.Analytics.PerkUpgrade(name, CurrentLevel, Global.Instance.CurrentGameData.landsTransformed);
            }
        }

        /// <summary>
        /// No cap. Save runs first and only stores counts, so the effect recomputed next does not
        /// depend on that order. UpdateTarget then pushes the new effect to whatever the subclass
        /// affects.
        /// </summary>
        public virtual void IncreaseAdBonus()
        {
            _adBonusCount++;
            Save();
            RefreshEffect();
            UpdateTarget();
            UIButton.UpdateAdBonusInfo();
        }

        public virtual void IncreaseChestBonus()
        {
            // At exactly 3 bonuses this logs an error and returns without saving, refreshing or
            // touching the UI.
            if(_chestBonusCount == 3)
            {
                Debug.LogError(name + " at maximum chest bonuses!"); ;
                return;
            }

            _chestBonusCount++;
            Save();
            RefreshEffect();
            UpdateTarget();
            UIButton.UpdateChestBonusInfo();

        }

        /// <summary>
        /// Recomputes the cost from the current level and refreshes the button text.
        /// </summary>
        public void RefreshPrice()
        {
            // Computed as cost = ceil(baseCost × costMultiplier^level ×
            // waterRequirement^lakeMultiplier) in float, then cast to decimal. That cast throws
            // OverflowException if the float product is NaN, infinite or beyond the decimal range.
            _currentCost = decimal.Ceiling(baseCost * (decimal)(Mathf.Pow(costMultiplier, _currentLevel) * Mathf.Pow(waterRequirement, lakeMultiplier)));
            UIButton.UpdateButtonInfo();
        }

        /// <summary>
        /// effect + level × effectChange × (1 + ads × adBonusEffect + chests × chestBonusEffect).
        /// Example: effect 1, effectChange 0.1, level 5, 2 ads at 0.25, 1 chest at 0.5 gives 1 +
        /// 0.5 × 2.0 = 2.0. Bonuses add nothing at level 0.
        /// </summary>
        public virtual void RefreshEffect()
        {
            float baseEffectChange = _currentLevel * effectChange;
            baseEffectChange *= 1 + (_adBonusCount * adBonusEffect + _chestBonusCount * chestBonusEffect);

            _currentEffect = effect + baseEffectChange; 
        }

        public virtual float GetEffect()
        {
            return _currentEffect;
        }

        /// <summary>
        /// Restores the saved counters, rebuilds cost and effect from them, refreshes all three
        /// button views, then calls UpdateTarget so dependent systems use the restored effect.
        /// </summary>
        public virtual void Load(Data.PerkData data)
        {
            _currentLevel = data.currentLevel;
            _unlocked = data.unlocked;
            _adBonusCount = data.adBonusCount;
            _chestBonusCount = data.chestBonusCount;
            // Same formula as RefreshPrice, written inline; the button refresh follows separately
            // below.
            _currentCost = decimal.Ceiling(baseCost * (decimal)(Mathf.Pow(costMultiplier, _currentLevel) * Mathf.Pow(waterRequirement, lakeMultiplier)));
            RefreshEffect();
            UIButton.UpdateButtonInfo();
            UIButton.UpdateAdBonusInfo();
            UIButton.UpdateChestBonusInfo();
            UpdateTarget();
        }

        /// <summary>
        /// Writes into every PerkData whose type matches, so duplicates all receive the same
        /// values. If none matches, nothing is stored and no entry is created. Cost and effect are
        /// not saved, since Load recomputes them.
        /// </summary>
        public virtual void Save()
        {
            foreach (Data.PerkData data in Global.Instance.CurrentGameData.playerData.perkDatas)
            {
                if (data.type == this.type)
                {
                    data.currentLevel = _currentLevel;
                    data.unlocked = _unlocked;
                    data.adBonusCount = _adBonusCount;
                    data.chestBonusCount = _chestBonusCount;
                }
            }
        }

        /// <summary>
        /// Hook for pushing the current effect into the systems a perk changes. Load and the bonus
        /// methods call it, but base Upgrade does not, so subclasses repeat the push in their
        /// Upgrade overrides.
        /// </summary>
        public virtual void UpdateTarget() { }
    }

    /// <summary>
    /// Refreshes fish hook contraptions after an upgrade and whenever the target is updated.
    /// </summary>
    [System.Serializable]
    public class WigglierWorms : MultiplierPerkBase
    {
        public WigglierWorms() { }

        /// <summary>
        /// Like every perk subclass here, only this constructor wires the button; the parameterless
        /// one leaves UIButton unset.
        /// </summary>
        public WigglierWorms(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishHook);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishHook);
        }
    }

    /// <summary>
    /// Multiplies the effect by the number of PerkMaxedEvent raises received. Example: unscaled
    /// effect 0.2 with 3 maxed perks gives 0.6, and with none gives 0.
    /// </summary>
    [System.Serializable]
    public class Completionist : MultiplierPerkBase
    {
        /// <summary>
        /// Counted only from events since construction and not stored by Save.
        /// </summary>
        private int _completedPerks;

        public Completionist() { }

        public Completionist(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
            // Subscribing here means an instance built with the parameterless constructor never
            // counts maxed perks.
            Globals.Instance.Player.PerkManager.PerkMaxedEvent += AddCompletedPerk;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // The effect is scaled by the number of maxed perks, so with none completed it becomes
            // zero. Recomputed first, as a refused upgrade leaves the scaled effect in place.
            RefreshEffect();
            _currentEffect *= _completedPerks;
            UIButton.UpdateButtonInfo();
        }

        public override void Load(Data.PerkData data)
        {
            base.Load(data);
            // Scaled as on upgrade; the maxed perks are counted once every perk has loaded.
            _currentEffect *= _completedPerks;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        /// <summary>
        /// Each event adds one and rebuilds the scaled effect from scratch, so repeated calls do
        /// not compound.
        /// </summary>
        public void AddCompletedPerk()
        {
            _completedPerks++;
            RefreshEffect();
            _currentEffect *= _completedPerks;
            UIButton.UpdateButtonInfo();
        }

        /// <summary>
        /// The base already recomputed the unscaled effect, so a single multiplication yields the
        /// scaled value. Its UpdateTarget and UI calls ran before this scaling.
        /// </summary>
        public override void IncreaseAdBonus()
        {
            base.IncreaseAdBonus();
            _currentEffect *= _completedPerks;
        }

        public override void IncreaseChestBonus()
        {
            base.IncreaseChestBonus();
            // Recomputed first, as the base returns early at the chest bonus cap.
            RefreshEffect();
            _currentEffect *= _completedPerks;
        }

    }

    /// <summary>
    /// After an upgrade, asks PerkManager to refresh perk prices.
    /// </summary>
    [System.Serializable]
    public class Perky : MultiplierPerkBase
    {
        public Perky() { }

        public Perky(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.PerkManager.RefreshPerkPrices();
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Targets humidifier contraptions, both on upgrade and on target update.
    /// </summary>
    [System.Serializable]
    public class WetnessScientist : MultiplierPerkBase
    {
        public WetnessScientist() { }

        public WetnessScientist(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.Humidifier);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.Humidifier);
        }
    }

    /// <summary>
    /// Targets the rain event's stats through EventManager rather than contraptions.
    /// </summary>
    [System.Serializable]
    public class RainHat : MultiplierPerkBase
    {
        public RainHat() { }

        public RainHat(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.EventManager.UpdateEventStats(EventManager.EventType.Rain);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.EventManager.UpdateEventStats(EventManager.EventType.Rain);
        }
    }

    /// <summary>
    /// Derives from PerkBase directly and adds three inspector values that the members of this
    /// class do not read.
    /// </summary>
    [System.Serializable]
    public class FishSense : PerkBase
    {
        public float chancePerTap;
        public float secondsPerProc;
        public float secondsPerProcIncrease;

        public FishSense() { }

        public FishSense(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }
        /// <summary>
        /// Same number formatting as MultiplierPerkBase.FormattedDescription.
        /// </summary>
        public override string FormattedDescription
        {
            get
            {
                float effect = Mathf.Abs(effectChange * Mathf.Max(_currentLevel, 1));
                string symbol = string.Empty;

                if (effectChange < 1)
                {
                    effect *= 100;
                    symbol = "%";
                }

                return string.Format(base.FormattedDescription, effect.ToString("0.##") + symbol);
            }
        }

        public override float GetEffect()
        {

            return base.GetEffect();
        }
    }

    /// <summary>
    /// Targets fish trap contraptions.
    /// </summary>
    [System.Serializable]
    public class Camouflage : MultiplierPerkBase
    {
        public Camouflage() { }

        public Camouflage(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishTrap);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishTrap);
        }
    }

    /// <summary>
    /// Targets hook, trap and net contraptions together.
    /// </summary>
    [System.Serializable]
    public class FishyDeals : MultiplierPerkBase
    {
        public FishyDeals() { }

        public FishyDeals(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishHook, ToolBase.Tool.FishTrap, ToolBase.Tool.FishNet);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishHook, ToolBase.Tool.FishTrap, ToolBase.Tool.FishNet);
        }
    }

    /// <summary>
    /// Adds no behaviour beyond the multiplier description.
    /// </summary>
    [System.Serializable]
    public class HopelessChromantic : MultiplierPerkBase 
    {
        public HopelessChromantic() { }

        public HopelessChromantic(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Targets fish net contraptions.
    /// </summary>
    [System.Serializable]
    public class Networking : MultiplierPerkBase
    {
        public Networking() { }

        public Networking(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishNet);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishNet);
        }
    }
    /// <summary>
    /// Upgrade only calls the base, and there is no UpdateTarget override.
    /// </summary>
    public class Terraforming : MultiplierPerkBase
    {
        public Terraforming() { }

        public Terraforming(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Adds no behaviour beyond the multiplier description.
    /// </summary>
    [System.Serializable]
    public class GoldDigger : MultiplierPerkBase
    {
        public GoldDigger() { }

        public GoldDigger(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Targets fish vacuum contraptions.
    /// </summary>
    [System.Serializable]
    public class SuctionScientist : MultiplierPerkBase
    {
        public SuctionScientist() { }

        public SuctionScientist(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishVacuum);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishVacuum);
        }
    }

    /// <summary>
    /// Targets amplifier contraptions.
    /// </summary>
    [System.Serializable]
    public class Overclocking : MultiplierPerkBase
    {
        public Overclocking() { }

        public Overclocking(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.Amplifier);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.Amplifier);
        }
    }

    /// <summary>
    /// Targets vacuum, amplifier and humidifier contraptions.
    /// </summary>
    [System.Serializable]
    public class SharkTank : MultiplierPerkBase
    {
        public SharkTank() { }

        public SharkTank(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishVacuum, ToolBase.Tool.Amplifier, ToolBase.Tool.Humidifier);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishVacuum, ToolBase.Tool.Amplifier, ToolBase.Tool.Humidifier);
        }
    }

    /// <summary>
    /// Adds no behaviour beyond the multiplier description.
    /// </summary>
    [System.Serializable]
    public class CertifiedRecycler : MultiplierPerkBase
    {
        public CertifiedRecycler() { }

        public CertifiedRecycler(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

    }

    /// <summary>
    /// Adds no behaviour beyond the multiplier description.
    /// </summary>
    [System.Serializable]
    public class SardinePacking : MultiplierPerkBase
    {
        public SardinePacking() { }

        public SardinePacking(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Recalculates fish per second after each upgrade. With no UpdateTarget override, ad and chest
    /// bonuses do not trigger that recalculation.
    /// </summary>
    [System.Serializable]
    public class RemoteControl : MultiplierPerkBase
    {
        public RemoteControl() { }

        public RemoteControl(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.GameManager.UpdateFishPerSecond();
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Refreshes shallow-water slot stats through GridManager.
    /// </summary>
    [System.Serializable]
    public class WaterFiltering : MultiplierPerkBase
    {
        public WaterFiltering() { }

        public WaterFiltering(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.GridManager.UpdateSlotStats(GridManager.SlotType.ShallowWater);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.GridManager.UpdateSlotStats(GridManager.SlotType.ShallowWater);
        }
    }

    /// <summary>
    /// Adds no behaviour beyond the multiplier description.
    /// </summary>
    [System.Serializable]
    public class Lucky : MultiplierPerkBase
    {
        public Lucky() { }

        public Lucky(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [System.Serializable]
    public class LowRiskFinvesting : FinvestingPerkBase
    {
        public LowRiskFinvesting() { }

        public LowRiskFinvesting(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Set from the level, as on load, so a refused first purchase unlocks nothing; both the
            // live flag and the save data are set so the unlock persists.
            Globals.Instance.Player.Investing.lowRiskUnlocked = _currentLevel > 0;
            Global.Instance.CurrentGameData.investingData.lowRiskTrackUnlocked = _currentLevel > 0;
        }

        /// <summary>
        /// Restores only the live flag; the investing save data is left as loaded.
        /// </summary>
        public override void Load(Data.PerkData data)
        {
            base.Load(data);
            Globals.Instance.Player.Investing.lowRiskUnlocked = _currentLevel > 0;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Shared base for the three investing tracks: the same number formatting plus enabling the
    /// investing button.
    /// </summary>
    [System.Serializable]
    public class FinvestingPerkBase : PerkBase
    {
        public FinvestingPerkBase() { }

        public override string FormattedDescription
        {
            get
            {
                float effect = Mathf.Abs(effectChange * Mathf.Max(_currentLevel, 1));
                string symbol = string.Empty;

                if(effectChange < 1)
                {
                    effect *= 100;
                    symbol = "%";
                }

                return string.Format(base.FormattedDescription,effect.ToString("0.##") + symbol);
            }
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);

            // Checked after the base call, so the button is enabled on any call once the level is
            // above 0, even when this purchase was refused. Load does not do this.
            if(_currentLevel > 0)
            {
                UI.UIManager.Instance.mainPanel.investingButton.Enable();
            }
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Same pattern as LowRiskFinvesting for the medium-risk track.
    /// </summary>
    [System.Serializable]
    public class MediumRiskFinvesting : FinvestingPerkBase
    {
        public MediumRiskFinvesting() { }

        public MediumRiskFinvesting(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.Investing.mediumRiskUnlocked = _currentLevel > 0;
            Global.Instance.CurrentGameData.investingData.mediumRiskTrackUnlocked = _currentLevel > 0;
        }

        public override void Load(Data.PerkData data)
        {
            base.Load(data);
            Globals.Instance.Player.Investing.mediumRiskUnlocked = _currentLevel > 0;
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Same pattern as LowRiskFinvesting for the high-risk track.
    /// </summary>
    [System.Serializable]
    public class HighRiskFinvesting : FinvestingPerkBase
    {
        public HighRiskFinvesting() { }

        public HighRiskFinvesting(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.Investing.highRiskUnlocked = _currentLevel > 0;
            Global.Instance.CurrentGameData.investingData.highRiskTrackUnlocked = _currentLevel > 0;
        }

        public override void Load(Data.PerkData data)
        {
            base.Load(data);
            Globals.Instance.Player.Investing.highRiskUnlocked = _currentLevel > 0;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// A MonoBehaviour with no members, unrelated to PerkBase.
    /// </summary>
    [System.Serializable]
    public class SecondAutorod : MonoBehaviour
    { }

    /// <summary>
    /// Adds no behaviour beyond the multiplier description.
    /// </summary>
    [System.Serializable]
    public class Harpoonery : MultiplierPerkBase
    {
        public Harpoonery() { }

        public Harpoonery(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Targets vacuum, amplifier and humidifier contraptions, like SharkTank.
    /// </summary>
    [System.Serializable]
    public class FishOiledMachine : MultiplierPerkBase
    {
        public FishOiledMachine() { }

        public FishOiledMachine(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishVacuum, ToolBase.Tool.Amplifier, ToolBase.Tool.Humidifier);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishVacuum, ToolBase.Tool.Amplifier, ToolBase.Tool.Humidifier);
        }
    }

    /// <summary>
    /// Multiplies the effect by the number of distinct tool types in play, with at least 1. Load is
    /// inherited, so a loaded effect stays unscaled until the next placement event or upgrade.
    /// </summary>
    [System.Serializable]
    public class FishGauntlet : MultiplierPerkBase
    {
        /// <summary>
        /// Starts at 0 and changes only in UpdateToolCount, so the multiplier is 1 until the first
        /// placement event.
        /// </summary>
        private int _uniqueToolCount;

        public FishGauntlet() { }

        public FishGauntlet(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
            // Only this constructor subscribes, so counting starts with the first contraption
            // placed after construction.
            Globals.Instance.GridManager.ContraptionPlaceInSlotEvent += UpdateToolCount;
        }

        /// <summary>
        /// Flags each of the six known tool types at most once and ignores other types. Example:
        /// two hooks, a trap and a vacuum count as 3.
        /// </summary>
        public void UpdateToolCount()
        {
            List<ToolBase> currentToolsInPlay = Globals.Instance.Player.ContraptionManager.playerTools;
            int numToolsFound = 0;
            bool foundHooks = false,foundTrap = false, foundNet = false, foundVac = false, foundAmp = false, foundHum = false;

            foreach (ToolBase tool in currentToolsInPlay)
            {
                if (tool.toolType == ToolBase.Tool.FishHook)
                {
                    foundHooks = true;
                    continue;
                }
                else if(tool.toolType == ToolBase.Tool.FishTrap)
                {
                    foundTrap = true;
                    continue;
                }
                else if (tool.toolType == ToolBase.Tool.FishNet)
                {
                    foundNet = true;
                    continue;
                }
                else if (tool.toolType == ToolBase.Tool.FishVacuum)
                {
                    foundVac = true;
                    continue;
                }
                else if (tool.toolType == ToolBase.Tool.Amplifier)
                {
                    foundAmp = true;
                    continue;
                }
                else if (tool.toolType == ToolBase.Tool.Humidifier)
                {
                    foundHum = true;
                    continue;
                }
            }

            if (foundHooks)
                numToolsFound++;
            if (foundTrap)
                numToolsFound++;
            if (foundNet)
                numToolsFound++;
            if (foundVac)
                numToolsFound++;
            if (foundAmp)
                numToolsFound++;
            if (foundHum)
                numToolsFound++;

            // Recomputing the unscaled effect before multiplying keeps repeated events from
            // compounding. This method does not call UpdateTarget or refresh the UI.
            _uniqueToolCount = numToolsFound;
            RefreshEffect();
            _currentEffect *= Mathf.Max(_uniqueToolCount, 1);
        }


        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Recomputed first, as a refused upgrade leaves the scaled effect in place.
            RefreshEffect();
            _currentEffect *= Mathf.Max(_uniqueToolCount, 1);
            // Runs after the scaling, so fish per second uses the scaled effect.
            Globals.Instance.GameManager.UpdateFishPerSecond();
        }

        public override void IncreaseAdBonus()
        {
            base.IncreaseAdBonus();
            _currentEffect *= Mathf.Max(_uniqueToolCount, 1);
        }

        public override void IncreaseChestBonus()
        {
            base.IncreaseChestBonus();
            // Recomputed first, as the base returns early at the chest bonus cap.
            RefreshEffect();
            _currentEffect *= Mathf.Max(_uniqueToolCount, 1);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Targets hook, trap and net contraptions.
    /// </summary>
    [System.Serializable]
    public class OldTimer : MultiplierPerkBase
    {
        public OldTimer() { }

        public OldTimer(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishHook,ToolBase.Tool.FishTrap,ToolBase.Tool.FishNet);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public override void UpdateTarget()
        {
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishHook, ToolBase.Tool.FishTrap, ToolBase.Tool.FishNet);
        }
    }

    /// <summary>
    /// Derives from PerkBase directly. Its two time values are not read by this class's members,
    /// and its description uses the same formatting as MultiplierPerkBase.
    /// </summary>
    [System.Serializable]
    public class LiquidationExpert : PerkBase
    {
        public float timeDecrease;
        public float timeDecreaseIncrease;


        public LiquidationExpert() { }

        public LiquidationExpert(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override string FormattedDescription
        {
            get
            {
                float effect = Mathf.Abs(effectChange * Mathf.Max(_currentLevel, 1));
                string symbol = string.Empty;

                if (effectChange < 1)
                {
                    effect *= 100;
                    symbol = "%";
                }

                return string.Format(base.FormattedDescription, effect.ToString("0.##") + symbol);
            }
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

    }

    /// <summary>
    /// Adds no behaviour beyond the multiplier description.
    /// </summary>
    [System.Serializable]
    public class TouchTapping : MultiplierPerkBase
    {
        public TouchTapping() { }

        public TouchTapping(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Sets the lake multiplier only in Upgrade; Load and the bonus methods leave it unchanged.
    /// </summary>
    [System.Serializable]
    public class TopSpot : MultiplierPerkBase
    {
        public TopSpot() { }

        public TopSpot(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Example: highest lake 4 and effect 0.5 give (4 − 1) × 0.5 = 1.5; at lake 1 the
            // result is 0.
            Globals.Instance.GameManager.LakeMultiplier = (Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension - 1) * _currentEffect;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Scales the ascension multiplier by the effect, and starts the Fishpocalypse on the first
    /// purchased level.
    /// </summary>
    [System.Serializable]
    public class Fishpocalypse : MultiplierPerkBase
    {
        public Fishpocalypse() { }

        public Fishpocalypse(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            // Read before the base upgrade raises the level, so this start only happens when the
            // first level is bought; a refused upgrade leaves the level at 0.
            bool firstLevel = _currentLevel == 0;
            base.Upgrade(payment);
            if(firstLevel && _currentLevel > 0)
            {
                Globals.Instance.Player.PerkManager.StartFishpocalypse();
            }
            // Example: base ascension multiplier 2 and effect 1.5 give 3. UpdateTarget repeats
            // this so Load and the bonus methods apply it too.
            Globals.Instance.GameManager.AscensionMultiplier = Globals.Instance.Ascension.baseAscensionMultiplier * _currentEffect;
        }

        public override void UpdateTarget()
        {
            Globals.Instance.GameManager.AscensionMultiplier = Globals.Instance.Ascension.baseAscensionMultiplier * _currentEffect;
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Upgrade only calls the base; there is no extra behaviour.
    /// </summary>
    [System.Serializable]
    public class TimeMachine : MultiplierPerkBase
    {
        public TimeMachine() { }

        public TimeMachine(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Only constructors; everything else is inherited.
    /// </summary>
    public class TimeWaves : MultiplierPerkBase
    {
        public TimeWaves() { }

        public TimeWaves(UI.UpgradeButton UIButton)
        {
            this.UIButton=UIButton;
        }
    }

    /// <summary>
    /// Only constructors; everything else is inherited.
    /// </summary>
    public class MemoryLane : MultiplierPerkBase
    {
        public MemoryLane() { }

        public MemoryLane(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }
    }

    /// <summary>
    /// Only constructors; everything else is inherited.
    /// </summary>
    public class SecretLure : MultiplierPerkBase
    {
        public SecretLure() { }

        public SecretLure(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }
    }

    /// <summary>
    /// Common base for most perks; supplies the number shown in the description.
    /// </summary>
    [System.Serializable]
    public class MultiplierPerkBase : PerkBase
    {
        public MultiplierPerkBase()
        { }

        public override string FormattedDescription
        {
            get
            {
                // Shows the total per-level change, using level 1 when the level is 0. The
                // absolute value drops the sign.
                float effect = Mathf.Abs(effectChange * Mathf.Max(_currentLevel, 1));
                string symbol = string.Empty;

                // Values below 1, including negatives, are shown as percentages. Example:
                // effectChange 0.05 at level 3 shows "15%", and −2 at level 1 shows "200%".
                if (effectChange < 1)
                {
                    effect *= 100;
                    symbol = "%";
                }

                // The "0.##" format keeps at most two decimals and drops trailing zeros.
                return string.Format(base.FormattedDescription, effect.ToString("0.##") + symbol);
            }
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }
}

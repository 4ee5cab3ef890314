/*
 * Holds the game's persistent state as plain [Serializable] classes with public fields, rooted at
 * GameData, which nests lake, player, event, investing, shop, settings, boss and unique-fish
 * sections. The GameData graph is written and read whole by BinaryFormatterSaveLoad, so every
 * class reachable from it must keep [Serializable] for the formatter to accept it. Currency-sized
 * amounts use decimal while timers and multipliers use float. Only InvestingData and PlayerData
 * carry behaviour: a reset of the investing values and a per-perk reset for ascension that reads
 * live perk state through Globals.
 */
using ClickerFishing.Tutorial;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing.Data
{
    /// <summary>
    /// Perk settings for a taps-per-second upgrade: fields above the Data marker describe the perk,
    /// those below hold its progress. No GameData field refers to this class, so it is not part of
    /// the GameData save graph.
    /// </summary>
    [Serializable]
    public class AutorodPerkData
    {
        public string perkName;
        public string description;
        /// <summary>
        /// This is PerkManager.PerkType, a different enum from the PerkBase.PerkType used by
        /// PerkData and PerkButtonData.
        /// </summary>
        public PerkManager.PerkType type;
        public int baseCost;
        public float costMultiplier;
        public float tapsPerSecondIncreasePerUpgrade;
        public float tapsPerSecond;
        public float baseTapsPerSecond;
        public float waterRequirement;
        public float lakeMultiplier;

        // Data
        public decimal currentCost;
        public float currentTapsPerSecond;
        public int currentLevel;
        public bool unlocked;
    }

    [Serializable]
    public class BossData
    {
        /// <summary>
        /// One record per boss type with its catch count and the best rank caught together with
        /// when that catch happened.
        /// </summary>
        [Serializable]
        public class BossDataElement
        {
            public BossEvent.BossType type;

            public int amountCaught;

            public BossEvent.BossRank biggestRankCaught;
            public System.DateTime biggestCatchDate;
        }

        /// <summary>
        /// A plain list, so lookups by boss type are up to the callers and nothing here stops two
        /// elements sharing a type.
        /// </summary>
        public List<BossDataElement> datas;
    }

    /// <summary>
    /// Timers and progress for the recurring events (tapping events, rain and rainbow, boss events,
    /// double-chance boosts and the timed chest), stored in GameData.eventData and written with it.
    /// </summary>
    [Serializable]
    public class EventData
    {
        public int biggestBigFish;

        public float timeUntilNextTappingEvent;
        public float tappingEventProgress;

        public int dailyTappingEventCount;

        public float rainDuration;
        public float rainDurationMax;
        public float rainbowDuration;

        public EventManager.TappingEventType nextEventType;

        public float bossEventDurationRemaining;
        public int bossEventProgress;
        public float timeUntilNextBossEvent;

        public float bossEventTimer;
        public float doubleIncomeTimer;
        public float doubleRareFishChanceTimer;
        public float doubleBaitChanceTimer;
        public float doubleGoldFishChanceTimer;

        public bool bossEventIntroduced;

        public float timedChestTimer;
    }

    /// <summary>
    /// Root of the save file: Global assigns it from SaveManager.Load when a save exists, and
    /// BackgroundManager writes it on autosave and when the app loses focus.
    /// </summary>
    [Serializable]
    public class GameData
    {
        // GAME STATS
        public decimal fish;
        public int goldFish;
        public decimal investment;
        public int lake;
        public int ascensions;
        public float ascensionMultiplier;
        public int landsTransformed;
        public int goldSlotsTransformed;
        /// <summary>
        /// Set to DateTime.Now by BackgroundManager just before it saves on focus loss; it is local
        /// time, not UTC.
        /// </summary>
        public System.DateTime timeAtAppExit;
        public int timeSkipAdsWatched;
        public int rainAdsWatched;
        public bool gameRated;
        public int gameRatedStep;
        public DateTime lastRatePopup;
        public bool starterBundleBought;
        public int starterBundleStep;
        public DateTime lastBundlePopup;

        // TUTORIALS
        public bool termsAccepted;
        public bool crossPromoRewarded;
        public bool playNewTutorial;
        public bool hasWatchedAd;
        public bool hasMaxedAdBonus;
        public TutorialManager.TutorialStateType tutorialState;

        public bool sparklingWaterIntroduced;
        public bool deepWaterIntroduced;
        public bool timeSkipIntroduced;

        // Inner dataclasses
        public LakeData lakeData;
        public PlayerData playerData;
        public EventData eventData;
        public InvestingData investingData;
        public ShopData shopData;
        public SettingsData settingsData;
        public BossData bossData;
        public UniqueFishData uniqueFishData;
    }

    [Serializable]
    public class GridSlotData
    {
        /// <summary>
        /// The slot type is kept both as the enum and as the name string below; nothing in this
        /// class keeps the two in step.
        /// </summary>
        public GridManager.SlotType type;
        public string slotTypeName;
        public int xIndex;
        public int yIndex;
        public bool setToClear;
        public bool readyToBreak;
        public bool hasContraption;
        public ToolData toolData;
        public bool hasWhirlpool;
    }

    /// <summary>
    /// Three risk tracks (low, medium, high) with the same set of fields each: invested and
    /// unlocked flags, decimal values, float multipliers and fluctuation bounds, and a float
    /// history array. One cycle timer and cycle length are shared by all three tracks.
    /// </summary>
    [Serializable]
    public class InvestingData
    {
        // Stock market
        public bool lowRiskInvested;
        public bool mediumRiskInvested;
        public bool highRiskInvested;

        public bool lowRiskTrackUnlocked;
        public bool mediumRiskTrackUnlocked;
        public bool highRiskTrackUnlocked;

        public decimal totalInvestment;

        public float lowRiskMaxReturn;
        public decimal lowRiskInitialValue;
        public decimal lowRiskCurrentValue;
        public float lowRiskMaxMultiplier;
        public float lowRiskFluctuationRangeMin;
        public float lowRiskFluctuationRangeMax;
        public float lowRiskCurrentMultiplier;
        /// <summary>
        /// The history arrays are null in a new instance, and ResetData does not touch them.
        /// </summary>
        public float[] lowRiskHistory;

        public float mediumRiskMaxReturn;
        public decimal mediumRiskInitialValue;
        public decimal mediumRiskCurrentValue;
        public float mediumRiskMaxMultiplier;
        public float mediumRiskFluctuationRangeMin;
        public float mediumRiskFluctuationRangeMax;
        public float mediumRiskCurrentMultiplier;
        public float[] mediumRiskHistory;

        public float highRiskMaxReturn;
        public decimal highRiskInitialValue;
        public decimal highRiskCurrentValue;
        public float highRiskMaxMultiplier;
        public float highRiskFluctuationRangeMin;
        public float highRiskFluctuationRangeMax;
        public float highRiskCurrentMultiplier;
        public float[] highRiskHistory;

        public float investmentCycleTimer;
        public float investmentCycleTime;

        /// <summary>
        /// Leaves every field at its default, so flags are false, numbers zero and the three
        /// history arrays null.
        /// </summary>
        public InvestingData()
        {

        }

        /// <summary>
        /// Clears the invested flags and zeroes every value, multiplier, fluctuation bound, the
        /// cycle timer and the cycle length. The three track-unlocked flags and the history arrays
        /// keep their values, so unlocked tracks stay unlocked after a reset.
        /// </summary>
        public void ResetData()
        {
            lowRiskInvested = false;
            mediumRiskInvested = false;
            highRiskInvested = false;

            totalInvestment = 0;
            lowRiskMaxReturn = 0f;
            lowRiskInitialValue = 0;
            lowRiskCurrentValue = 0;
            lowRiskMaxMultiplier = 0f;
            lowRiskFluctuationRangeMin = 0f;
            lowRiskFluctuationRangeMax = 0f;
            lowRiskCurrentMultiplier = 0f;

            mediumRiskMaxReturn = 0f;
            mediumRiskInitialValue = 0;
            mediumRiskCurrentValue = 0;
            mediumRiskMaxMultiplier = 0f;
            mediumRiskFluctuationRangeMin = 0f;
            mediumRiskFluctuationRangeMax = 0f;
            mediumRiskCurrentMultiplier = 0f;

            highRiskMaxReturn = 0f;
            highRiskInitialValue = 0;
            highRiskCurrentValue = 0;
            highRiskMaxMultiplier = 0f;
            highRiskFluctuationRangeMin = 0f;
            highRiskFluctuationRangeMax = 0f;
            highRiskCurrentMultiplier = 0f;

            investmentCycleTimer = 0f;
            investmentCycleTime = 0f;
        }
    }

    [Serializable]
    public class LakeData
    {
        /// <summary>
        /// Progress on the current lake grid, plus the best lake reached overall and within the
        /// current ascension.
        /// </summary>
        public int removableSlotsLeft;
        public int waterSlots;
        public decimal newWaterSlotPrice;
        public float goldSlotTimer;
        public int highestWaterSlotCount;
        public bool goldSlotClearing;
        public int highestLakeReached;
        public int highestLakeReachedCurrentAscension;
        public List<GridSlotData> gridSlotDatas;
    }

    /// <summary>
    /// Same layout as AutorodPerkData, but the upgrade raises a multiplier and carries a
    /// targetName; fields above DATA are settings, those below are progress.
    /// </summary>
    [Serializable]
    public class MultiplierPerkData
    {
        public string perkName;
        public string description;
        public PerkManager.PerkType type;
        public string targetName;
        public int baseCost;
        public float costMultiplier;
        public float baseMultiplier;
        public float multiplierIncreasePerUpgrade;
        public float waterRequirement;
        public float lakeMultiplier;

        // DATA
        public decimal currentCost;
        public float currentMultiplier;
        public bool unlocked;
        public int currentLevel;
    }

    [Serializable]
    public class PerkButtonData
    {
        public string name;
        public PerkBase.PerkType type;

        // All data
        public bool unlocked;
        public bool visible;
        public bool introduced;
    }

    [Serializable]
    public class PerkData
    {
        /// <summary>
        /// Saved progress of one player perk; PlayerData.PerkAscensionReset rewrites every field
        /// except type from the live perk.
        /// </summary>
        public PerkBase.PerkType type;
        public int currentLevel;
        public bool unlocked;
        public int adBonusCount;
        public int chestBonusCount;
    }

    [Serializable]
    public class PlayerData
    {
        // Colors
        public float[] hatColor;
        public float[] moustacheColor;
        public float[] shirtColor;
        public float[] pantsColor;

        public List<PerkData> perkDatas;

        public List<PerkButtonData> perkButtonDatas;

        /// <summary>
        /// For every saved perk, looks up the live perk of the same type in
        /// Globals.Instance.Player.PerkManager, zeroes the saved level and copies the live perk's
        /// unlocked flag and ad and chest bonus counts. It needs Globals, the player and perkDatas
        /// to be set and a live perk for each saved type; otherwise the loop throws a
        /// NullReferenceException.
        /// </summary>
        public void PerkAscensionReset()
        {
            foreach (PerkData perkData in perkDatas)
            {
                PerkBase perk = Systems.Globals.Instance.Player.PerkManager.GetPlayerPerkByType(perkData.type);
                perkData.currentLevel = 0;
                // Unlock state and bonus counts are copied rather than cleared, so they carry over
                // an ascension while the level does not.
                perkData.unlocked = perk.Unlocked;
                perkData.adBonusCount = perk.AdBonusCount;
                perkData.chestBonusCount = perk.ChestBonusCount;
            }
        }
    }

    [Serializable]
    public class SettingsData
    {
        public bool soundMuted;
        public bool musicMuted;
    }

    /// <summary>
    /// Shop counters and the gold fish bowl's contents and multiplier.
    /// </summary>
    [Serializable]
    public class ShopData
    {
        public int goldFishInBowl;
        public float bowlMultiplier;
        public int inAppPurchases;
        public int fishBowlPurchases;
        public int bypassTimerPurchases;
    }

    /// <summary>
    /// Saved state of the tool held by a GridSlotData, including its level, costs and contraption
    /// direction.
    /// </summary>
    [Serializable]
    public class ToolData
    {
        public ToolBase.Tool toolType;
        public string toolName;
        public int currentLevel;
        public decimal lastUpgradeCost;

        // Contraption data
        public ContraptionBase.Direction direction;
        public string contraptionName;

        public string statIconName;

        public decimal currentCost;

        // Old stuff
        public int oldCurrentLevel;
        public decimal oldLastUpgradeCost;
    }

    [Serializable]
    public class UniqueFishData
    {
        /// <summary>
        /// One catch counter per unique fish type; as with BossData, the list does not enforce one
        /// entry per type.
        /// </summary>
        [Serializable]
        public class UniqueFishDataElement
        {
            public UniqueFishManager.UniqueFishType type;

            public int amountCaught;
        }

        public List<UniqueFishDataElement> datas;
    }
}

/*
 * ScriptableObject assets holding per-type config lists set in the Unity inspector. BossConfigs
 * and the two unique fish assets hold sprites, text keys and chances looked up by type.
 * BossEventConfigs holds the gameplay numbers that BossEvent.Setup scans for itself. Each
 * GetConfigByType scans its list in order and returns the first match; when none matches, it logs
 * an error and returns a default struct.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing
{
    [CreateAssetMenu(fileName = "BossConfigs", menuName = "Create/BossConfigs", order = -1)]
    public class BossConfigs : ScriptableObject
    {
        [Serializable]
        public struct BossConfig
        {
            public string name;
            public BossEvent.BossType type;
            public Sprite sprite;
            public string nameKey;
            public string descriptionKey;
            public string locationKey;
            public string[] sizes;
        }

        public List<BossConfig> list;

        /// <summary>
        /// The first match wins; if none matches, the returned default has type Null, a null sprite
        /// and null strings.
        /// </summary>
        public BossConfig GetConfigByType(BossEvent.BossType type)
        {
            foreach (var config in list)
            {
                if (config.type == type)
                    return config;
            }

            Debug.LogError("BossConfigs: No config with type: " + type + " found!");
            return new BossConfig();
        }
    }

    [CreateAssetMenu(fileName = "BossEventConfigs", menuName = "Assets/Create/BossEventConfigs", order = -1)]
    public class BossEventConfigs : ScriptableObject
    {
        [Serializable]
        public struct BossEventConfig
        {
            public string name;
            public BossEvent.BossType type;
            public float duration;
            public int baitRequirement;
            public float baitGainRate;
            public int goldFishReward;
            public float rainReward;
        }

        /// <summary>
        /// BossEvent.Setup takes the last entry for a type, unlike the lookups here, which take the
        /// first.
        /// </summary>
        public List<BossEventConfig> list;
    }

    [CreateAssetMenu(fileName = "ChestConfigs", menuName = "ChestConfigs", order = -1)]
    public class ChestConfigs : ScriptableObject
    {
    }

    [CreateAssetMenu(fileName = "UniqueFishConfigs", menuName = "UniqueFishConfigs", order = -1)]
    public class UniqueFishConfigs : ScriptableObject
    {
        [Serializable]
        public struct UniqueFishConfig
        {
            public string name;
            public UniqueFishManager.UniqueFishType type;
            public float baseChance;
        }

        public List<UniqueFishConfig> configs;
        public UniqueFishConfig GetConfigByType(UniqueFishManager.UniqueFishType type)
        {
            foreach (var config in configs)
            {
                if (config.type == type)
                    return config;
            }

            Debug.LogError("Config of type: " + type + " not found.");
            return new UniqueFishConfig();
        }
    }

    [CreateAssetMenu(fileName = "UniqueFishUIConfigs", menuName = "UniqueFishUIConfigs", order = -1)]
    public class UniqueFishUIConfigs : ScriptableObject
    {
        [Serializable]
        public struct UniqueFishUIConfig
        {
            public string name;
            public UniqueFishManager.UniqueFishType type;
            public Sprite sprite;
            public string nameKey;
            public string descriptionKey;
            public string locationKey;
        }

        public List<UniqueFishUIConfig> configs;
        public UniqueFishUIConfig GetConfigByType(UniqueFishManager.UniqueFishType type)
        {
            foreach(var config in configs)
            {
                if (config.type == type)
                    return config;
            }

            Debug.LogError("UniqueFishUIConfigs: No config of type: " + type + " found!");
            return new UniqueFishUIConfig();
        }
    }
}

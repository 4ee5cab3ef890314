/*
 * Handles the rare fish of the current lake. LevelChanged picks the lake's unique fish config and
 * sets the catch chance from how many have been caught. UniqueFishTap rolls against that chance on
 * each call, and UniqueFishCaught plays the catch effects, pays a fixed reward and records the
 * catch. Each recorded catch raises the chance by rateIncreasePerCatch up to rateSoftCap, and
 * counts live in the game data's uniqueFishData list.
 */
using ClickerFishing.Audio;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System.Collections;
using TMPro;
using UnityEngine;

namespace ClickerFishing
{
    public class UniqueFishManager : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Chance = min(baseChance + rateIncreasePerCatch × caught, rateSoftCap); e.g. a base of
        /// 0.01 after 5 catches gives 0.0105, and the 0.05 cap applies once the sum reaches it.
        /// </summary>
        public float rateIncreasePerCatch = 0.0001f;
        public float rateSoftCap = 0.05f;
        #endregion

        #region SerializeField Variables
        public UniqueFishConfigs uniqueFishConfigs;
        public FishEffect effectPrefab;
        public Transform effectSpawnPoint;

        private UniqueFishConfigs.UniqueFishConfig _currentConfig;
        private float _uniqueFishChance;
        #endregion

        #region Get/ Set Properties
        public bool CurrentFishCaught { get; private set; }
        #endregion

        #region Enums
        public enum UniqueFishType { Null, MarbleTrout, NorthernPike, Zander, ArcticChar, Tambaqui, ElectricEel, Jacunda, GiantTrevally, Barracuda, Dorado, YellowfinTuna, BlueMarlin }
        #endregion
        /// <summary>
        /// Sets up the config and chance for the lake stored in the current game data.
        /// </summary>
        void Start()
        {
            LevelChanged(Systems.Global.Instance.CurrentGameData.lake);
        }

        public IEnumerator TestCatch()
        {
            int tries = 0;
            // Counts the frames that pass until a roll succeeds; the successful roll grants its
            // reward and is recorded like any other catch, and the count is logged as an error.
            while (!UniqueFishTap())
            {
                tries++;
                yield return null;
            }
            Debug.LogError("Tries: " + tries);
        }

        public bool UniqueFishTap()
        {
            // Random.Range with floats includes both ends, so the roll lies in [0, 1].
            float catchChance = UnityEngine.Random.Range(0f, 1f);

            // Scaled by the SecretLure effect, which is 0 if that perk is absent; e.g. 0.02 × 1.5
            // = 0.03, doubled to 0.06 by the bonus, gives about a 6% catch per tap.
            float uniqueChance = _uniqueFishChance * Systems.Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.SecretLure);

            // If the Double Rare Spawns bonus is active, double the chance for rare fish to spawn.
            if (Systems.Globals.Instance.GameManager.DoubleRareFishChance)
            {
                uniqueChance *= 2f;
            }

            if (catchChance <= uniqueChance)
            {
                UniqueFishCaught();
                return true;
            }

            return false;
        }

        public void UniqueFishCaught()
        {
			AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			source.gameObject.SetActive(true);

			Systems.Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.PerkMaxed, false);

            FishEffect fishEffect = Instantiate(effectPrefab, effectSpawnPoint.position, Quaternion.identity);
            fishEffect.Init(_currentConfig.type);
            fishEffect.Play(UI.UIManager.Instance.fishCollectedText.transform, 1.5f, 0.2f);

            // The reward is added before SaveRewards raises the count; the gallery update runs
            // after it, once a first catch has been appended to the data list.
            Systems.Globals.Instance.GameManager.AddFish(CalculateReward());

            SaveRewards();
            UI.UIManager.Instance.uniqueFishGallery.UpdateElement(_currentConfig.type);
        }

        public void LevelChanged(int level)
        {
            // Levels are 1-based: level 1 reads lakes[0].
            var lake = Systems.Globals.Instance.LevelManager.configs.lakes[level - 1];
            _currentConfig = uniqueFishConfigs.GetConfigByType(lake.uniqueFish);

            int amountCaught = 0;
            // Try to find an existing entry
            if (Global.Instance.CurrentGameData.uniqueFishData != null)
            {
                // No break, so if several entries share the type the last one's count is used;
                // with no uniqueFishData the count stays 0.
                foreach (var data in Global.Instance.CurrentGameData.uniqueFishData.datas)
                {
                    if (data.type == _currentConfig.type)
                    {
                        amountCaught = data.amountCaught;
                    }
                }
            }
            CurrentFishCaught = amountCaught > 0;

            // Calcualte current chance
            _uniqueFishChance = Mathf.Min(_currentConfig.baseChance + rateIncreasePerCatch * amountCaught, rateSoftCap);
        }

        private void SaveRewards()
        {
            // Try to find an existing entry
            var existingElement = new UniqueFishData.UniqueFishDataElement();
            var data = Systems.Global.Instance.CurrentGameData.uniqueFishData;
            foreach (var e in data.datas)
            {
                if (e.type == _currentConfig.type)
                {
                    existingElement = e;
                    break;
                }
            }

            // An element whose type is Null counts as no match; a first catch fills in the new
            // element, appends it and lights the gallery notification.
            if (existingElement.type != UniqueFishType.Null)
            {
                existingElement.amountCaught++;
            }
            else
            {
                existingElement.type = _currentConfig.type;
                existingElement.amountCaught = 1;
                Global.Instance.CurrentGameData.uniqueFishData.datas.Add(existingElement);

                UIManager.Instance.uniqueFishGallery.EnableNotification(_currentConfig.type);
            }
            CurrentFishCaught = existingElement.amountCaught > 0;

            // Calcualte new chance
            _uniqueFishChance = Mathf.Min(_currentConfig.baseChance + rateIncreasePerCatch * existingElement.amountCaught, rateSoftCap);
        }

        private decimal CalculateReward()
        {
            decimal reward = decimal.Zero;

            #region Store Rewards
            // Rewards grow tenfold per fish type in enum order, from 100 for MarbleTrout to 10^13
            // for BlueMarlin; any other type, Null included, yields 0.
            switch (_currentConfig.type)
            {
                case UniqueFishType.MarbleTrout:
                    reward = 100m;
                    return reward;
                case UniqueFishType.NorthernPike:
                    reward = 1000m;
                    return reward;
                case UniqueFishType.Zander:
                    reward = 10000m;
                    return reward;
                case UniqueFishType.ArcticChar:
                    reward = 100000m;
                    return reward;
                case UniqueFishType.Tambaqui:
                    reward = 1000000m;
                    return reward;
                case UniqueFishType.ElectricEel:
                    reward = 10000000m;
                    return reward;
                case UniqueFishType.Jacunda:
                    reward = 100000000m;
                    return reward;
                case UniqueFishType.GiantTrevally:
                    reward = 1000000000m;
                    return reward;
                case UniqueFishType.Barracuda:
                    reward = 10000000000;
                    return reward;
                case UniqueFishType.Dorado:
                    reward = 100000000000;
                    return reward;
                case UniqueFishType.YellowfinTuna:
                    reward = 1000000000000;
                    return reward;
                case UniqueFishType.BlueMarlin:
                    reward = 10000000000000;
                    return reward;
            }
            #endregion

            return reward;
        }

        public int GetTotalUniqueFishCount()
        {
            int fishCaught = 0;
            var dataList = Global.Instance.CurrentGameData.uniqueFishData.datas;
            // Counts distinct fish types with at least one catch, not total catches: entries of 3
            // and 1 give 2.
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].amountCaught > 0)
                {
                    fishCaught += 1;
                }
            }

            return fishCaught;
        }
    }
}

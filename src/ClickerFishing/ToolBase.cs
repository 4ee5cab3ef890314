/*
 * Serializable base for tools placed on grid slots: it holds a tool's preset fields and its
 * runtime level, cost and state, and subclasses override the empty pricing and multiplier hooks. A
 * tool moves between Normal, Boosted and Deactivated through Activate, Deactivate and UpdateStats.
 * Upgrade charges the player, raises the level and stashes the result back into its slot, so _slot
 * must be set before upgrading.
 */
using ClickerFishing.Audio;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using System;
using UnityEngine;
using Globals = ClickerFishing.Systems.Globals;

namespace ClickerFishing
{
    [System.Serializable]
    public class ToolBase
    {
        #region Variables

        #region Public
        public string toolName;
        public string toolNameKey;
        public string description;
        public string descriptionKey;
        public Tool toolType;
        public Sprite icon;
        public SlotsAllowed slotsAllowed;

        public int baseCost;
        public float costMultiplier;
        public float lakeRequirement;

        #endregion

        #region Protected
        /// <summary>
        /// Own purchased level; _activeLevel is the level after slot boosts, and a gap between them
        /// marks the tool Boosted.
        /// </summary>
        protected int _currentLevel;
        protected int _activeLevel;
        protected decimal _currentCost;
        protected decimal _lastUpgradeCost;

        protected bool _isActive;
        protected GridSlot _slot;
        protected State _state;

        protected int _tierMultiplier = 1;

        #endregion

        #region Enums
        public enum SlotsAllowed { Null, Shallow, Deep, Both }
        public enum State { Null, Normal, Boosted, Deactivated }
        public enum Tool { Null, FishHook, FishTrap, FishNet, FishVacuum, Amplifier, Humidifier }
        #endregion

        #region Computed Properties

        public State CurrentState { get { return _state; } set { _state = value; } }
        public GridSlot Slot { get { return _slot; } set { _slot = value; } }
        public int CurrentLevel { get { return _currentLevel; } set { _currentLevel = value; } }
        public int ActiveLevel { get { return _activeLevel; } }
        public decimal CurrentCost { get { return _currentCost; } set { _currentCost = value; } }
        public decimal LastUpgradeCost { get { return _lastUpgradeCost; } set { _lastUpgradeCost = value; } }

        public bool IsActive { get { return _isActive; } }
        public virtual string FormattedDescription
        {
            get
            {
                string formattedDesc = string.Format("<material=\"contraptionInfo\">{0}</material>", Language.Get(descriptionKey));

                return formattedDesc;
            }
        }

        #endregion

        #endregion

        #region Methods
        public virtual void Activate()
        {
            _isActive = true;
            _state = State.Normal;
        }

        public virtual void Deactivate()
        {
            _isActive = false;
            _state = State.Deactivated;
        }

        public virtual void Upgrade(int upgradeCount)
        {
            // GetUpgradeCost is zero in this class, so the charge depends on the subclass
            // override.
            Systems.Globals.Instance.GameManager.DecreaseFishCollected(GetUpgradeCost(upgradeCount));
            _currentLevel += upgradeCount;
            // Records the price of the level just reached through GetCostByLevel(level − 1); e.g.
            // after upgrading to 5 it stores GetCostByLevel(4).
            _lastUpgradeCost = GetCostByLevel(_currentLevel - 1);

            _slot.StashToolData(this);
        }

        /// <summary>
        /// Calculate the amount by which the performance of a tackle will be increased by.
        /// </summary>
        /// <returns>Multiplier</returns>
        public virtual int CalculateTierMultiplier()
        {
            int tierMultiplier = 1;
            // Adds one tier per full ten levels: level 9 gives 1, and level 25 passes i = 10 and
            // 20, stops at 30 and gives 3. A whirlpool slot adds one more, making 4, so Slot must
            // be set.
            for (int i = 10; _currentLevel >= i; i += 10)
            {
                tierMultiplier++;
            }

            // If on a Whirlpool increase the tier by 1 extra.
            if (Slot.hasWhirlpool)
            {
                tierMultiplier++;
            }

            return tierMultiplier;
        }

        public virtual void Destroy()
        {
            Deactivate();
        }

        /// <summary>
        /// Resets a non-deactivated tool to Normal, then marks it Boosted whenever an outside boost
        /// lifts the active level above its own level; a deactivated tool stays Deactivated.
        /// </summary>
        public virtual void UpdateStats()
        {
            // Set the tackle state to be boosted or normal
            if (_state != State.Deactivated)
                _state = State.Normal;

            if (_state != State.Deactivated && _currentLevel < _activeLevel)
            {
                _state = State.Boosted;
            }
        }

        public virtual void AddMultipliers()
        {

        }

        public virtual void CalculateNewPrice()
        {

        }

        public virtual decimal GetCostByLevel(int level)
        {
            return decimal.Zero;
        }

        public virtual decimal GetUpgradeCost(int upgradeCount)
        {
            return decimal.Zero;
        }

        public virtual int GetMaxUpgradeCount()
        {
            // Starts from the current cost as one upgrade and keeps adding the next level's cost
            // while the running total fits within the fish collected. Trace: 100 fish, current
            // cost 30, next costs 40 and 50; 30 + 40 = 70 fits, giving count 2, and 70 + 50 = 120
            // does not, so the result is 2. It is never below 1, even when the first upgrade is
            // unaffordable.
            decimal totalCost = this._currentCost;
            int upgradeCount = 1;

            try
            {
                while (totalCost < Systems.Globals.Instance.GameManager.GetFishCollected())
                {
                    totalCost += GetCostByLevel(_currentLevel + upgradeCount);

                    if (totalCost <= Systems.Globals.Instance.GameManager.GetFishCollected())
                    {
                        upgradeCount++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (OverflowException e)
            {
                Debug.LogWarning("FishingTackle: " + e.Message);
                // On overflow the count reached so far is kept, with a floor of 1.
                upgradeCount = Mathf.Max(1, upgradeCount);
            }

            return upgradeCount;
        }

        public virtual void Selected()
        {
            // Takes an audio source from the pool and activates it before playing the select
            // sound.
            var source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Systems.Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolSelect, false);
        }

        public virtual void Deselected()
        {

        }

        public virtual void Load(ToolData data)
        {
            // Restores only level and last upgrade cost; active level, state and current cost are
            // left to later calls.
            _currentLevel = data.currentLevel;
            _lastUpgradeCost = data.lastUpgradeCost;
        }
        #endregion
    }
}

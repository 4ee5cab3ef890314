/*
 * Base for grid contraptions that push a level boost onto other slots. Activate gathers the target
 * slots into _gridsInRange from the direction and the two ranges. Subclasses walk that list in
 * UpdateStats to subtract and re-add their boost, so Activate must run before any stats update.
 * AddMultipliers scales the boost by a perk, the slot multiplier and the tier. The cost methods
 * price levels on a geometric curve with a perk factor and return -1 when the decimal math
 * overflows.
 */
using System.Collections.Generic;
using UnityEngine;
using ClickerFishing.Systems;
using System;

namespace ClickerFishing
{
    [Serializable]
    public class ContraptionBase : ToolBase
    {
        #region Enum

        /// <summary>
        /// Null leaves the range empty in Activate; AllDirections covers the four straight lines as
        /// a cross, and Global takes every slot on the grid.
        /// </summary>
        public enum Direction
        {
            Null,
            Up,
            Right,
            Down,
            Left,
            AllDirections,
            Global
        }

        #endregion

        #region Variables

        /// <summary>
        /// Boost per active level; subclasses multiply it by _activeLevel in UpdateStats.
        /// </summary>
        public int baseLevelBoost;
        public int levelBoostChange;

        public Direction direction;

        /// <summary>
        /// Reach in slots counted outward from the contraption's own slot; vertical is used by Up
        /// and Down, horizontal by Left and Right.
        /// </summary>
        public int verticalRange;
        public int horizontalRange;

        /// <summary>
        /// Boost currently applied to the slots in range, kept so UpdateStats can subtract exactly
        /// what it added last time.
        /// </summary>
        protected int _currentLevelBoost;

        #endregion

        #region Private References

        protected GridManager _gridManager;
        /// <summary>
        /// Rebuilt on every Activate; the contraption's own slot is only included under Global,
        /// because the directional walks start one step away.
        /// </summary>
        protected List<GridSlot> _gridsInRange;

        #endregion

        #region Properties

        public int CurrentLevelBoost { get { return _currentLevelBoost; } }

        public override string FormattedDescription
        {
            // Two-pass format: the first pass wraps the base text's {0} and {1} in ContraptionStat
            // material tags and keeps the placeholders, and the second fills them with the boost
            // and the range. Left and Right report horizontalRange; every other direction,
            // including AllDirections and Global, reports verticalRange.
            get
            {
                // stat 0 is the level boost
                // stat 1 is the range in the contraption's direction

                string baseDescription = string.Format(base.FormattedDescription, "<material=\"ContraptionStat\">{0}</material>", "<material=\"ContraptionStat\">{1}</material>");

                string correctedDescription = string.Format(baseDescription, _currentLevelBoost.ToString(), (direction == Direction.Left || direction == Direction.Right ? horizontalRange : verticalRange).ToString());

                return correctedDescription;
            }
        }

        #endregion

        #region public override Methods

        public override void Activate()
        {
            if (_gridManager == null)
            {
                _gridManager = Globals.Instance.GridManager;
            }

            // A fresh list each time, so reactivating after a direction change drops the old
            // targets.
            _gridsInRange = new List<GridSlot>();

            switch (direction)
            {
                case Direction.Up:
                    CheckUp();
                    break;
                case Direction.Right:
                    CheckRight();
                    break;
                case Direction.Down:
                    CheckDown();
                    break;
                case Direction.Left:
                    CheckLeft();
                    break;
                case Direction.AllDirections:
                    CheckUp();
                    CheckDown();
                    CheckLeft();
                    CheckRight();
                    break;
                case Direction.Global:
                    // add every slot on the grid

                    GridSlot slot;
                    GridSlot[,] slots = _gridManager.slots;

                    // Dimension 0 is x and dimension 1 is y, matching the slots[x, y] indexing in
                    // the directional walks.
                    int width = slots.GetLength(0);
                    int height = slots.GetLength(1);

                    for (int x = 0; x < width; x++)
                    {
                        for (int y = 0; y < height; y++)
                        {
                            slot = slots[x, y];
                            _gridsInRange.Add(slot);
                        }
                    }
                    break;
                default:
                    break;
            }

            base.Activate();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void UpdateStats()
        {
            base.UpdateStats();
        }

        public override void AddMultipliers()
        {
            // Each step rounds to an int before the next. Example: boost 6 with perk 1.2 gives
            // 7.2, rounded to 7; a slot multiplier of 2 gives 14, and a tier multiplier of 3 gives
            // 42.
            _currentLevelBoost = Mathf.RoundToInt(_currentLevelBoost * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishOiledMachine)); // perk multiplier

            _currentLevelBoost = Mathf.RoundToInt(_currentLevelBoost * _slot.slotMultiplier);

            _currentLevelBoost *= CalculateTierMultiplier();

            base.AddMultipliers();
        }

        /// <summary>
        /// Keeps whatever _activeLevel already holds; Amplifier and FishVacuum override it to
        /// compute the level.
        /// </summary>
        protected virtual int GetActiveLevel()
        {
            return _activeLevel;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Up walks toward lower yIndex and stops adding at row 0; step i is i slots away from the
        /// contraption.
        /// </summary>
        private void CheckUp()
        {
            for (int i = 1; i <= verticalRange; i++)
            {
                try
                {
                    if (_slot.yIndex - i >= 0)
                    {
                        _gridsInRange.Add(_gridManager.slots[_slot.xIndex, _slot.yIndex - i]);
                    }
                }
                catch (IndexOutOfRangeException e)
                {
                    // An out-of-range index is logged and the walk continues with the next step
                    // instead of aborting Activate.
                    UnityEngine.Debug.Log(e.Message);
                }

            }
        }

        /// <summary>
        /// Down walks toward higher yIndex and only adds slots below gridHeight.
        /// </summary>
        private void CheckDown()
        {
            for (int i = 1; i <= verticalRange; i++)
            {
                try
                {
                    if (_slot.yIndex + i < _gridManager.gridHeight)
                    {
                        _gridsInRange.Add(_gridManager.slots[_slot.xIndex, _slot.yIndex + i]);
                    }
                }
                catch (IndexOutOfRangeException e)
                {
                    UnityEngine.Debug.Log(e.Message);
                }

            }
        }

        /// <summary>
        /// Left walks toward lower xIndex and only adds slots at column 0 or above.
        /// </summary>
        private void CheckLeft()
        {
            for (int i = 1; i <= horizontalRange; i++)
            {
                try
                {
                    if (_slot.xIndex - i >= 0)
                    {
                        _gridsInRange.Add(_gridManager.slots[_slot.xIndex - i, _slot.yIndex]);
                    }
                }
                catch (IndexOutOfRangeException e)
                {
                    UnityEngine.Debug.Log(e.Message);
                }
            }
        }
        /// <summary>
        /// Right walks toward higher xIndex and only adds slots below gridWidth.
        /// </summary>
        private void CheckRight()
        {
            for (int i = 1; i <= horizontalRange; i++)
            {
                try
                {

                    if (_slot.xIndex + i < _gridManager.gridWidth)
                    {
                        _gridsInRange.Add(_gridManager.slots[_slot.xIndex + i, _slot.yIndex]);
                    }
                }
                catch (IndexOutOfRangeException e)
                {
                    UnityEngine.Debug.Log(e.Message);
                }
            }
        }

        /// <summary>
        /// UpdateStats runs after base.Upgrade so the boost and the price use the new level.
        /// </summary>
        public override void Upgrade(int upgradeCount)
        {
            base.Upgrade(upgradeCount);

            UpdateStats();
        }

        /// <summary>
        /// The base price is replaced: cost = ceiling(baseCost × costMultiplier^level × SharkTank
        /// multiplier). Example: baseCost 10, costMultiplier 1.15, level 2 and multiplier 1 give
        /// 13.225, charged as 14.
        /// </summary>
        public override void CalculateNewPrice()
        {
            base.CalculateNewPrice();

            try
            {
                _currentCost = decimal.Ceiling(((decimal)baseCost * (decimal)(Mathf.Pow(costMultiplier, _currentLevel) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.SharkTank))));

            }
            catch (OverflowException e)
            {
                UnityEngine.Debug.LogWarning("Contraption: " + e.Message);
                // -1 marks a price too large for decimal, such as when the float power reaches
                // infinity.
                _currentCost = -1;
            }
        }

        /// <summary>
        /// Same formula as CalculateNewPrice for any level, without changing _currentCost.
        /// </summary>
        public override decimal GetCostByLevel(int level)
        {
            try
            {
                return decimal.Ceiling(((decimal)baseCost * (decimal)(Mathf.Pow(costMultiplier, level) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.SharkTank))));
            }
            catch (OverflowException e)
            {
                UnityEngine.Debug.LogWarning("Contraption: " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Sums the price of each level from _currentLevel up to _currentLevel + upgradeCount - 1.
        /// Continuing the example from level 2, two upgrades cost 14 + 16 = 30; an upgradeCount of
        /// 0 or less returns 0, and any overflow makes the whole total -1.
        /// </summary>
        public override decimal GetUpgradeCost(int upgradeCount)
        {
            decimal cost = 0;

            try
            {
                for (int i = 0; i < upgradeCount; i++)
                {
                    cost += decimal.Ceiling(((decimal)baseCost * (decimal)(Mathf.Pow(costMultiplier, _currentLevel + i) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.SharkTank))));
                }
            }
            catch (OverflowException e)
            {
                UnityEngine.Debug.LogWarning("Contraption: " + e.Message);
                cost = -1;
            }

            return cost;
        }


        #endregion
    }
}

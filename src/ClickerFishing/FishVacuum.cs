/*
 * FishVacuum is a rotatable contraption that adds its level boost to slotTackleLevelBoost on the
 * slots in its range, and FishingTackleBase adds that to each tackle's active level. Its own
 * active level includes the amplifier boost stored on its slot. UpdateStats takes the previous
 * boost off, recomputes it, adds it back and refreshes every tackle in range. RotateClicked turns
 * the direction a quarter clockwise, moves the boost to the new range and writes the direction
 * into the saved lake data. RotateEffect keeps the pooled effect pointing the same way.
 */
using UnityEngine;
using ClickerFishing.Systems;
using System;

namespace ClickerFishing
{
    [Serializable]
    public class FishVacuum : ContraptionBase
    {
        #region Constructors

        public FishVacuum() { }

        public FishVacuum(ContraptionBase toolInfo)
        {
            baseLevelBoost = toolInfo.baseLevelBoost;
            levelBoostChange = toolInfo.levelBoostChange;

            direction = toolInfo.direction;

            verticalRange = toolInfo.verticalRange;
            horizontalRange = toolInfo.horizontalRange;
        }

        #endregion

        #region Override Methods

        public override void Activate()
        {
            base.Activate();

            // The effect is turned after the range is built so a visible effect matches the
            // current direction; nothing happens if no effect is shown.
            RotateEffect();
        }

        public override void Selected()
        {
            base.Selected();

            // The pooled effect is placed on the vacuum's own slot, and RotateEffect below turns
            // it to the current direction.
            Slot.VisualEffect = Globals.Instance.Pools.ToolEffectPool.GetEffectByType(toolType);
            Slot.VisualEffect.transform.position = Slot.transform.position;
            Slot.VisualEffect.gameObject.SetActive(true);

            RotateEffect();
        }

        public override void Deselected()
        {
            base.Deselected();

            Globals.Instance.Pools.ToolEffectPool.ReturnObjectToPool(Slot.VisualEffect);
        }

        /// <summary>
        /// Same withdraw, recompute and re-add pattern as Amplifier, but on slotTackleLevelBoost,
        /// so each tackle in range is updated twice: once without this boost and once with the new
        /// value.
        /// </summary>
        public override void UpdateStats()
        {
            foreach (GridSlot slot in _gridsInRange)
            {
                slot.slotTackleLevelBoost -= Mathf.RoundToInt(_currentLevelBoost);

                if ((slot.tool != null) && slot.tool is FishingTackleBase)
                {
                    slot.tool.UpdateStats();
                }
            }

            if (_state == State.Deactivated)
            {
                _activeLevel = 0; // an inactive vacuum has no levels
            }
            else
            {
                GetActiveLevel();
            }

            _currentLevelBoost = baseLevelBoost * _activeLevel; // base boost times our level

            AddMultipliers();
            CalculateNewPrice();

            foreach (GridSlot slot in _gridsInRange)
            {
                slot.slotTackleLevelBoost += Mathf.RoundToInt(_currentLevelBoost);

                if ((slot.tool != null) && slot.tool is FishingTackleBase)
                {
                    slot.tool.UpdateStats();
                }
            }

            base.UpdateStats();
        }

        public override void AddMultipliers()
        {
            _currentLevelBoost = Mathf.RoundToInt(_currentLevelBoost * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.SuctionScientist)); // perk multiplier

            base.AddMultipliers();
        }

        protected override int GetActiveLevel()
        {
            // Example: own level 3 with an amplifier boost of 4 on its slot gives active level 7,
            // so baseLevelBoost 2 yields 14 before multipliers.
            _activeLevel = _currentLevel + _slot.slotContraptionLevelBoost;
            return _activeLevel;
        }

        #endregion

        #region Public Methods

        public void RotateClicked()
        {
            // The first UpdateStats runs while _gridsInRange still holds the old range, so the
            // boost is taken off the slots that had it. Rotate and Activate then rebuild the range
            // for the new direction before the second UpdateStats adds the boost there. Rotating
            // first would leave the boost on the old slots.
            Deactivate();
            UpdateStats();
            Rotate();
            Activate();
            UpdateStats();

            // The saved entry matching this slot's coordinates gets the new direction so a reload
            // restores it.
            foreach (Data.GridSlotData slotData in Global.Instance.CurrentGameData.lakeData.gridSlotDatas)
            {
                if (slotData.xIndex == _slot.xIndex && slotData.yIndex == _slot.yIndex)
                {
                    slotData.toolData.direction = this.direction;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Turns clockwise Up, Right, Down, Left; Null, AllDirections and Global are left
        /// unchanged.
        /// </summary>
        private void Rotate()
        {
            if (direction == Direction.Up)
            {
                direction = Direction.Right;
            }
            else if (direction == Direction.Right)
            {
                direction = Direction.Down;
            }
            else if (direction == Direction.Down)
            {
                direction = Direction.Left;
            }
            else if (direction == Direction.Left)
            {
                direction = Direction.Up;
            }
        }

        /// <summary>
        /// Rotate the visual effect for this contraption
        /// </summary>
        private void RotateEffect()
        {
            if (_slot.VisualEffect == null)
            {
                return;
            }

            // Angles are about z with clockwise negative: Up 0, Right -90, Down -180, Left 90; any
            // other direction keeps the current rotation.
            if (direction == Direction.Right)
            {
                _slot.VisualEffect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
            }
            else if (direction == Direction.Down)
            {
                _slot.VisualEffect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -180));
            }
            else if (direction == Direction.Left)
            {
                _slot.VisualEffect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
            }
            else if (direction == Direction.Up)
            {
                _slot.VisualEffect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
        }

        public override void Load(Data.ToolData data)
        {
            // Direction is restored before base.Load so anything base.Load triggers already sees
            // the saved direction.
            direction = data.direction;
            base.Load(data);
        }

        #endregion
    }
}

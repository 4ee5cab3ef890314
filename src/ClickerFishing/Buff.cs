/*
 * Base for timed buffs. Init caches the player and event manager, and Activate marks the buff
 * active and adds the given duration to any time left, so repeated activations stack. Deactivate
 * clears both the flag and the remaining time, and ReduceDuration takes time off without going
 * below zero.
 */
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public abstract class Buff : MonoBehaviour
    {
        public EventManager.EventType type;
        public bool IsActive { get; protected set; }

        public float baseDuration;
        public float fishMultiplier;
        public float chanceIncreasePerAction;

        public float durationLeft;

        protected Player _player;
        protected EventManager eventManager;

        public virtual void Init()
        {
            _player = Globals.Instance.Player;
            eventManager = Globals.Instance.EventManager;
        }

        /// <summary>
        /// Uses baseDuration; noStartingSound is passed through unused here.
        /// </summary>
        public virtual void Activate(bool noStartingSound = false)
        {
            Activate(baseDuration, noStartingSound);
        }

        public virtual void Activate(float duration, bool noStartingSound = false)
        {
            if (!IsActive)
            {
                IsActive = true;
                durationLeft += duration;
            }
            else
            {
                durationLeft += duration;
            }
        }

        public virtual void Deactivate()
        {
            IsActive = false;
            durationLeft = 0f;
        }

        public float GetDurationLeft()
        {
            return durationLeft;
        }

        public void ReduceDuration(float seconds)
        {
            durationLeft = Mathf.Max(durationLeft - seconds, 0f);
        }
    }
}

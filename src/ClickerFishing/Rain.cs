/*
 * Runs the timed rain buff. Activating with a positive duration sets the rain fish multiplier from
 * the RainHat perk. If rain was not already running, it also switches the rain audio, spawns the
 * current lake's rain prefab, and highlights and pulses the HUD fish-per-second text. Update
 * counts the remaining time down every frame, mirrors it into the saved event data and deactivates
 * at zero. Deactivating stops the rain sounds, removes the particles, zeroes the multiplier and
 * restores the text material. EventStatusChangedEvent reports the active state after each timed
 * activation and each deactivation.
 */
using System.Collections.Generic;
using UnityEngine;
using ClickerFishing.Audio;
using ClickerFishing.UI;
using ClickerFishing.Systems;
using DG.Tweening;
using TMPro;

namespace ClickerFishing
{
    public class Rain : Buff
    {
        public delegate void EventStatusChangedDelegate(bool activated);
        public event EventStatusChangedDelegate EventStatusChangedEvent;

        public List<ParticleSystem> _particleSystems;

        public Transform rainParticlesPrefab;
        public Transform snowParticlesPrefab;

        [SerializeField] private Transform _particleParent;
        [SerializeField] private ProgressBar _progressBar;
        private Transform _currentParticles;

        public override void Init()
        {
            base.Init();
        }

        void Update()
        {
            if (IsActive)
            {
                // Counts the buff down by frame time and copies the remainder into the saved event
                // data every frame. Reaching zero or below deactivates on the same frame.
                ReduceDuration(Time.deltaTime);
                Global.Instance.CurrentGameData.eventData.rainDuration = durationLeft;

                if (durationLeft <= 0)
                {
                    Deactivate();
                }
            }
        }

        public override void Activate(bool noStartingSound = false)
        {
            base.Activate(noStartingSound);
        }

        public override void Activate(float duration, bool noStartingSound = false)
        {
            // A zero or negative duration is ignored entirely, with no multiplier change, no
            // effects and no event.
            if (duration <= 0)
            {
                return;
            }

            // The multiplier is set on every call, even while rain is already running, so a later
            // call picks up the current RainHat perk value.
            Globals.Instance.GameManager.RainMultiplier = 1 * (Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat));

            // Audio, particles and the HUD highlight start only on the inactive-to-active
            // transition. Extending an active rain therefore neither spawns a second effect nor
            // restarts the pulse.
            if (!IsActive)
            {
                Globals.Instance.AudioManager.ChangeRainAudio(Globals.Instance.CameraMovement.currentView, true);

                SpawnParticleEffects(noStartingSound);
                UIManager.Instance.hud.fishPerSecMultiplierText.fontMaterial = UIManager.Instance.hud.boostedMaterial;
                UIManager.Instance.hud.StartPulse(UIManager.Instance.hud.fishPerSecMultiplierText.transform);
            }

            base.Activate(duration);
            // The maximum is read back from durationLeft after the base call, so it records
            // whatever remaining time the base Activate settled on.
            Global.Instance.CurrentGameData.eventData.rainDurationMax = durationLeft;

            if (EventStatusChangedEvent != null)
            {
                EventStatusChangedEvent(IsActive);
            }
        }

        public void UpdateTimer()
        {
            // Subtracts the elapsed seconds reported by TimePassedChecker in one step. It does not
            // deactivate by itself; if the result is zero or less, the next Update deactivates
            // while the buff is active.
            ReduceDuration(TimePassedChecker.GetTimePassedInSeconds());
        }

        public override void Deactivate()
        {
            StopSoundEffects();
            DestroyParticleEffects();

            Globals.Instance.GameManager.RainMultiplier = 0;
            UIManager.Instance.hud.fishPerSecMultiplierText.fontMaterial = UIManager.Instance.hud.regularMaterial;

            base.Deactivate();

            if (EventStatusChangedEvent != null)
            {
                EventStatusChangedEvent(IsActive);
            }
        }

        public void SpawnParticleEffects(bool noStartingSound = false)
        {
            // Removing any existing instance first keeps at most one rain effect under the
            // particle parent.
            if (_currentParticles != null)
            {
                DestroyParticleEffects();
            }

            if (!noStartingSound)
            {
                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                source.gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.RainStart);
            }

            // Levels are 1-based while the lakes array is 0-based, so level 1 uses lakes[0].
            Lake lake = Globals.Instance.LevelManager.configs.lakes[Globals.Instance.LevelManager.currentLevel - 1];
            _currentParticles = Instantiate(lake.rainPrefab, _particleParent, true);
        }

        private void DestroyParticleEffects()
        {
            Debug.Log("destroy particles");
            if (_currentParticles != null)
            {
                Destroy(_currentParticles.gameObject);
            }
        }

        public void StopSoundEffects()
        {
            Globals.Instance.AudioManager.rainSource.Stop();
            Globals.Instance.AudioManager.raindropSource.Stop();
        }
    }
}

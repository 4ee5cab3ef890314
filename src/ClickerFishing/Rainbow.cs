/*
 * Runs the rainbow tapping event. Start fades the background in, spawns the particles and takes
 * the gold fish effect spawn point from the player. Init sets the remaining time and calls
 * Activate, which registers this object as InputManager's RainbowEvent and sets the per-tap
 * multiplier. While active, Update counts the time down and saves it. At zero, EndEventRoutine
 * deactivates, which clears the multiplier and registration and reports completion to
 * EventManager, then fades the background out and destroys the object. Each tap has a small random
 * chance to award a gold fish.
 */
using ClickerFishing.Audio;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing
{
    public class Rainbow : Event
    {
        public delegate void EventStatusChangedDelegate(bool activated);
        public event EventStatusChangedDelegate EventStatusChangedEvent;

        public float baseDuration;
        public float fishMultiplier;
        public SpriteRenderer _backGroundRenderer;
        public float goldFishChancePerTap = 0.01f;
        public Transform particlesPrefab;
        public Transform goldFishEffectSpawnPoint;
        private float _eventTime;
        private float _currentDuration;
        private float _durationLeft;
        public float DurationLeft
        {
            get
            {
                return _durationLeft;
            }
        }
        private ParticleSystem _particles;

        public Tween backgroundTween;

        void Start()
        {
            // The background is faded in over half a second as soon as the rainbow object starts.
            backgroundTween = _backGroundRenderer.DOFade(1, 0.5f);

            _particles = Instantiate(particlesPrefab, transform, true).GetComponent<ParticleSystem>();
            // Overwrites any inspector value with the player's spawn point, so gold fish effects
            // always start there.
            goldFishEffectSpawnPoint = Globals.Instance.Player.fishEffectSpawnPoint;
        }

        public void Init(float duration = 0)
        {
            // With baseDuration 20 and a Lucky multiplier of 1.5 this gives 30 seconds. Passing 0
            // uses that full length; any other value replaces it unchanged, without the Lucky
            // multiplier.
            _currentDuration = (baseDuration * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Lucky));

            if (duration == 0)
            {
                _durationLeft = _currentDuration;
            }
            else
            {
                _durationLeft = duration;
            }

            Activate();
        }

        public override void Activate()
        {
            Globals.Instance.InputManager.RainbowEvent = this;
            // The per-tap multiplier is fishMultiplier scaled by the HopelessChromantic perk, for
            // example 2 × 1.5 = 3.
            Globals.Instance.GameManager.RainbowMultiplier = fishMultiplier * (Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.HopelessChromantic));
            UIManager.Instance.hud.fishPerTapMultiplierText.fontMaterial = UIManager.Instance.hud.boostedMaterial;
            UIManager.Instance.hud.StartPulse(UIManager.Instance.hud.fishPerTapMultiplierText.transform);
            IsActive = true;
            if (EventStatusChangedEvent != null)
            {
                EventStatusChangedEvent(IsActive);
            }
        }

        public override void Deactivate()
        {
            IsActive = false;
            // Clears the input registration and multiplier and tells EventManager the rainbow is
            // over before subscribers hear the new state.
            Globals.Instance.InputManager.RainbowEvent = null;
            Globals.Instance.GameManager.RainbowMultiplier = 0;
            UIManager.Instance.hud.fishPerTapMultiplierText.fontMaterial = UIManager.Instance.hud.regularMaterial;
            Globals.Instance.EventManager.TappingEventActive = false;
            Globals.Instance.EventManager.ActiveEventFinished(EventManager.TappingEventType.Rainbow);
            if (EventStatusChangedEvent != null)
            {
                EventStatusChangedEvent(IsActive);
            }
        }

        private void Update()
        {
            if (!IsActive)
            {
                return;
            }

            _durationLeft -= Time.deltaTime;
            Global.Instance.CurrentGameData.eventData.rainbowDuration = _durationLeft;

            // Deactivate runs synchronously when the coroutine starts and sets IsActive to false.
            // Later frames therefore return early, and the end routine starts only once.
            if (_durationLeft <= 0)
            {
                StartCoroutine(EndEventRoutine());
            }
        }

        IEnumerator EndEventRoutine()
        {
            Deactivate();
            _particles.Stop();
            backgroundTween = _backGroundRenderer.DOFade(0, 0.5f);
            // The object is destroyed only after the half-second fade-out tween stops playing.
            yield return new WaitWhile(() => backgroundTween.IsPlaying());

            Destroy(gameObject);
        }

        public void ReduceDuration(float amount)
        {
            _durationLeft -= amount;
        }

        public void IncreaseDuration(float amount)
        {
            _durationLeft += amount;
        }

        public void SetDuration(float duration)
        {
            _durationLeft = duration;
        }

        public override void Tap()
        {
            // The float Random.Range includes both ends. With the default 0.01, a tap wins about
            // once in 100, or twice in 100 when DoubleGoldFishChance doubles the threshold.
            float randomChance = UnityEngine.Random.Range(0.0f, 1.0f);
            if (randomChance <= goldFishChancePerTap * (Globals.Instance.GameManager.DoubleGoldFishChance ? 2 : 1))
            {
                Globals.Instance.GameManager.GoldFish += 1;
                // Each win adds to both the player's gold fish total and the shop's bowl count.
                Shop.Shop.GoldFishInBowl++;

                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                source.gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.GoldFishGained);

                GoldFishEffect goldFishEffect = Globals.Instance.Pools.GoldFishEffectPool.GetPooledObject();
                // The effect starts at the player's spawn point set in Start and flies to the HUD
                // gold fish counter.
                goldFishEffect.transform.position = goldFishEffectSpawnPoint.position;
                goldFishEffect.Play(UIManager.Instance.hud.goldFishText.transform, 1.5f, 0.3f);
            }
        }
    }
}

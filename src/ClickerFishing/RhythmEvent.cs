/*
 * Runs a timing minigame. An indicator sweeps back and forth across a bar; a tap inside the target
 * area adds progress according to how close the indicator is to the bar's center, and a tap
 * outside it removes progress. Start measures the bar and calls Activate, which registers the
 * event with InputManager and starts a self-repeating sweep. When the tweened progress bar reaches
 * full, the bar fades out and RewardsRoutine plays fireworks. It then counts ten gold fish into
 * the player's total one by one, or all at once on any key press. Finally, Deactivate clears the
 * event state and destroys the object.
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
    public class RhythmEvent : Event
    {
        public float speed;
        public float progressRate;
        public RectTransform barBase;
        public RectTransform indicator;
        public RectTransform targetArea;
        public Image progressBar;
        public Transform completionEffectPrefab;
        public Transform goldFishEffectPrefab;
        public TextMeshProUGUI rewardText;

        private Sequence rewardSequence;
        private float progress;
        private bool _completed;

        private float minX;
        private float maxX;
        private float targetAreaMinX;
        private float targetAreaMaxX;
        private float indicatorTargetX;
        private float tweenTime;
        private bool goRight;

        private void Start()
        {
            // Bar limits sit half its width on either side of the center, so a 400-wide bar gives
            // -200 and 200. The target bounds are computed the same way, so hit tests treat the
            // target as centered on the indicator's origin.
            minX = barBase.rect.width / 2 * -1;
            maxX = barBase.rect.width / 2;

            targetAreaMinX = targetArea.rect.width / 2 * -1;
            targetAreaMaxX = targetArea.rect.width / 2;

            // One sweep covers the bar width minus the indicator width at speed × 100 units per
            // second. For example, 400 - 40 = 360 at speed 3 takes 1.2 seconds.
            tweenTime = (barBase.rect.width - indicator.rect.width) / (speed * 100);

            Activate();
        }

        public override void Activate()
        {
            Globals.Instance.InputManager.CurrentEvent = this;
            Globals.Instance.InputManager.CurrentEventType = EventManager.TappingEventType.Rhythm;
            IsActive = true;
            // Rounding Random.value to 0 or 1 picks the starting direction with roughly even odds.
            goRight = Mathf.RoundToInt(UnityEngine.Random.value) == 0 ? true : false;

            // Stopping half an indicator width short of each end keeps the whole indicator inside
            // the bar.
            indicatorTargetX = goRight ? maxX - indicator.rect.width / 2 : minX + indicator.rect.width / 2;
            // Each sweep's OnComplete calls ChangeDirection, which starts the next sweep, so the
            // indicator keeps bouncing without any per-frame code.
            indicator.DOAnchorPosX(indicatorTargetX, tweenTime).SetEase(Ease.InOutFlash).OnComplete(() => ChangeDirection());

            progressBar.fillAmount = 0;
        }

        public override void Deactivate()
        {
            Globals.Instance.InputManager.CurrentEvent = null;
            Globals.Instance.InputManager.CurrentEventType = EventManager.TappingEventType.Null;
            Globals.Instance.EventManager.TappingEventActive = false;
            Globals.Instance.EventManager.currentActiveEventType = EventManager.TappingEventType.Null;
            Destroy(gameObject);
        }

        public override void Tap()
        {
            // Taps after completion or deactivation are ignored, so progress cannot change once
            // the bar is full.
            if (!IsActive || _completed)
            {
                return;
            }

            // Both bounds are exclusive, so an indicator exactly on a target edge counts as a
            // miss.
            if (indicator.localPosition.x > targetAreaMinX && indicator.localPosition.x < targetAreaMaxX)
            {
                Hit();
            }
            else
            {
                Miss();
            }
        }

        private void ChangeDirection()
        {
            goRight = !goRight;
            indicatorTargetX = goRight ? maxX - indicator.rect.width / 2 : minX + indicator.rect.width / 2;
            tweenTime = (barBase.rect.width - indicator.rect.width) / (speed * 100);
            indicator.DOAnchorPosX(indicatorTargetX, tweenTime).SetEase(Ease.InOutFlash).OnComplete(() => ChangeDirection());
        }

        private void Hit()
        {
            float progressDivisor;

            // Scoring uses distance from the bar center, not from the target edges. With
            // progressRate 0.4, within 15 units adds 0.2, within 45 adds 0.04, and otherwise adds
            // 0.02.
            float absIndirector = Mathf.Abs(indicator.localPosition.x);

            if (absIndirector < 15f)
            {
                Debug.Log("Perfect!");
                progressDivisor = 2f;
            }
            else if (absIndirector < 45f)
            {
                progressDivisor = 10f;
            }
            else
            {
                progressDivisor = 20f;
            }

            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.BigFishTap);

            // Progress is capped at 1, and the bar is tweened toward it over one second.
            // CheckProgress runs after each tween finishes.
            progress = Mathf.Min(progress + progressRate / progressDivisor, 1);
            DOTween.To(() => progressBar.fillAmount, x => progressBar.fillAmount = x, progress, 1).OnComplete(() => CheckProgress());
        }

        private void Miss()
        {
            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceError);

            // A miss removes the same amount as the weakest hit, progressRate / 20, and never
            // drops below 0.
            progress = Mathf.Max(progress - progressRate / 20, 0);
            DOTween.To(() => progressBar.fillAmount, x => progressBar.fillAmount = x, progress, 1).OnComplete(() => CheckProgress());
        }

        private void CheckProgress()
        {
            // This reads the tweened fill rather than progress, so completion is seen only once a
            // tween reaches 1. Several finishing tweens may each call it, which is why ShowRewards
            // guards on _completed.
            if (progressBar.fillAmount >= 1)
            {
                IsActive = false;
                progressBar.GetComponentInParent<CanvasGroup>().DOFade(0, 0.5f);
                barBase.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
                ShowRewards();
            }
        }

        private void ShowRewards()
        {
            if(_completed)
            {
                return;
            }
            _completed = true;
            StartCoroutine(RewardsRoutine(10, 0.2f));
        }

        /// <summary>
        /// Inside this routine speed is the parameter, the seconds between single gold fish, not
        /// the field that drives the indicator.
        /// </summary>
        IEnumerator RewardsRoutine(int reward, float speed)
        {
            for (int i = 0; i < 4; i++)
            {
                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                source.gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.Firework);

                // Four fireworks are scattered within one unit of the reward text, 0.3 seconds
                // apart, and each is destroyed after three seconds.
                Transform particles = Instantiate(completionEffectPrefab, rewardText.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0), Quaternion.identity);
                Destroy(particles.gameObject, 3);
                yield return new WaitForSeconds(0.3f);
            }

            int goldFishLeft = reward;
            rewardText.text = String.Format("<sprite=\"iconsUI\" name=\"goldfish01\">{0}", reward.ToString());
            yield return new WaitForSeconds(1f);

            float eventTime = Time.time;
            Tween rewardTextPunch = null;

            while (goldFishLeft > 0)
            {
                if (Time.time - eventTime >= speed)
                {
                    eventTime = Time.time;
                    goldFishLeft -= 1;
                    rewardText.text = String.Format("<sprite=\"iconsUI\" name=\"goldfish01\">{0}", goldFishLeft.ToString());

                    if (rewardTextPunch != null)
                    {
                        // Killing with complete set to true snaps the previous punch to its end so
                        // scales don't stack between ticks.
                        rewardTextPunch.Kill(true);
                    }

                    rewardTextPunch = rewardText.transform.DOPunchScale(Vector3.one * 0.2f, speed, 5);

                    AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                    source.gameObject.SetActive(true);
                    Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.GoldFishGained);

                    SpawnEffect();

                    Globals.Instance.GameManager.GoldFish += 1;
                }

                // Any key or tap skips the count and adds all remaining gold fish at once. Either
                // way, the total granted equals the reward.
                if (Input.anyKeyDown)
                {
                    Globals.Instance.GameManager.GoldFish += goldFishLeft;
                    goldFishLeft = 0;
                    rewardText.text = String.Format("<sprite=\"iconsUI\" name=\"goldfish01\">{0}", goldFishLeft.ToString());
                }
                yield return null;
            }

            Tween fadeTween = rewardText.DOFade(0, 0.5f);
            yield return new WaitWhile(() => fadeTween.IsPlaying());

            // Deactivate unregisters the event from input, resets EventManager's tapping state and
            // destroys this object.
            Deactivate();
        }

        private void SpawnEffect()
        {
            GoldFishEffect goldFishEffect = Globals.Instance.Pools.GoldFishEffectPool.GetPooledObject();
            goldFishEffect.transform.position = rewardText.transform.position;
            goldFishEffect.Play(UIManager.Instance.hud.goldFishText.transform, 0.2f, 0.05f);
        }
    }
}

/*
 * Runs a timed boss encounter. Awake loads the boss config for the current lake, starts the
 * countdown and shows a one-time tutorial; if a saved run is still going, it restores that run's
 * timer and bait count and takes off the time spent away. Each Tap rolls against the bait gain
 * rate, and reaching the bait requirement deactivates the event and plays the full reward
 * sequence. If the timer runs out in Update, a partial reward is paid instead. Timer and progress
 * are copied into the saved event data as they change, and both reward coroutines add gold fish to
 * the game manager one at a time before destroying this object.
 */
using System.Collections;
using System;
using UnityEngine;
using DG.Tweening;
using TMPro;
using ClickerFishing.UI;
using ClickerFishing.Systems;
using ClickerFishing.Audio;
using ClickerFishing.Data;
using UnityEngine.UI;

namespace ClickerFishing
{
    public class BossEvent : Event
    {
        public enum BossType { Null, HornShark, AngelShark, WhitetipShark, BullShark, GoblinShark, MegamouthShark, TigerShark, ThresherShark, WhiteShark, GreenlandShark, BaskingShark, WhaleShark }
        public enum BossRank { Null, Small, Medium, Large }

        /// <summary>
        /// Gameplay numbers copied from the matching BossEventConfigs entry by Setup; they all stay
        /// zero if Setup finds no boss for the lake.
        /// </summary>
        float duration;
        int baitRequirement;
        float baitGainRate;
        public BossEventConfigs configs;
        public Transform baitGainEffectPrefab;
        public Image progressBar;
        public TextMeshProUGUI progressText;
        public TextMeshProUGUI timerText;
        public TextMeshProUGUI rewardText;
        public TextMeshProUGUI rainRewardText;
        public Transform victoryEffectPrefab;
        public BossEventRewardCanvas rewardCanvas;

        [SerializeField] Transform tutorialPopupPrefab;

        int baitsCollected;
        /// <summary>
        /// Seconds left in the encounter, counted down in Update and written to the save each
        /// frame.
        /// </summary>
        float timer;
        Transform effectSpawnPoint;

        BossType bossType;
        /// <summary>
        /// Stays Null until ShowRewards rolls it, so it is only meaningful for a full catch.
        /// </summary>
        BossRank rewardRank;
        int goldFishReward;
        float rainReward;

        public float TimeLeft => timer;
        BossConfigs.BossConfig _currentConfig;

        private void Awake()
        {
            progressBar.fillAmount = 0;
            progressText.text = "0%";
            timerText.text = "00:00";

            effectSpawnPoint = Globals.Instance.Player.fishEffectSpawnPoint;

            progressBar.GetComponentInParent<CanvasGroup>().DOFade(1, 0.3f);

            // Setup must run before Activate, because Activate copies the config duration into the
            // timer.
            Setup();
            Activate();


            if (Global.Instance.CurrentGameData.eventData.bossEventIntroduced == false)
            {
                TutorialTextBox tutorialTextBox = Instantiate(tutorialPopupPrefab, UIManager.Instance.mainPanel.transform, false).GetComponent<TutorialTextBox>();
                tutorialTextBox.Open(Language.Get("Tutorial_Description_Boss"), Language.Get("Tutorial_Title_Boss"));

                Global.Instance.CurrentGameData.eventData.bossEventIntroduced = true;
            }

            // A positive saved duration means an earlier run was interrupted, so it overrides the
            // fresh timer and progress set just above.
            if (Global.Instance.CurrentGameData.eventData.bossEventDurationRemaining > 0)
            {
                timer = Global.Instance.CurrentGameData.eventData.bossEventDurationRemaining;
                baitsCollected = Global.Instance.CurrentGameData.eventData.bossEventProgress;
                UpdateProgressBar();

                // Time passed since the last session comes off the resumed timer, clamped at zero;
                // a run that expired while away ends on the next Update with a partial reward.
                ReduceTimer(TimePassedChecker.GetTimePassedInSeconds());
            }
            // On a fresh run this writes zero, so the saved progress always matches the in-memory
            // count.
            Global.Instance.CurrentGameData.eventData.bossEventProgress = baitsCollected;
        }

        private void Update()
        {
            if (!IsActive)
                return;

            if (timer > 0)
            {
                timer -= Time.deltaTime;
                Global.Instance.CurrentGameData.eventData.bossEventDurationRemaining = timer;
                UpdateTimer();
            }

            // Deactivate clears IsActive, so the early return above stops the partial reward from
            // being paid again on later frames.
            if (timer <= 0)
            {
                GivePartialRewards();
                Deactivate();
            }
        }

        public override void Activate()
        {
            IsActive = true;
            timer = duration;
            // Registers this object as the current boss event with both managers; Deactivate
            // clears only the input manager's reference.
            Globals.Instance.EventManager.currentBossEvent = this;
            Globals.Instance.InputManager.CurrentBossEvent = this;
            UIManager.Instance.offerPopup.ChangeOffer();
        }

        public override void Deactivate()
        {
            IsActive = false;
            // Zeroing the saved values stops the next Awake from treating a finished run as one to
            // resume.
            Global.Instance.CurrentGameData.eventData.bossEventDurationRemaining = 0f;
            Global.Instance.CurrentGameData.eventData.bossEventProgress = 0;
            Globals.Instance.EventManager.BossEventFinished();
            Globals.Instance.InputManager.CurrentBossEvent = null;
        }

        public void DeactivateAndDestroy()
        {
            Deactivate();
            Destroy(gameObject);
        }

        public override void Tap()
        {
            if (IsActive == false)
                return;

            // Range over floats includes both ends, so any gain chance of 1 or more succeeds on
            // every tap.
            float chance = UnityEngine.Random.Range(0f, 1f);
            // Example: gain rate 0.1 with a perk multiplier of 1.5 gives 0.15, and double bait
            // chance raises it to 0.3, so about 30% of taps gain a bait.
            float chanceIncrease = baitGainRate * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.BaitBait);

            if (Globals.Instance.GameManager.DoubleBaitChance)
                chanceIncrease *= 2;

            if (chance <= chanceIncrease)
            {
                SpawnEffect();
                baitsCollected++;
                Global.Instance.CurrentGameData.eventData.bossEventProgress = baitsCollected;
                UpdateProgressBar();
            }
            // The check sits outside the success branch, but once it passes Deactivate clears
            // IsActive, so later taps return early and the rewards are shown only once.
            if (baitsCollected >= baitRequirement)
            {
                Deactivate();
                ShowRewards();
            }
        }

        void ShowRewards()
        {
            var audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audio.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audio, AudioManager.SFXType.BigFishCatch);

            // The integer range is 0 to 100 inclusive: only 100 gives Large (1 in 101), 91 to 99
            // give Medium (9 in 101) and 0 to 90 give Small (91 in 101).
            int sizeChance = UnityEngine.Random.Range(0, 101);

            if (sizeChance > 99)
                rewardRank = BossRank.Large;
            else if (sizeChance > 90)
                rewardRank = BossRank.Medium;
            else
                rewardRank = BossRank.Small;

            progressBar.GetComponentInParent<CanvasGroup>().DOFade(0, 0.3f);

            // The coroutine runs only up to its first yield here, so SaveRewards records the catch
            // and its rank before the reward animation plays out.
            StartCoroutine(RewardsRoutine(goldFishReward));

            SaveRewards();
            UpdateGalleryElement();
        }

        void GivePartialRewards()
        {
            progressBar.GetComponentInParent<CanvasGroup>().DOFade(0, 0.3f);
            // The reward amount is computed now, from the bait count at the moment the timer ran
            // out.
            StartCoroutine(PartialRewardsRoutine(GetPartialReward()));
        }

        void SpawnEffect()
        {
            var audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audio.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audio, AudioManager.SFXType.BossBaitCaught);
            var effectTransform = Instantiate(baitGainEffectPrefab, effectSpawnPoint.position, Quaternion.identity);
            GoldFishEffect effect = effectTransform.GetComponent<GoldFishEffect>();
            // Sends the effect from the player's fish spawn point toward the progress text.
            effect.Play(progressText.transform, 1.5f, 0.2f);
        }

        public void UpdateProgressBar()
        {
            float fillAmount = (float)baitsCollected / (float)baitRequirement;
            progressBar.fillAmount = fillAmount;
            // The format keeps up to two decimals and drops trailing zeros: 7 of 20 shows "35%",
            // and 1 of 3 shows "33.33%".
            progressText.text = (fillAmount * 100).ToString("0.##") + "%";
        }

        public void UpdateTimer()
        {
            timerText.text = NumberFormatter.FormatTimeLeft(timer);
        }

        public void ReduceTimer(float amount)
        {
            // Clamped at zero; a zero timer makes Update end the event on its next frame while the
            // event is active.
            timer = Mathf.Max(timer - amount, 0f);
        }

        void Setup()
        {
            BossType type = BossType.Null;

            // Lakes 1 to 12 map to the sharks in enum order; any other lake leaves the type Null,
            // and Setup returns without loading a config.
            switch (Globals.Instance.GridManager.currentLake)
            {
                case 1:
                    type = BossType.HornShark;
                    break;
                case 2:
                    type = BossType.AngelShark;
                    break;
                case 3:
                    type = BossType.WhitetipShark;
                    break;
                case 4:
                    type = BossType.BullShark;
                    break;
                case 5:
                    type = BossType.GoblinShark;
                    break;
                case 6:
                    type = BossType.MegamouthShark;
                    break;
                case 7:
                    type = BossType.TigerShark;
                    break;
                case 8:
                    type = BossType.ThresherShark;
                    break;
                case 9:
                    type = BossType.WhiteShark;
                    break;
                case 10:
                    type = BossType.GreenlandShark;
                    break;
                case 11:
                    type = BossType.BaskingShark;
                    break;
                case 12:
                    type = BossType.WhaleShark;
                    break;
            }

            if (type == BossType.Null)
                return;

            bossType = type;

            // There is no break, so if the list holds several entries for one type, the last one
            // wins.
            foreach (var config in configs.list)
            {
                if (config.type == type)
                {
                    duration = config.duration;
                    baitRequirement = config.baitRequirement;
                    baitGainRate = config.baitGainRate;
                    goldFishReward = config.goldFishReward;
                    rainReward = config.rainReward;
                }
            }
        }

        int GetPartialReward()
        {
            // Half the full reward, scaled by progress and floored. Example: reward 100 with 7 of
            // 20 baits gives 100 × 0.35 / 2 = 17.5, paid as 17. The result stays below half,
            // because reaching the requirement ends the event with the full reward.
            return Mathf.FloorToInt(goldFishReward * ((float)baitsCollected / (float)baitRequirement / 2f));
        }

        void UpdateGalleryElement()
        {
            UIManager.Instance.bossGallery.UpdateElement(bossType);
        }

        void SaveRewards()
        {
            // The Null check below relies on this fresh element's type still reading Null when no
            // saved record matches the boss.
            BossData.BossDataElement dataElement = new BossData.BossDataElement();

            BossData data = Global.Instance.CurrentGameData.bossData;

            // BossDataElement is a class, so a record found in the list is updated in place; only
            // a first catch adds one.
            foreach(var element in data.datas)
            {
                if(element.type == bossType)
                {
                    dataElement = element;
                    break;
                }
            }

            if(dataElement.type != BossType.Null)
            {
                dataElement.amountCaught++;

                // The best rank and its date only change on a strictly larger rank; repeat catches
                // of the same rank just add to the count.
                if (rewardRank > dataElement.biggestRankCaught)
                {
                    dataElement.biggestRankCaught = rewardRank;
                    dataElement.biggestCatchDate = DateTime.Now;
                }
            }
            else
            {
                dataElement.type = bossType;
                dataElement.amountCaught++;
                dataElement.biggestRankCaught = rewardRank;
                dataElement.biggestCatchDate = DateTime.Now;

                Global.Instance.CurrentGameData.bossData.datas.Add(dataElement);

                // Only a boss's first catch raises the gallery notification.
                UIManager.Instance.bossGallery.EnableNotification(bossType);
            }
        }

        IEnumerator RewardsRoutine(int reward)
        {
            rewardCanvas.gameObject.SetActive(true);
            // The true flag marks a full catch; the partial routine passes false.
            rewardCanvas.Init(bossType, true);
            yield return StartCoroutine(rewardCanvas.AnimationRoutine());

            int goldFishLeft = reward;
            rewardText.transform.localScale = Vector3.zero;
            rewardText.gameObject.SetActive(true);
            rewardText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">{reward.ToString()}";
            rainRewardText.transform.localScale = Vector3.zero;
            rainRewardText.gameObject.SetActive(true);
            rainRewardText.text = $"<sprite=\"iconsUI\" name=\"raincloud\">+{NumberFormatter.FormatTimeLeft(rainReward)}";
            rewardText.transform.DOScale(Vector3.one, 0.5f);
            rainRewardText.transform.DOScale(Vector3.one, 0.5f);

            yield return new WaitForSeconds(1f);

            // The rain reward starts only after the reward texts have had a second to scale in.
            Globals.Instance.EventManager.rainEvent.Activate(rainReward, false);

            // Gold fish tick out one per interval: 0.2 s for rewards under 16 and 0.1 s otherwise,
            // so 20 fish take about 2 s.
            float speed = reward < 16 ? 0.2f : 0.1f;
            float eventTime = Time.time;
            Tween rewardTextPunch = null;
            while (goldFishLeft > 0)
            {
                if (Time.time - eventTime >= speed)
                {
                    eventTime = Time.time;
                    goldFishLeft -= 1;
                    rewardText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">{goldFishLeft.ToString()}";
                    // Completing the previous punch before starting a new one returns the text to
                    // full scale, so punches never stack.
                    rewardTextPunch?.Kill(complete: true);
                    rewardTextPunch = rewardText.transform.DOPunchScale(Vector3.one * 0.2f, speed, 5);

                    var audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                    audio.gameObject.SetActive(true);
                    Globals.Instance.AudioManager.PlayAudio(audio, AudioManager.SFXType.GoldFishGained);

                    SpawnRewardEffect();

                    Globals.Instance.GameManager.GoldFish++;
                }
                // Any key press pays out the rest at once, so the total added always equals the
                // reward.
                if (Input.anyKeyDown)
                {
                    Globals.Instance.GameManager.GoldFish += goldFishLeft;
                    goldFishLeft = 0;
                    rewardText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">{goldFishLeft.ToString()}";
                }
                yield return null;
            }

            var fadeTween = rewardText.DOFade(0, 0.5f);
            rainRewardText.DOFade(0, 0.5f);
            yield return new WaitWhile(() => fadeTween.IsPlaying());

            Destroy(this.gameObject);
        }

        IEnumerator PartialRewardsRoutine(int reward)
        {
            // Waits until no popup is open (such as the tutorial opened in Awake) before showing
            // the result.
            yield return new WaitUntil(() => UIManager.Instance.CurrentOpenPopup == null);

            rewardCanvas.gameObject.SetActive(true);
            rewardCanvas.Init(bossType, false);
            yield return StartCoroutine(rewardCanvas.AnimationRoutine());

            int goldFishLeft = reward;
            rewardText.transform.localScale = Vector3.zero;
            rewardText.gameObject.SetActive(true);
            rewardText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">{reward.ToString()}";

            rewardText.transform.DOScale(Vector3.one, 0.5f);
            yield return new WaitForSeconds(1f);

            // Slower ticks than the full reward: 0.3 s under 16 fish and 0.2 s otherwise; this
            // path grants no rain.
            float speed = reward < 16 ? 0.3f : 0.2f;
            float eventTime = Time.time;
            Tween rewardTextPunch = null;
            while (goldFishLeft > 0)
            {
                if (Time.time - eventTime >= speed)
                {
                    eventTime = Time.time;
                    goldFishLeft -= 1;
                    rewardText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">{goldFishLeft.ToString()}";
                    rewardTextPunch?.Kill(complete: true);
                    rewardTextPunch = rewardText.transform.DOPunchScale(Vector3.one * 0.2f, speed, 5);

                    var audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                    audio.gameObject.SetActive(true);
                    Globals.Instance.AudioManager.PlayAudio(audio, AudioManager.SFXType.GoldFishGained);

                    SpawnRewardEffect();

                    Globals.Instance.GameManager.GoldFish++;
                }
                if (Input.anyKeyDown)
                {
                    Globals.Instance.GameManager.GoldFish += goldFishLeft;
                    goldFishLeft = 0;
                    rewardText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">{goldFishLeft.ToString()}";
                }
                yield return null;
            }

            var fadeTween = rewardText.DOFade(0, 0.5f);
            yield return new WaitWhile(() => fadeTween.IsPlaying());

            Destroy(this.gameObject);
        }

        void SpawnRewardEffect()
        {
            var effect = Globals.Instance.Pools.GoldFishEffectPool.GetPooledObject();
            effect.transform.position = rewardText.transform.position;
            // A pooled effect flies from the reward text to the HUD gold fish counter for each
            // fish counted.
            effect.Play(UIManager.Instance.hud.goldFishText.transform, 0.2f, 0.05f);
        }
    }
}

/*
 * Runs a tap-to-reel minigame for a big fish and pays out its rewards. Start rolls a random size
 * and derives the drain rate and both rewards from it, then calls Activate, which registers this
 * event with the input manager and sets the starting progress. Each Tap adds to progress while
 * Update drains it at a rate that keeps growing. Reaching 1 leads to FishCaught and
 * RewardsRoutine, and reaching 0 leads to FishEscaped and EventFailed. Both outcomes clear
 * IsActive so Update stops, and both end in Deactivate, which resets the input and event manager
 * state and destroys the object.
 */
using System.Collections;
using ClickerFishing.UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using ClickerFishing.Audio;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public class BigFishEvent : Event
    {
        public EventManager.EventType eventName;
        /// <summary>
        /// Fraction of the bar added by each Tap; Tap caps the total at 1.
        /// </summary>
        public float increaseRate;
        public float baseDecreaseRate;
        /// <summary>
        /// Starts at baseDecreaseRate times half the size, capped at 20, and Update raises it by
        /// 0.05 per second.
        /// </summary>
        private float currentDecreaseRate;
        public Image progressBar;
        public CanvasGroup progressBarBase;
        public Transform goldFishEffectPrefab;
        public Transform goldFishExplosionPrefab;
        public Transform bigFishEffectPrefab;
        public Transform effectSpawnPoint;
        public TextMeshProUGUI goldFishRewardText;
        public TextMeshProUGUI fishRewardText;
        public Canvas rewardBackground; //Half the canvas is a full background, the outside is transparent

        /// <summary>
        /// Kept as a decimal so very large incomes fit; Start sets it to decimal.MaxValue when the
        /// product overflows.
        /// </summary>
        private decimal fishReward;
        private int goldFishReward;

        private Sequence rewardSequence;
        private Tween progressTween;

        [SerializeField] private AudioSource _creakingSource;
        [SerializeField] private AudioSource _catchingSource;

        private float _catchingProgress;
        private float _eventTime;
        /// <summary>
        /// Rolled in Start and used for the drain rate and both rewards; the gold fish reward
        /// equals it.
        /// </summary>
        private int _size;
        public float speed;
        public float headStart = 25; //percentage speedup over normal catch
        private float progress;

        private float tweenTime;

        private void Start()
        {
            //Add overriding for sorting, the bobber empty is put behind the game elements
            Canvas canvas = GetComponent<Canvas>();
            // Overriding sorting lets this canvas draw on the UI layer at order 2, whatever its
            // parent canvas uses.
            canvas.overrideSorting = true;
            canvas.sortingLayerName = "UI";
            canvas.sortingOrder = 2;

            effectSpawnPoint = Globals.Instance.Player.fishEffectSpawnPoint;

            // Random.Range with ints excludes its upper bound, so a biggest catch of 3 gives sizes
            // 1 to 4.
            _size = Random.Range(1, Systems.Global.Instance.CurrentGameData.eventData.biggestBigFish + 2);
            Globals.Instance.AudioManager.PlayAudio(_creakingSource, Audio.AudioManager.SFXType.BigFishCreaking);
            // Bigger fish drain faster: with a base of 4, size 3 gives 4 * 3 / 2 = 6 per second,
            // and no size goes above 20.
            currentDecreaseRate = Mathf.Min(baseDecreaseRate * _size / 2, 20f);
            

            //Calculate the reward and the number of gold fish
            goldFishReward = _size;
            try
            {
                // The reward is size minutes of combined income times the perk multiplier. Size 2
                // at 10 per second with multiplier 1 gives 2 * 600 = 1200, and any result under
                // 1000 is raised to 1000.
                fishReward = _size * (60 * Globals.Instance.GameManager.CombinedFishPerSecond) *
                    (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.CertifiedRecycler);
                if(fishReward < 1000) { fishReward = 1000; }
            }
            catch (System.OverflowException e)
            {
                // Decimal arithmetic throws on overflow instead of wrapping, so the reward falls
                // back to the largest decimal.
                Debug.LogWarning($"BigFishEvent: {e.Message}");
                fishReward = decimal.MaxValue;
            }
            
            Debug.Log($"Fish reward: {fishReward}");

           
            progressBar.fillAmount = 0;
            // FishCaught and FishEscaped both clear this player flag again with false.
            Globals.Instance.Player.BigFishStarted(true);
            Activate();
        }

        public override void Activate() //Puts this event as the active one in the inputManager,
                                        //and sets states accordingly
        {
            Globals.Instance.InputManager.CurrentEvent = this;
            Globals.Instance.InputManager.CurrentEventType = EventManager.TappingEventType.BigFish;
            // Progress starts from the head start, a percentage of the bar that fills at 1, scaled
            // by the perk multiplier: a head start of 25 begins a quarter full.
            progress = headStart / 100 * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Harpoonery);
            IsActive = true;
            progressBar.fillAmount = 0;
        }

        public override void Deactivate()
        {
            // Both the catch path and the escape path end here, returning the input and event
            // manager fields to their null states before the object is destroyed.
            Globals.Instance.InputManager.CurrentEvent = null;
            Globals.Instance.InputManager.CurrentEventType = EventManager.TappingEventType.Null;
            Globals.Instance.EventManager.TappingEventActive = false;
            Globals.Instance.EventManager.currentActiveEventType = EventManager.TappingEventType.Null;

            Destroy(gameObject);          
        }

        private void Update()
        {
            // FishCaught and FishEscaped clear IsActive, so each outcome fires only once.
            if(!IsActive) { return; }           

            progressBar.fillAmount = progress;

            //Check for success or failure
            if(progress <= 0)
            {
                FishEscaped();
            }            
            else if(progress >= 1)
            {
                FishCaught();
            }

            //Slowly decrease the progress
            progress -= Time.deltaTime * currentDecreaseRate;
            // The drain itself speeds up over time: after 10 seconds the rate is 0.5 higher than
            // at the start.
            currentDecreaseRate += Time.deltaTime * 0.05f;

        }

        public override void Tap()
        {
            if(!IsActive) { return; }
            // Capping at 1 means the next Update sees a full bar and calls FishCaught.
            progress = Mathf.Min(progress + increaseRate, 1);

            // Each tap gets its own pooled source, so sounds from rapid taps can overlap.
            AudioSource thisSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            thisSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(thisSource, Audio.AudioManager.SFXType.BigFishTap);
        }

        private void FishCaught()
        {
            IsActive = false;
            _creakingSource.Stop();
            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, Audio.AudioManager.SFXType.BigFishCatch);

            //play fish jump animation automatically
            Globals.Instance.Player.PlayBigFishEndAnimation(true);
            Globals.Instance.Player.BigFishStarted(false);

            // A new record size widens the range Start rolls from in later events.
            if(_size > Systems.Global.Instance.CurrentGameData.eventData.biggestBigFish) {
                Systems.Global.Instance.CurrentGameData.eventData.biggestBigFish = _size;
            }

            ShowRewards();
        }

        private void FishEscaped()
        {
            IsActive = false;
            _creakingSource.Stop();

            //Play fish jump + water splash animation automatically
            Globals.Instance.Player.PlayBigFishEndAnimation(false);

            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, Audio.AudioManager.SFXType.BigFishEscape);

            // No reward is given on this path; EventFailed shows the message and finishes with
            // Deactivate.
            StartCoroutine(EventFailed());

            Globals.Instance.Player.BigFishStarted(false);
        }

        private void ShowRewards()
        {
            StartCoroutine(RewardsRoutine(fishReward, goldFishReward, 0.3f));
        }


        private IEnumerator EventFailed()
        {
            //Fade out the bar, then fade the gold fish text with a "fish escaped" message
            progressBarBase.DOFade(0, 0.2f);
            goldFishRewardText.text = "Fish escaped!";
            
            yield return new WaitForSeconds(1.5f); //Give the player some time to mentally register the fish escape

            Tween fadeTween = goldFishRewardText.DOFade(0, 0.5f);
            // Deactivate destroys the object, so it waits until the text fade has ended.
            yield return new WaitWhile(() => fadeTween.IsPlaying());

            Deactivate();
        }

        /// <summary>
        /// Plays the reward flight, then hands out one gold fish every speed seconds while
        /// ScrollRewards adds the regular fish over the same span; a key press grants the rest at
        /// once.
        /// </summary>
        private IEnumerator RewardsRoutine(decimal regularReward, int goldReward, float speed = 0.3f)
        {
            progressBarBase.DOFade(0, 0.2f); //Fade out the bar

            // Passing true finds the image even while it is inactive, so it can be switched on
            // here.
            Image backgroundImage = rewardBackground.GetComponentInChildren<Image>(true);
            backgroundImage.gameObject.SetActive(true);

            rewardSequence = DOTween.Sequence();

            //Get fish effect from the gold fish bowl and move/spin it towards the fish reward text
            Transform effect = Instantiate(bigFishEffectPrefab.transform, effectSpawnPoint.position, bigFishEffectPrefab.transform.rotation);
            rewardSequence.Append(effect.DOMove(goldFishRewardText.transform.position, 2.5f)
                .SetEase(Ease.OutFlash)
                .OnComplete(() => {
                    Instantiate(goldFishExplosionPrefab, effect.transform.position, Quaternion.identity);
                    
                    //Play audio
                    AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                    source.gameObject.SetActive(true);
                    Globals.Instance.AudioManager.PlayAudio(source, Audio.AudioManager.SFXType.GoldRemove);
                }));

            //Squash the fish effect once it arrives, then remove it
            effect.DOPunchScale(-Vector3.one * 0.9f, 0.3f, 8, 1f).SetDelay(2.4f).SetEase(Ease.OutElastic)
                .OnComplete(() => { Destroy(effect.gameObject); });

            // The punch starts at 2.4 seconds and runs outside the sequence, so this waits only
            // for the 2.5 second move.
            yield return new WaitWhile(() => rewardSequence.IsPlaying());

            int goldFishLeft = goldReward;
            goldFishRewardText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">{goldReward.ToString()}";
            fishRewardText.text = $"<sprite=\"iconsUI\" name=\"fish02\">{NumberFormatter.FormatNumber(regularReward)}";

            yield return new WaitForSeconds(1);

            float eventTime = Time.time;
            // Timing the fish scroll to the gold count makes both end together; size 4 at 0.3
            // gives 1.2 seconds.
            float duration = speed * goldReward;
            StartCoroutine(ScrollRewards(regularReward, duration));

            Tween rewardTextPunch = null;

            while (goldFishLeft > 0)
            {
                if (Time.time - eventTime >= speed)
                {
                    eventTime = Time.time;
                    if (goldFishLeft > 0)
                    {
                        goldFishLeft--;

                        goldFishRewardText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">{goldFishLeft.ToString()}";
                        // Killing the previous punch with completion snaps the text back to normal
                        // scale before the next punch starts.
                        if(rewardTextPunch != null) { rewardTextPunch.Kill(true); }
                        rewardTextPunch = goldFishRewardText.transform.DOPunchScale(Vector3.one * 0.2f, speed, 5);
                       
                        //Sound effect
                        AudioSource thisSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                        thisSource.gameObject.SetActive(true);
                        Globals.Instance.AudioManager.PlayAudio(thisSource, Audio.AudioManager.SFXType.GoldFishGained);

                        //Effect
                        SpawnEffect();

                        // Each gold fish is credited as it is counted, so the skip below only has
                        // to add what is left.
                        Globals.Instance.GameManager.GoldFish++;
                        Shop.Shop.GoldFishInBowl++;
                    }
                }

                // ScrollRewards reads the same input, so one press also finishes the fish count.
                if (Input.anyKeyDown) { 
                    Globals.Instance.GameManager.GoldFish += goldFishLeft;
                    Shop.Shop.GoldFishInBowl += goldFishLeft;
                    goldFishLeft = 0;
                    goldFishRewardText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">{goldFishLeft.ToString()}";
                }

                yield return null;
            }

            // Both fades last 0.5 seconds, so waiting on the gold text covers both.
            fishRewardText.DOFade(0, 0.5f);
            Tween fadeTween = goldFishRewardText.DOFade(0, 0.5f);

            yield return new WaitWhile(() => fadeTween.IsPlaying());

            Deactivate();
        }

        /// <summary>
        /// Adds the regular fish in whole amounts over duration seconds while the text counts down
        /// from the total.
        /// </summary>
        private IEnumerator ScrollRewards(decimal amount, float duration)
        {
            float startTime = Time.time;
            float animationTime = (Time.time - startTime) / duration;
            decimal tempForText = decimal.Floor(amount);
            decimal tempForAdding = tempForText;
            decimal previous = 0;
            while (animationTime < 1)
            {
                // Clamping to 1 makes the last pass show 0 and add the final remainder before the
                // loop exits.
                animationTime = Mathf.Min((Time.time - startTime) / duration, 1);
                if (Input.anyKeyDown) { animationTime = 1; }
                 
                tempForText = amount * (decimal)(1 - animationTime);
                tempForAdding = decimal.Floor(amount * (decimal)animationTime);
                // The per-frame additions add up to the floor of the amount. For 1000.5, 500 is
                // added at half time and 500 more at the end, so the fraction is not added.
                decimal amountToAdd = decimal.Floor(tempForAdding - previous);
                previous = tempForAdding;
                if (amountToAdd > 0) { Globals.Instance.GameManager.AddFish(amountToAdd); }
                
                fishRewardText.text = $"<sprite=\"iconsUI\" name=\"fish02\">{NumberFormatter.FormatNumber(tempForText)}";
                yield return null;
            }
        }

        //Same function but with the remaining gold fish rewards
        private IEnumerator ScrollRewards(int amount, float duration)
        {
            float startTime = Time.time;
            float animationTime = (Time.time - startTime) / duration;
            int amountShown = amount;
            while (animationTime < 1)
            {
                animationTime = (Time.time - startTime) / duration;
                amountShown = Mathf.FloorToInt(amount * animationTime);
                yield return null;
            }
        }

        private void SpawnEffect()
        {
            // A pooled effect starts at the gold fish reward text and is played toward the HUD
            // gold fish counter.
            GoldFishEffect effect = Globals.Instance.Pools.GoldFishEffectPool.GetPooledObject();
            effect.transform.position = goldFishRewardText.transform.position;
            effect.Play(UIManager.Instance.hud.goldFishText.transform, 0.2f, 0.05f);
        }
    }
}

/*
 * Keeps the running fish count, gold fish and income rates for one game session and ties them to
 * the saved game data in Global.Instance.CurrentGameData. Init creates fresh save data when no
 * save exists, and it has to run before Start: Start loads the save into the managers and computes
 * rates from _player, which only Init sets. Every frame, Update recomputes fish per second and
 * fish per tap from contraptions, the rod, perks and the multiplier properties, pulses the HUD
 * when they change, and opens rate-me and starter-bundle popups at thresholds. Added fish go into
 * the save at once, while coroutines count the displayed value up over several frames.
 */
using System;
using System.Collections;
using UnityEngine;
using ClickerFishing.Systems;
using ClickerFishing.Tutorial;
using ClickerFishing.Data;
using ClickerFishing.UI;
using ClickerFishing.Shop;

namespace ClickerFishing
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Raised by the GoldFish setter with the new total, after the save has been updated.
        /// </summary>
        public delegate void GoldFishAmountChanged(int newValue);
        public event GoldFishAmountChanged GoldFishAmountChangedEvent;

        public TutorialManager TutorialManager { get; private set; }

        /// <summary>
        /// Displayed fish count. It trails the saved total while a count-up coroutine runs, and it
        /// is the value that GetFishCollected and the rate popup check read.
        /// </summary>
        [SerializeField] private decimal fish;
        [SerializeField] private int goldFish;
        [SerializeField] private decimal noAutorodFPS;
        [SerializeField] private int highestWaterCount;
        
        /// <summary>
        /// Setting it also writes the value into the save's lake data, so the two stay equal.
        /// </summary>
        public int HighestWaterCount
        {
            get => highestWaterCount;
            set
            {
                highestWaterCount = value;
                ClickerFishing.Systems.Global.Instance.CurrentGameData.lakeData.highestWaterSlotCount = highestWaterCount;
            }
        }
        /// <summary>
        /// UpdateFishPerSecond reassigns all four rates every frame, so a value written here from
        /// outside lasts only until the next Update.
        /// </summary>
        public decimal CombinedFishPerSecond { get; set; }
        public decimal AutorodFishPerSecond { get; set; }
        public decimal ToolFishPerSecond { get; set; }
        public decimal FishPerTap { get; set; }

        /// <summary>
        /// Idle income uses the rain bonus and tap income uses the rainbow bonus. With lake 0.5,
        /// rain 1 and ascension 0, the idle multiplier is 1 + 0.5 + 1 + 0 = 2.5.
        /// </summary>
        public float CombinedIdleMultiplier => 1 + LakeMultiplier + RainMultiplier + AscensionMultiplier;
        public float CombinedActiveMultiplier => 1 + LakeMultiplier + RainbowMultiplier + AscensionMultiplier;

        private float _ascensionMultiplier;
        public float AscensionMultiplier
        {
            get => _ascensionMultiplier;
            set => _ascensionMultiplier = value;
        }

        private float _rainMultiplier;
        public float RainMultiplier
        {
            get => _rainMultiplier;
            set => _rainMultiplier = value;
        }

        private float _rainbowMultiplier;
        public float RainbowMultiplier
        {
            get => _rainbowMultiplier;
            set => _rainbowMultiplier = value;
        }

        private float _lakeMultiplier;
        public float LakeMultiplier
        {
            get => _lakeMultiplier;
            set => _lakeMultiplier = value;
        }

        /// <summary>
        /// DoubleIncome doubles both tool fish per second and fish per tap in UpdateFishPerSecond.
        /// </summary>
        public bool DoubleIncome { get; set; }
        public bool DoubleBaitChance { get; set; }
        public bool DoubleRareFishChance { get; set; }
        public bool DoubleGoldFishChance { get; set; }

        /// <summary>
        /// The setter writes the save first, then raises GoldFishAmountChangedEvent and refreshes
        /// the HUD. Every assignment, including the one during loading, therefore updates all
        /// three.
        /// </summary>
        public int GoldFish
        {
            get => goldFish;
            set
            {
                goldFish = value;
                Global.Instance.CurrentGameData.goldFish = goldFish;
                GoldFishAmountChangedEvent?.Invoke(goldFish);
                UIManager.Instance.hud.UpdateGoldFish(goldFish);
            }
        }

        private Player _player;

        /// <summary>
        /// Builds new game data only when no save exists under the current save name; otherwise it
        /// leaves CurrentGameData as it is.
        /// </summary>
        public void Init()
        {
            _player = Globals.Instance.Player;
            TutorialManager = GetComponentInChildren<TutorialManager>();
            if (!Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName()))
            {
                // The 1970 dates put the last rate and bundle popups far in the past, so their
                // one-hour and five-minute waits are already over for a new game.
                Global.Instance.CurrentGameData = new GameData()
                {
                    fish = 0,
                    goldFish = 0,
                    investment = 0,
                    lake = 1,
                    ascensions = 0,
                    ascensionMultiplier = 0,
                    landsTransformed = 0,
                    tutorialState = TutorialManager.TutorialStateType.Tap10x,
                    timeAtAppExit = DateTime.Now,
                    timeSkipAdsWatched = 0,
                    gameRated = false,
                    gameRatedStep = 0,
                    lastRatePopup = new DateTime(1970, 1, 1),
                    starterBundleBought = false,
                    starterBundleStep = 0,
                    lastBundlePopup = new DateTime(1970, 1, 1),
                    lakeData = new LakeData
                    {
                        gridSlotDatas = new System.Collections.Generic.List<GridSlotData>()
                    },
                    playerData = new PlayerData
                    {
                        perkDatas = new System.Collections.Generic.List<PerkData>(),
                        perkButtonDatas = new System.Collections.Generic.List<PerkButtonData>()
                    },
                    eventData = new EventData(),
                    investingData = new InvestingData(),
                    shopData = new ShopData
                    {
                        bowlMultiplier = 1.0f
                    },
                    settingsData = new SettingsData()
                    {
                        soundMuted = false,
                        musicMuted = false
                    },
                    bossData = new BossData
                    {
                        datas = new System.Collections.Generic.List<BossData.BossDataElement>()
                    },
                    uniqueFishData = new UniqueFishData
                    {
                        datas = new System.Collections.Generic.List<UniqueFishData.UniqueFishDataElement>()
                    }
                };
            }
        }

        private void Start()
        {
            LoadGame();
            if (Global.Instance.CurrentGameData.tutorialState != TutorialManager.TutorialStateType.Finished)
            {
                // Resumes the tutorial at the saved step for any save that hasn't finished it. A
                // new game starts at Tap10x, as set in Init.
                StartTutorial();
            }
            if (!Global.Instance.CurrentGameData.termsAccepted)
            {
                UIManager.Instance.consentPanel.Open();
            }
            UpdateFishPerSecond();
            TimePassedChecker.ShowFishGainedWhileAway();

            UIManager.Instance.shopPopup.rainHolder.ResetAdsWatched(false);
            UIManager.Instance.shopPopup.timeskipHolder.ResetAdsWatched(false);
        }

        /// <summary>
        /// The saved fish are counted up over several frames, as AddFish does. Boss and unique-fish
        /// data are created here when a save lacks them, so older saves load with empty lists.
        /// </summary>
        private void LoadGame()
        {
            // Only the displayed fish grow here. The saved total already holds this amount, so
            // AddFish, which would add it to the save again, isn't used.
            StartCoroutine(AddFishToCollected(Global.Instance.CurrentGameData.fish));
            // Assigned through the property so the event and the HUD update for the loaded value.
            GoldFish = Global.Instance.CurrentGameData.goldFish;
            HighestWaterCount = Global.Instance.CurrentGameData.lakeData.highestWaterSlotCount;
            if (Global.Instance.CurrentGameData.bossData == null)
            {
                Global.Instance.CurrentGameData.bossData = new BossData
                {
                    datas = new System.Collections.Generic.List<BossData.BossDataElement>()
                };
            }
            if (Global.Instance.CurrentGameData.uniqueFishData == null)
            {
                Global.Instance.CurrentGameData.uniqueFishData = new UniqueFishData
                {
                    datas = new System.Collections.Generic.List<UniqueFishData.UniqueFishDataElement>()
                };
            }
            Globals.Instance.GridManager.Load();
            Globals.Instance.Player.PerkManager.LoadPerks();
            Globals.Instance.Ascension.Load();
            Globals.Instance.EventManager.Load();
            Globals.Instance.Player.LoadColors();
            // Rates are recomputed once the loaders above have run, so they start from the loaded
            // grid, perks, ascension and events.
            Globals.Instance.GameManager.UpdateFishPerSecond();
        }

        /// <summary>
        /// Leaves FishPerTap at 1 and clears the fish and the highest water count, in the save too.
        /// Stopping coroutines halts any fish count still running.
        /// </summary>
        public void AscensionReset()
        {
            StopAllCoroutines();
            fish = 0;
            // The zeroed rates last only until the next Update, which recomputes them.
            CombinedFishPerSecond = 0;
            AutorodFishPerSecond = 0;
            ToolFishPerSecond = 0;
            FishPerTap = 1;
            HighestWaterCount = 0;
            ClickerFishing.Systems.Global.Instance.CurrentGameData.fish = 0;
        }

        void Update()
        {
            // Runs before the popup checks, so the starter-bundle thresholds compare against this
            // frame's rate.
            UpdateFishPerSecond();
            // The rate popup opens when the game isn't rated, no big-fish or rainbow event is
            // running, the step is at most 5, an hour has passed since the last one, and fish
            // exceed 1,000,000 × 1000^step. Step 0 needs over a million fish and step 2 over
            // 10^12, which allows six popups at most.
            if (!ClickerFishing.Systems.Global.Instance.CurrentGameData.gameRated && !Globals.Instance.EventManager.BigFishEventActive() && !Globals.Instance.EventManager.RainbowEventActive() && ClickerFishing.Systems.Global.Instance.CurrentGameData.gameRatedStep <= 5 && fish > 1000000 * (decimal)Mathf.Pow(1000, (float)ClickerFishing.Systems.Global.Instance.CurrentGameData.gameRatedStep) && ClickerFishing.Systems.Global.Instance.CurrentGameData.lastRatePopup.AddHours(1) < DateTime.Now)
            {
                ClickerFishing.Systems.Global.Instance.CurrentGameData.lastRatePopup = DateTime.Now;
                // A negative step passes the threshold test with a lower bar (step -1 needs only
                // 1000 fish) and is pulled back to 0 before the popup opens.
                if (ClickerFishing.Systems.Global.Instance.CurrentGameData.gameRatedStep < 0)
                {
                    ClickerFishing.Systems.Global.Instance.CurrentGameData.gameRatedStep = 0;
                }
                UIManager.Instance.rateMePopup.Open(ClickerFishing.Systems.Global.Instance.CurrentGameData.gameRatedStep);
                // The step advances only after opening, so the next popup needs 1000 times more
                // fish.
                ClickerFishing.Systems.Global.Instance.CurrentGameData.gameRatedStep++;
            }
            // Starter bundle popups
            if (!ClickerFishing.Systems.Global.Instance.CurrentGameData.starterBundleBought && !Globals.Instance.EventManager.BigFishEventActive() && !Globals.Instance.EventManager.RainbowEventActive() && ClickerFishing.Systems.Global.Instance.CurrentGameData.starterBundleStep <= 2 && ClickerFishing.Systems.Global.Instance.CurrentGameData.lastBundlePopup.AddMinutes(5) < DateTime.Now)
            {
                // Up to three bundle popups open, at least five minutes apart, each waiting until
                // fish per second passes its step's threshold. lastBundlePopup moves only when a
                // popup opens, so a step fires as soon as the rate qualifies. Once the step
                // reaches 3, the outer condition stops all further popups.
                if (ClickerFishing.Systems.Global.Instance.CurrentGameData.starterBundleStep < 0)
                {
                    ClickerFishing.Systems.Global.Instance.CurrentGameData.starterBundleStep = 0;
                }
                
                switch (ClickerFishing.Systems.Global.Instance.CurrentGameData.starterBundleStep)
                {
                    case 0: // popup at 50 fish/s
                        if (CombinedFishPerSecond > 50)
                        {
                            UIManager.Instance.bundlePopup.Open();
                            ClickerFishing.Systems.Global.Instance.CurrentGameData.starterBundleStep++;
                            ClickerFishing.Systems.Global.Instance.CurrentGameData.lastBundlePopup = DateTime.Now;
                        }
                        break;
                    case 1: // popup at 5000 fish/s
                        if (CombinedFishPerSecond > 5000)
                        {
                            UIManager.Instance.bundlePopup.Open();
                            ClickerFishing.Systems.Global.Instance.CurrentGameData.starterBundleStep++;
                            ClickerFishing.Systems.Global.Instance.CurrentGameData.lastBundlePopup = DateTime.Now;
                        }
                        break;
                    case 2: // popup at 50 000 fish/s
                        if (CombinedFishPerSecond > 50000)
                        {
                            UIManager.Instance.bundlePopup.Open();
                            ClickerFishing.Systems.Global.Instance.CurrentGameData.starterBundleStep++;
                            ClickerFishing.Systems.Global.Instance.CurrentGameData.lastBundlePopup = DateTime.Now;
                        }
                        break;
                }
            }
        }

        public void StartTutorial()
        {
            TutorialManager.Init(ClickerFishing.Systems.Global.Instance.CurrentGameData.tutorialState);
        }

        /// <summary>
        /// Rates are derived in order: tools, tap, autorod, then their sum. Each sits in its own
        /// try, so an overflow in one caps only that value at decimal.MaxValue and the rest still
        /// compute.
        /// </summary>
        public void UpdateFishPerSecond()
        {
            // The old values are kept to decide afterwards whether the HUD should pulse.
            decimal fpsBeforeChange = CombinedFishPerSecond;
            decimal fptBeforeChange = FishPerTap;

            try
            {
                // Perk multipliers add to the idle multiplier rather than multiply it. With
                // contraptions at 100 fps, idle multiplier 2.5 and perks 0.5, 0 and 0, tools give
                // 100 × 3 = 300, or 600 with DoubleIncome.
                ToolFishPerSecond = Globals.Instance.Player.ContraptionManager.CombinedFPS * ((decimal)CombinedIdleMultiplier + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Completionist) + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeMachine) + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishGauntlet));
                if (DoubleIncome)
                {
                    ToolFishPerSecond *= 2;
                }
            }
            catch (System.OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                ToolFishPerSecond = decimal.MaxValue;
            }

            try
            {
                // Tap income adds the rod and contraption per-tap values and scales them by the
                // active multiplier plus the TouchTapping, Completionist and FishGauntlet perks.
                // TimeMachine applies only to idle income.
                FishPerTap = (_player.FishingRod.FishPerTap + _player.ContraptionManager.CombinedFPT) * ((decimal)CombinedActiveMultiplier + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TouchTapping) + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Completionist) + (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishGauntlet));
                if (DoubleIncome)
                {
                    FishPerTap *= 2;
                }
            }
            catch (System.OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                FishPerTap = decimal.MaxValue;
            }
            
            try
            {
                AutorodFishPerSecond = _player.PerkManager.GetAutorodFPS();
            }
            catch (System.OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                AutorodFishPerSecond = decimal.MaxValue;
            }

            try
            {
                // Autorod income is added after the multipliers, so neither the idle multiplier
                // nor DoubleIncome scales it.
                CombinedFishPerSecond = ToolFishPerSecond + AutorodFishPerSecond;
            }
            catch (System.OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                CombinedFishPerSecond = decimal.MaxValue;
            }

            // Because this runs every frame, a pulse fires only on frames where a value actually
            // changed. A rise and a drop use different colours.
            if (fpsBeforeChange != CombinedFishPerSecond)
            {
                if (fpsBeforeChange < CombinedFishPerSecond)
                {
                    UIManager.Instance.hud.FpsPulse(new Color(.4627451f, .9764706f, .7803922f, 1f));
                }
                else
                {
                    UIManager.Instance.hud.FpsPulse(new Color(1f, .4078431f, .1294118f, 1f));
                }
            }
            
            if (fptBeforeChange != FishPerTap)
            {
                if (fptBeforeChange < FishPerTap)
                {
                    UIManager.Instance.hud.FptPulse(new Color(.4627451f, .9764706f, .7803922f, 1f));
                }
                else
                {
                    UIManager.Instance.hud.FptPulse(new Color(1f, .4078431f, .1294118f, 1f));
                }
            }
        }

        public void AddFish(decimal amount)
        {
            // Skipped while ascending. The save holds the whole total at once, while the coroutine
            // counts the shown fish up to it.
            if (!Globals.Instance.Ascension.IsAscending) // don't add fish losses when ascending
            {
                StartCoroutine(AddFishToCollected(amount));
                ClickerFishing.Systems.Global.Instance.CurrentGameData.fish += amount;
            }
        }

        /// <summary>
        /// Works like AddFish, but the displayed count eases toward the new total over
        /// numberScrollDuration seconds instead of rising in tenths.
        /// </summary>
        public void AddFish(decimal amount, float numberScrollDuration)
        {
            if (!Globals.Instance.Ascension.IsAscending) // don't add fish losses when ascending
            {
                StartCoroutine(ScrollFishGained(amount, numberScrollDuration));
                ClickerFishing.Systems.Global.Instance.CurrentGameData.fish += amount;
            }
        }

        /// <summary>
        /// Each frame moves fish part of the way to the target, by a fraction that grows with
        /// elapsed time. The loop ends when fish reaches the target or the duration passes,
        /// whichever comes first.
        /// </summary>
        IEnumerator ScrollFishGained(decimal amount, float duration)
        {
            var eventTime = Time.time;
            var distCovered = Time.time - eventTime;
            var fracDist = distCovered / duration;
            decimal targetAmount = 0;
            try
            {
                // An overflowing sum caps the target at decimal.MaxValue.
                targetAmount = amount + fish;
            }
            catch (System.OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                targetAmount = decimal.MaxValue;
            }
            while (fish < targetAmount && distCovered < duration)
            {
                distCovered = Time.time - eventTime;
                fracDist = distCovered / duration;
                fish = (decimal)Mathf.Lerp((float)fish, (float)targetAmount, fracDist);
                yield return null;
            }
            // The shop's time-skip flag is cleared only once the scroll loop has ended.
            Shop.Shop.timeSkipActive = false;
        }

        /// <summary>
        /// Shows amountToAdd over frames in steps of one tenth. Amounts under 10 make the step
        /// smaller than 1, so they are added whole in one pass with no frame wait; for example, 5
        /// is added at once. Zero or negative amounts skip the loop and leave the display
        /// unchanged.
        /// </summary>
        IEnumerator AddFishToCollected(decimal amountToAdd)
        {
            decimal amountLeft = amountToAdd;
            // For 500 the step is 50, so the amount arrives over ten frames.
            decimal fractionToAdd = (amountLeft * 0.1m);
            decimal leftOverDecimals = 0;
            while (amountLeft > 0)
            {
                if (fractionToAdd < 1)
                {
                    // An overflow caps fish at decimal.MaxValue instead of throwing out of the
                    // coroutine.
                    try
                    {
                        fish += amountToAdd;
                    }
                    catch (System.OverflowException e)
                    {
                        Debug.LogWarning("GameManager: " + e.Message);
                        fish = decimal.MaxValue;
                    }
                    amountLeft -= amountToAdd;
                }
                else
                {
                    try
                    {
                        fish += fractionToAdd;
                    }
                    catch (System.OverflowException e)
                    {
                        Debug.LogWarning("GameManager: " + e.Message);
                        fish = decimal.MaxValue;
                    }
                    leftOverDecimals += fractionToAdd - fractionToAdd;
                    amountLeft -= fractionToAdd;
                    yield return null;
                }
            }
            try
            {
                fish += decimal.Round(leftOverDecimals);
            }
            catch (System.OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                fish = decimal.MaxValue;
            }
        }

        /// <summary>
        /// Takes the amount from the displayed and saved totals at once, with no animation, unlike
        /// AddFish.
        /// </summary>
        public void DecreaseFishCollected(decimal amount)
        {
            fish -= amount;
            ClickerFishing.Systems.Global.Instance.CurrentGameData.fish -= amount;
        }

        /// <summary>
        /// Returns the displayed count, which can be below the saved total while a count-up is
        /// running.
        /// </summary>
        public decimal GetFishCollected()
        {
            return fish;
        }

        /// <summary>
        /// Goes through the property, so the save, the event and the HUD all update.
        /// </summary>
        public void DevAddGoldFish()
        {
            GoldFish += 500;
        }
    }
}

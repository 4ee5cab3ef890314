/*
 * Builds a grid of GridSlot objects, fills it with a random lake of land, gold and rock tiles, and
 * lets the player clear tiles into water by paying fish or goldfish. CreateGrid spawns the slots
 * once. CreateLakeOnGrid lays out tiles from the lake config. PurchaseNewWaterSlot clears a tile,
 * raises the next price and calls UpdateSlotTypes to mark each water slot shallow or deep. Every
 * change is copied into Global.Instance.CurrentGameData.lakeData through StashSlotData, and
 * LoadExistingLake rebuilds the slots from that data. Init must run before Load, because it
 * allocates the slots array that the other methods read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClickerFishing.Audio;
using ClickerFishing.Data;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using ClickerFishing.Tutorial;
using ClickerFishing.UI;
using UnityEngine;
using Random = UnityEngine.Random;

//Controls movement between lakes, game data will be stored here
//Script on GridManager prefab
namespace ClickerFishing
{
    public class GridManager : MonoBehaviour
    {
        /// <summary>
        /// CreateGrid scales this down in x and y when the camera is narrower than ogAspect.
        /// </summary>
        public Transform ContraptionViewTransform;

        /// <summary>
        /// Distance between neighbouring slot centres in world units. CreateGrid uses it for both
        /// the x step to the right and the y step downward.
        /// </summary>
        public float slotWidth;

        /// <summary>
        /// Reference width-to-height ratio. When the camera aspect is smaller, CreateGrid shrinks
        /// ContraptionViewTransform by camera aspect divided by this value.
        /// </summary>
        public float ogAspect = 0.5625f;

        public Sprite shallowWaterSprite;
        public Sprite deepWaterSprite;
        public Sprite rockSprite;
        public Sprite landSprite;
        public Sprite goldSprite;

        /// <summary>
        /// World position of slot (0,0). x grows to the right and y grows downward from here.
        /// </summary>
        public Vector3 gridStartingPosition = new Vector3(2.707f, -0.774f, -1);
        public int gridHeight = 6;
        public int gridWidth = 6;
        /// <summary>
        /// Price of the second fish-paid clear on a lake. The first clear costs nothing, because
        /// the base price starts at 0 after ResetLake.
        /// </summary>
        public int secondSlotPrice = 100;
        /// <summary>
        /// Each later fish-paid clear multiplies the base price by this and rounds. With 100 and 4
        /// the sequence of prices is 0, 100, 400, 1600.
        /// </summary>
        public float slotClearPriceMultiplier = 4;

        /// <summary>
        /// Shown over the selected slot, and hidden when the selection is cleared through
        /// SelectedSlot.
        /// </summary>
        public SelectionRectangle selectionRectangle;

        public GameObject goldTileExplosion;
        public GameObject landTileExplosion;

        public Transform gridSlotPrefab;
        /// <summary>
        /// Lake number starting at 1. GetLastTilePrice indexes levelConfig.lakes with currentLake -
        /// 1.
        /// </summary>
        public int currentLake = 1;

        /// <summary>
        /// Base price before the Terraforming perk is applied. ResetLake sets it to 0 for each
        /// lake, and it is saved to lakeData.newWaterSlotPrice after every change.
        /// </summary>
        private decimal newWaterSlotPrice;

        /// <summary>
        /// True while a gold tile's timer runs or the tile waits to be collected. Copied into
        /// lakeData.goldSlotClearing.
        /// </summary>
        public bool goldSlotClearing = false;

        public LakeConfig levelConfig;

        /// <summary>
        /// Indexed [x, y], with x in 0..gridWidth-1 and y in 0..gridHeight-1. Each slot's xIndex
        /// and yIndex match its position, and every neighbour check relies on that.
        /// </summary>
        public GridSlot[,] slots;
        /// <summary>
        /// Number of cleared tiles on the current lake. ResetLake sets it to zero and each clear
        /// raises it by one.
        /// </summary>
        public int waterSlots;

        [SerializeField] private UI.ProgressBar _goldSlotProgressBar;
        /// <summary>
        /// Seconds left on the gold tile's clear timer. It is set from GetGoldSlotTime when the
        /// timer starts, and set to zero when the tile is bought out with goldfish or the lake
        /// resets.
        /// </summary>
        private float _goldSlotTimer;

        /// <summary>
        /// Gold tiles cleared so far. Restored from goldSlotsTransformed, and GetGoldSlotTime uses
        /// it to pick the wait.
        /// </summary>
        private int _goldSlotsClearedCount;
        private GridSlot _selectedSlot;

        public delegate void ContraptionPlacedInSlot();

        public delegate void DeepWaterCreated();

        public delegate void GoldSlotCleared();

        public delegate void LakeChanged(int newLake);

        public delegate void SlotCleared(int waterSlots);

        public GridSlot SelectedSlot
        {
            get => _selectedSlot;
            // The previous slot is told it lost selection before the field changes. Assigning the
            // same slot again therefore deselects it and then shows the rectangle on it again.
            // Assigning null hides the rectangle.
            set
            {
                if (_selectedSlot != null)
                {
                    _selectedSlot.OnDeselect();
                }

                _selectedSlot = value;

                if (_selectedSlot != null)
                {
                    selectionRectangle.Show(_selectedSlot.transform);
                }
                else
                {
                    selectionRectangle.Hide();
                }
            }
        }

        public bool ToolReadyToUpgrade { get; set; }
        /// <summary>
        /// Land and gold tiles still on the lake. CreateGoldTile and CreateLandTile each add one,
        /// rocks add none, and each clear removes one.
        /// </summary>
        public int SlotsRequiredToMove { get; set; }

        public float GoldSlotTimer
        {
            get => _goldSlotTimer;
            // Copies the value to every slot marked SetToClear so their own timers match this one.
            // The slots array must already be filled.
            set
            {
                _goldSlotTimer = value;
                foreach (var slot in slots)
                {
                    if (slot.SetToClear)
                        slot.GoldSlotTimer = value;
                }
            }
        }

        /// <summary>
        /// The gold tile whose timer is running or finished, or null. Only one is held at a time.
        /// </summary>
        public GridSlot GoldSlotSetToClear { get; set; }

        public decimal NewWaterSlotPrice
        {
            get
            {
                // Example: a base of 400 with a Terraforming multiplier of 0.75 gives 300. While
                // the base is 0 the result is 0 whatever the perk, so the first clear on each lake
                // is free.
                return newWaterSlotPrice *
                       (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Terraforming);
            }
        }


        /// <summary>
        /// True from the start of ChangeLakeRoutine until the new lake is built and the fish are
        /// adjusted.
        /// </summary>
        public bool ChangingLake { get; set; }

        public event SlotCleared SlotClearedEvent;
        public event GoldSlotCleared GoldSlotClearedEvent;
        public event LakeChanged LakeChangedEvent;
        public event ContraptionPlacedInSlot ContraptionPlaceInSlotEvent;
        public event DeepWaterCreated DeepWaterCreatedEvent;

        /// <summary>
        /// Checks the Left Alt lake shortcuts every frame.
        /// </summary>
        private void Update()
        {
            DevChangeLake();
        }


        public void UpdateGraphicTimer(float time)
        {
            // Hands the remaining time to the gold progress bar.
            _goldSlotProgressBar.UpdateProgressBar(time, false);
        }

        /// <summary>
        /// True when any action is affordable: the next tile price, a finished gold timer, or a
        /// tool upgrade.
        /// </summary>
        public bool CheckIfActionsAreAvailable()
        {
            bool actionsAvailable = false;

            // Before the first fish-paid clear the price is 0, so the first test passes whenever
            // the fish collected are zero or more.
            if (Globals.Instance.GameManager.GetFishCollected() >= NewWaterSlotPrice ||
                (GoldSlotSetToClear != null && GoldSlotSetToClear.GoldSlotTimer <= 0) || ToolReadyToUpgrade)
                actionsAvailable = true;

            return actionsAvailable;
        }

        
        /// <summary>
        /// Holding Left Alt and pressing a number-row key 1 to 9 jumps to that lake, and 0 jumps to
        /// lake 10. The jump goes through ChangeLakePressed(int), so investments are withdrawn
        /// first. Only the first matching key in a frame is handled.
        /// </summary>
        private void DevChangeLake()
        {
            if (Input.GetKey(KeyCode.LeftAlt))
            {
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    ChangeLakePressed(1);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    ChangeLakePressed(2);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    ChangeLakePressed(3);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    ChangeLakePressed(4);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha5))
                {
                    ChangeLakePressed(5);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha6))
                {
                    ChangeLakePressed(6);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha7))
                {
                    ChangeLakePressed(7);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha8))
                {
                    ChangeLakePressed(8);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha9))
                {
                    ChangeLakePressed(9);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha0))
                {
                    ChangeLakePressed(10);
                }
            }
        }

        /// <summary>
        /// Must run before Load. It reads the saved lake number, raises the highest-lake records,
        /// allocates the slots array and spawns the slot objects. The all-time record is compared
        /// with &lt;= and the current-ascension record with &lt;; neither record ever goes down
        /// here.
        /// </summary>
        public void Init()
        {
            currentLake = Global.Instance.CurrentGameData.lake;
            if (Global.Instance.CurrentGameData.lakeData.highestLakeReached <= currentLake)
            {
                Global.Instance.CurrentGameData.lakeData.highestLakeReached = currentLake;
            }
            if (Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension < currentLake)
            {
                Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension = currentLake;
            }
            slots = new GridSlot[gridWidth, gridHeight];
            CreateGrid();
        }

        /// <summary>
        /// With no save, a fresh lake is generated and its count of land and gold tiles is stored
        /// as removableSlotsLeft. With a save, the grid is rebuilt from the stored slot data
        /// instead.
        /// </summary>
        public void Load()
        {
            //If a save file doesn't exist, create a new lake
            if (!Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName()))
            {
                CreateLakeOnGrid(currentLake);
                Global.Instance.CurrentGameData.lakeData.removableSlotsLeft = SlotsRequiredToMove;
            }
            //if there already is a file, load all data
            else
            {
                LoadExistingLake();
            }
        }

        public void UpdateLakeMultiplier()
        {
            // The bonus counts every lake passed in this ascension. Example: highest lake 4 with a
            // TopSpot multiplier of 1.5 gives (4 - 1) * 1.5 = 4.5, and lake 1 gives 0.
            Globals.Instance.GameManager.LakeMultiplier = (Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension - 1) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TopSpot);
        }
        
        /// <summary>
        /// Moves to the next lake. Unlike the overload that takes a level, it leaves investments
        /// and the investing graph as they are.
        /// </summary>
        public void ChangeLakePressed()
        {
            StartCoroutine(ChangeLakeRoutine(currentLake + 1));
        }

        /// <summary>
        /// Investments are withdrawn and the graph is reset before the lake change starts.
        /// </summary>
        public void ChangeLakePressed(int level)
        {
            Globals.Instance.Player.Investing.Withdraw();
            UIManager.Instance.investingPanel.InvestingGraph.Reset();
            StartCoroutine(ChangeLakeRoutine(level));
        }

        /// <summary>
        /// Runs as a coroutine. It raises the highest-lake records, waits one second while the
        /// 3-second transition plays, rebuilds the lake, adjusts fish and finally shows the lake
        /// introduction. The multipliers are read first so the introduction can compare old and new
        /// values. currentLake must be set before ResetLake, which builds from it.
        /// </summary>
        public IEnumerator ChangeLakeRoutine(int targetLevel)
        {
            var previousFPS = Globals.Instance.GameManager.CombinedIdleMultiplier;
            var previousFPT = Globals.Instance.GameManager.CombinedActiveMultiplier;
            // Moving to a lower lake number keeps part of the fish. Any other target, including
            // the same lake, removes them all.
            var toEarlierLake = targetLevel < currentLake;

            ChangingLake = true;
            StartCoroutine(UIManager.Instance.PerformTransition(3f));
            StartCoroutine(Globals.Instance.AudioManager.PauseMusicAndAmbiance(UIManager.Instance.transitionTime ));

            AudioSource aSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            aSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(aSource, AudioManager.SFXType.LakeChange);
            currentLake = targetLevel;
            if (Global.Instance.CurrentGameData.lakeData.highestLakeReached <= currentLake)
            {
                Global.Instance.CurrentGameData.lakeData.highestLakeReached = currentLake;
            }
            if (Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension < currentLake)
            {
                Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension = currentLake;
            }
            // ResetLake runs one second in, while the transition is still playing.
            yield return new WaitForSeconds(1);
            ResetLake();

            //Disable Autorods while the lake changes
            StartCoroutine(Globals.Instance.Player.PauseAutorods(4));

            //We stop the RefreshGrowthCoroutine on Lake Change so that our per second calculations don't recalculate while we animate the fish with Flexible tweens
            Globals.Instance.GameManager.StopAllCoroutines();

            // Example: 1000 fish with a MemoryLane multiplier of 0.25 leave 250. All fish are
            // removed first and the kept amount is added back, so the total ends at exactly the
            // rounded value.
            if (toEarlierLake)
            {
                var fish = decimal.Round(Globals.Instance.GameManager.GetFishCollected() * (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.MemoryLane));
                Globals.Instance.GameManager.DecreaseFishCollected(Globals.Instance.GameManager.GetFishCollected());
                Globals.Instance.GameManager.AddFish(fish);
            }
            else
            {
                Globals.Instance.GameManager.DecreaseFishCollected(Globals.Instance.GameManager.GetFishCollected());
            }
            UIManager.Instance.mainPanel.lakeButton.GetComponentInChildren<SimplePulse>(true).Hide();
            // ChangingLake is cleared before LakeChangedEvent listeners run, so they see the
            // change as finished.
            ChangingLake = false;

            LakeChangedEvent?.Invoke(currentLake);

            // Started on LevelManager, so that component owns the coroutine. It receives the
            // multipliers captured before the change.
            Globals.Instance.LevelManager.StartCoroutine(Globals.Instance.LevelManager.ShowLakeIntroduction(currentLake, previousFPS, previousFPT));
        }

        /// <summary>
        /// Sends the player back to lake 1 at once. The current-ascension record drops to 1 and the
        /// all-time record is kept. Unlike ChangeLakeRoutine, there is no transition, no wait and
        /// no fish adjustment. Gold-timer state is cleared first, so the matching block in
        /// ResetLake finds nothing left to do.
        /// </summary>
        public void AscensionReset()
        {
            var previousFPS = Globals.Instance.GameManager.CombinedIdleMultiplier;
            var previousFPT = Globals.Instance.GameManager.CombinedActiveMultiplier;
            currentLake = 1;
            Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension = currentLake;
            if (goldSlotClearing)
            {
                goldSlotClearing = false;
                Global.Instance.CurrentGameData.lakeData.goldSlotClearing = false;

                _goldSlotTimer = 0;
                Global.Instance.CurrentGameData.lakeData.goldSlotTimer = 0;
                UIManager.Instance.mainPanel.goldenLandButton.Disable();
                if (GoldSlotSetToClear != null)
                {
                    GoldSlotSetToClear.ResetGoldTile();
                    GoldSlotSetToClear = null;
                }
            }

            ResetLake();
            UIManager.Instance.mainPanel.lakeButton.GetComponentInChildren<SimplePulse>(true).Hide();
            
            LakeChangedEvent?.Invoke(currentLake);

            Globals.Instance.LevelManager.StartCoroutine(Globals.Instance.LevelManager.ShowLakeIntroduction(currentLake, previousFPS, previousFPT));
        }

        /// <summary>
        /// Wipes the grid and builds the lake for currentLake. Clearing every slot destroys
        /// contraptions and whirlpools and sets each slot to Null, which the fill step of
        /// CreateLakeOnGrid needs. The base price returns to 0, so the first clear on the new lake
        /// is free. Listeners get SlotClearedEvent with 0 water slots before the new layout exists.
        /// </summary>
        public void ResetLake()
        {
            //Destroy everything, reset all values, call create lake
            waterSlots = 0;
            newWaterSlotPrice = 0;
            SlotsRequiredToMove = 0;
            foreach (var slot in slots)
            {
                ClearSlot(slot);
            }

            SlotClearedEvent?.Invoke(waterSlots);
            if (goldSlotClearing)
            {
                goldSlotClearing = false;
                Global.Instance.CurrentGameData.lakeData.goldSlotClearing = false;

                _goldSlotTimer = 0;
                Global.Instance.CurrentGameData.lakeData.goldSlotTimer = 0;
                UIManager.Instance.mainPanel.goldenLandButton.Disable();
                if (GoldSlotSetToClear != null)
                {
                    GoldSlotSetToClear.ResetGoldTile();
                    GoldSlotSetToClear = null;
                }
            }

            // CreateLakeOnGrid sets CurrentGameData.lake, which the UniqueFishManager call below
            // reads, so it must come first.
            CreateLakeOnGrid(currentLake);
            Globals.Instance.LevelManager.ChangeLakeSetup(currentLake);
            Globals.Instance.UniqueFishManager.LevelChanged(Global.Instance.CurrentGameData.lake);
            // Counters are saved only after the layout is built, so removableSlotsLeft holds the
            // new lake's land and gold count.
            Global.Instance.CurrentGameData.lakeData.waterSlots = waterSlots;
            Global.Instance.CurrentGameData.lakeData.removableSlotsLeft = SlotsRequiredToMove;
            Global.Instance.CurrentGameData.lakeData.newWaterSlotPrice = newWaterSlotPrice;
            Globals.Instance.Player.PerkManager.RefreshFishGauntlet();
        }

        /// <summary>
        /// Lays out a random lake and retries until it passes the checks. While the tutorial is on
        /// its ChangeLake step, a layout that could produce deep water is rejected. Otherwise, lake
        /// 3 rejects a layout that cannot produce deep water. Each attempt starts from an empty
        /// saved slot list and adds one entry per slot, so gridSlotDatas ends up holding exactly
        /// the final layout. Retries are random and have no limit.
        /// </summary>
        public void CreateLakeOnGrid(int level)
        {
            var isConfigOkay = true;
            
            do
            {
                Global.Instance.CurrentGameData.lake = level;
                if (Global.Instance.CurrentGameData.lakeData.gridSlotDatas.Count > 0)
                {
                    Global.Instance.CurrentGameData.lakeData.gridSlotDatas.Clear();
                }

                // Same lake-bonus formula as UpdateLakeMultiplier.
                Globals.Instance.GameManager.LakeMultiplier = (Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension - 1) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TopSpot);
                //Get our current Lake Configuration
                var lakeConfig = levelConfig.GetLakeConfig(level);

                //Create Middle Area
                var middle = CreateMiddle(lakeConfig.tileCount);

                //Create outer ring from middle
                var outer = CreateOuterRing(lakeConfig.tileCount);

                //Fill the area with Land and Gold
                FillTiles(middle, outer, lakeConfig);

                //Initializing slots and updating their visual state
                foreach (var slot in slots)
                {
                    // Entries are only added to save data here. StashSlotData later updates these
                    // entries but never creates them.
                    if (slot != null)
                    {
                        slot.Init();
                        slot.UpdateVisuals();

                        Global.Instance.CurrentGameData.lakeData.gridSlotDatas.Add(new GridSlotData
                        {
                            type = slot.type,
                            slotTypeName = slot.slotTypeName,
                            xIndex = slot.xIndex,
                            yIndex = slot.yIndex
                        });
                    }
                }
                
                if (Globals.Instance.GameManager.TutorialManager.currentStateType == TutorialManager.TutorialStateType.ChangeLake)
                {
                    Debug.LogWarning("Checking deep water");
                    if (DeepWaterPossible())
                    {
                        Debug.LogError("Deep water possible before tutorial step. Recreating lake");
                        isConfigOkay = false;
                        
                        // The rejected layout is undone as in ResetLake: counters go back to 0 and
                        // every slot back to Null, so the next attempt's fill finds empty slots.
                        waterSlots = 0;
                        newWaterSlotPrice = 0;
                        SlotsRequiredToMove = 0;
                        
                        foreach (var slot in slots)
                        {
                            ClearSlot(slot);
                        }
                    }
                    else
                    {
                        isConfigOkay = true;
                    }
                }
                else if (level == 3)
                {
                    if (!DeepWaterPossible())
                    {
                        Debug.LogError("Deep water not possible in Lake 3. Recreating lake");
                        isConfigOkay = false;
                        
                        waterSlots = 0;
                        newWaterSlotPrice = 0;
                        SlotsRequiredToMove = 0;
                        
                        foreach (var slot in slots)
                        {
                            ClearSlot(slot);
                        }
                    }
                    else
                    {
                        isConfigOkay = true;
                    }
                }
            } while (!isConfigOkay);
        }

        /// <summary>
        /// Picks the play area and assigns tile types. The area starts as the middle square and is
        /// topped up with random outer-ring slots until it holds tileCount slots; tilesToFill is
        /// the same list object as middle. Gold and rock tiles then go on random area slots that
        /// are still Null, drawing again when a slot is taken, so goldTiles plus rockTiles must not
        /// exceed tileCount. The rest of the area becomes land, and slots outside it become rock.
        /// </summary>
        private void FillTiles(List<GridSlot> middle, List<GridSlot> outer, Lake lakeConfig)
        {
            var tilesToFill = middle;

            //Calculating how many slots are missing in the middle
            var slotsToFill = lakeConfig.tileCount - middle.Count;
            // Example on a 6x6 grid with tileCount 10: the middle is the centre 2x2 (4 slots), the
            // ring is the 12 slots around it, and 6 of those are drawn without replacement.
            for (var i = 0; i < slotsToFill; i++)
            {
                //Getting a random tile and saving to new land
                var tile = Random.Range(0, outer.Count);
                tilesToFill.Add(outer[tile]);

                //Removing it
                outer.RemoveAt(tile);
            }

            for (var i = 0; i < lakeConfig.goldTiles; i++)
            {
                var tile = Random.Range(0, tilesToFill.Count);

                //Making sure that we're filling a pool
                if (tilesToFill[tile].type == SlotType.Null)
                {
                    CreateGoldTile(tilesToFill[tile]);
                }
                else
                {
                    // A taken slot does not count toward the total, so the loop draws again.
                    i--;
                }
            }

            for (var i = 0; i < lakeConfig.rockTiles; i++)
            {
                var tile = Random.Range(0, tilesToFill.Count);

                //Making sure that we're filling a pool
                if (tilesToFill[tile].type == SlotType.Null)
                {
                    CreateRockTile(tilesToFill[tile]);
                }
                else
                {
                    i--;
                }
            }

            //Making sure the other tiles are instantiated as LandTypes
            for (var i = 0; i < tilesToFill.Count; i++)
            {
                if (tilesToFill[i].type == SlotType.Null)
                {
                    CreateLandTile(tilesToFill[i]);
                }
            }

            // Any slot still Null at this point lies outside the play area.
            FillEmptySlots();
        }

        /// <summary>
        /// Gold and land tiles count toward SlotsRequiredToMove. Rock tiles do not, since
        /// PurchaseNewWaterSlot only clears land and gold.
        /// </summary>
        private void CreateGoldTile(GridSlot tile)
        {
            tile.type = SlotType.GoldenLand;
            tile.slotTypeName = "Gold";

            tile.slotObjectSprite = goldSprite;
            SlotsRequiredToMove++;
        }

        private void CreateLandTile(GridSlot tile)
        {
            tile.type = SlotType.Land;
            tile.slotTypeName = "Land";
            tile.slotObjectSprite = landSprite;
            SlotsRequiredToMove++;
        }

        private void CreateRockTile(GridSlot tile)
        {
            tile.type = SlotType.Rock;
            tile.slotTypeName = "Rock";
            // Rocks inside the play area get no sprite, while FillEmptySlots gives rocks outside
            // it rockSprite.
            tile.slotObjectSprite = null;
        }

        //Clears the tile and adds a cost for every next one
        public void PurchaseNewWaterSlot(GridSlot slotToPurchase)
        {
            // Only a purchase with fish raises the price: a land purchase or starting a gold timer.
            // Gold clears, paid in goldfish or free at the timer's end, do not.
            var increaseCost = false;
            // Set only by a goldfish-paid or free gold clear. The whirlpool is added after
            // ClearSlot, because ClearSlot resets hasWhirlpool.
            var createWhirlpool = false;

            // A gold tile moves through three states. With neither flag set, paying the fish price
            // starts its timer. With SetToClear only, paying GoldSlotPrice in goldfish clears it
            // at once. With both flags set, it clears for free. Each clear sets or keeps
            // ReadyToBreak, and the shared block below acts on that flag.
            if (slotToPurchase.type == SlotType.GoldenLand)
            {
                if (!slotToPurchase.SetToClear && !slotToPurchase.ReadyToBreak)
                {
                    // decimal.Round rounds halves to the even neighbour, so a price of 250.5 is
                    // charged as 250.
                    if (Globals.Instance.GameManager.GetFishCollected() >= NewWaterSlotPrice)
                    {
                        Globals.Instance.GameManager.DecreaseFishCollected(decimal.Round(NewWaterSlotPrice));
                        increaseCost = true;
                        
                        // The timer length depends on how many gold tiles were cleared before,
                        // through GetGoldSlotTime.
                        _goldSlotTimer = GetGoldSlotTime();

                        slotToPurchase.SetToClear = true;
                        goldSlotClearing = true;

                        GoldSlotSetToClear = slotToPurchase;
                        UIManager.Instance.mainPanel.goldenLandButton.Enable(_goldSlotTimer);
                    }
                }
                else if (slotToPurchase.SetToClear && !slotToPurchase.ReadyToBreak)
                {
                    // Without enough goldfish in hand, the player is sent to the bowl if it holds
                    // enough, and otherwise to the goldfish page of the shop. Nothing is cleared
                    // in either case.
                    if (Globals.Instance.GameManager.GoldFish >= slotToPurchase.GoldSlotPrice)
                    {
                        GoldSlotClearedEvent?.Invoke();
                        
                        createWhirlpool = true;
                        UIManager.Instance.mainPanel.goldenLandButton.Disable();
                        Globals.Instance.GameManager.GoldFish -= slotToPurchase.GoldSlotPrice;
                        slotToPurchase.ReadyToBreak = true;
                        goldSlotClearing = false;
                        // Clearing it ends its timer, as the timer's own end does.
                        GoldSlotSetToClear = null;
                        _goldSlotTimer = 0;
                        Global.Instance.CurrentGameData.lakeData.goldSlotTimer = 0;

                        _goldSlotsClearedCount++;
                        Global.Instance.CurrentGameData.goldSlotsTransformed = _goldSlotsClearedCount;
                        // The purchase counter is raised before it is reported.
                        Globals.Instance.FrameworkBindings.Analytics.BypassTimer(++Global.Instance.CurrentGameData.shopData.bypassTimerPurchases, Global.Instance.CurrentGameData.landsTransformed);

                        GameObject explosion = Instantiate(goldTileExplosion, slotToPurchase.transform.position, Quaternion.identity);
                        Destroy(explosion.gameObject, 2);
                        
                    }
                    else if (Shop.Shop.GoldFishInBowl >= slotToPurchase.GoldSlotPrice)
                    {
                        UIManager.Instance.hud.bowl.Open();
                    }
                    else
                    {
                        UIManager.Instance.shopPopup.Open();
                        UIManager.Instance.shopPopup.NavigateTo(ShopPopup.ContentType.Goldfish);
                    }
                }
                else if (slotToPurchase.SetToClear && slotToPurchase.ReadyToBreak)
                {
                    // Both flags set: no payment is taken and the price does not rise.
                    GoldSlotClearedEvent?.Invoke();
                    createWhirlpool = true;
                    UIManager.Instance.mainPanel.goldenLandButton.Disable();
                    
                    GoldSlotSetToClear = null;
                    goldSlotClearing = false;

                    _goldSlotsClearedCount++;
                    Global.Instance.CurrentGameData.goldSlotsTransformed = _goldSlotsClearedCount;
                    _goldSlotProgressBar.ResetProgress();
                    GameObject explosion = Instantiate(goldTileExplosion, slotToPurchase.transform.position, Quaternion.identity);
                    Destroy(explosion.gameObject, 2);

                }
                // Saves the clearing flag after every gold branch, including branches that changed
                // nothing.
                Global.Instance.CurrentGameData.lakeData.goldSlotClearing = goldSlotClearing;
            }
            else if (slotToPurchase.type == SlotType.Land)
            {
                // Land is cleared as soon as the fish price is paid. With too few fish, nothing
                // happens.
                if (Globals.Instance.GameManager.GetFishCollected() >= NewWaterSlotPrice)
                {
                    Globals.Instance.GameManager.DecreaseFishCollected(decimal.Round(NewWaterSlotPrice));
                    increaseCost = true;

                    slotToPurchase.ReadyToBreak = true;
                    
                    GameObject explosion = Instantiate(landTileExplosion, slotToPurchase.transform.position, Quaternion.identity);
                    Destroy(explosion.gameObject, 2);
                }
            }

            // Shared clear step for land and gold. ClearSlot runs before UpdateSlotTypes so the
            // cleared slot, now Null, is itself turned into water and its neighbours see it as
            // open. Flags are reset after the counters change, and the selection is dropped, which
            // hides the selection rectangle.
            if (slotToPurchase.ReadyToBreak)
            {
                ClearSlot(slotToPurchase);

                if (slotToPurchase.type == SlotType.GoldenLand)
                {
                    GoldSlotSetToClear = null;
                }

                if (createWhirlpool)
                {
                    slotToPurchase.AddWhirlpool();
                }

                UpdateSlotTypes();

                SlotsRequiredToMove--;
                waterSlots++;
                Global.Instance.CurrentGameData.landsTransformed++;
                Globals.Instance.FrameworkBindings.Analytics.LandTransformed(Global.Instance.CurrentGameData.landsTransformed);
                slotToPurchase.SetToClear = false;
                slotToPurchase.ReadyToBreak = false;
                SelectedSlot = null;

                SlotClearedEvent?.Invoke(waterSlots);
            }

            if (increaseCost)
            {
                // The first fish-paid clear on a lake sets the base to secondSlotPrice. Later
                // clears multiply it and round half to even. With a multiplier of 1.5: 100, 150,
                // 225, then 337.5 rounds to 338.
                if (newWaterSlotPrice == 0)
                {
                    newWaterSlotPrice = secondSlotPrice;
                }
                else
                {
                    newWaterSlotPrice = Math.Round(newWaterSlotPrice * (decimal) slotClearPriceMultiplier);
                }

                Global.Instance.CurrentGameData.lakeData.newWaterSlotPrice = newWaterSlotPrice;
            }
            
            // HighestWaterCount only ever rises.
            if (waterSlots > Globals.Instance.GameManager.HighestWaterCount)
            {
                Globals.Instance.GameManager.HighestWaterCount = waterSlots;
            }
            Global.Instance.CurrentGameData.lakeData.waterSlots = waterSlots;
            Global.Instance.CurrentGameData.lakeData.removableSlotsLeft = SlotsRequiredToMove;

            // Saves the slot's final flags, including SetToClear when only a gold timer was
            // started.
            StashSlotData(slotToPurchase);
        }

        /// <summary>
        /// Returns a slot to Null with no sprite, whirlpool or contraption, and saves it. It does
        /// not pick a water type; UpdateSlotTypes does that afterwards.
        /// </summary>
        public void ClearSlot(GridSlot slotToClear, bool init = true)
        {
            slotToClear.hasWhirlpool = false;
            slotToClear.DestroyContraption();
            slotToClear.type = SlotType.Null;
            slotToClear.slotTypeName = "Empty";
            slotToClear.slotObjectSprite = null;
            StashSlotData(slotToClear);
        }

        /// <summary>
        /// Does nothing for a null tool. The tool is deactivated when its allowed depth does not
        /// match the slot: deep-only on shallow water, or shallow-only on deep water. It is
        /// activated in every other case, and its stats are updated either way. The tool data and
        /// the slot data are both saved, and the slot shows the tool's icon.
        /// </summary>
        public void PlaceContraptionToSlot(GridSlot slotToAddTo, ToolBase tool)
        {
            if (tool != null)
            {
                ContraptionPlaceInSlotEvent?.Invoke();

                slotToAddTo.tool = tool;
                slotToAddTo.tool.Slot = slotToAddTo;
           
                if(slotToAddTo.type == SlotType.ShallowWater && tool.slotsAllowed == ToolBase.SlotsAllowed.Deep ||
                    slotToAddTo.type == SlotType.DeepWater && tool.slotsAllowed == ToolBase.SlotsAllowed.Shallow)
                {
                    slotToAddTo.tool.Deactivate();
                    slotToAddTo.tool.UpdateStats();
                }
                else
                {
                    slotToAddTo.tool.Activate();
                    slotToAddTo.tool.UpdateStats();
                }

                slotToAddTo.StashToolData(slotToAddTo.tool);
                slotToAddTo.hasContraption = true;
                slotToAddTo.slotObjectSprite = tool.icon;
                slotToAddTo.UpdateVisuals();
                StashSlotData(slotToAddTo);
            }
        }

        /// <summary>
        /// True when some land or gold tile has all four neighbours inside the grid and also land
        /// or gold. Clearing that tile and those four neighbours would leave water with no land,
        /// rock, gold or grid edge beside it, which UpdateSlotTypes turns into deep water. Tiles on
        /// the grid edge never qualify, and a rock neighbour rules a tile out, since only land and
        /// gold can be cleared.
        /// </summary>
        public bool DeepWaterPossible()
        {
            foreach (var slot in slots)
            {
                if (slot.type == SlotType.GoldenLand || slot.type == SlotType.Land)
                {
                    int index_X = slot.xIndex;
                    int index_Y = slot.yIndex;
                    int landNeighbours = 0;

                    if (index_X + 1 < gridWidth)
                    {
                        if (slots[index_X + 1, index_Y].type == SlotType.Land ||
                            slots[index_X + 1, index_Y].type == SlotType.GoldenLand)
                        {
                            landNeighbours += 1;
                        }
                    }


                    if (index_X - 1 >= 0)
                    {
                        if (slots[index_X - 1, index_Y].type == SlotType.Land ||
                            slots[index_X - 1, index_Y].type == SlotType.GoldenLand)
                        {
                            landNeighbours += 1;
                        }
                    }


                    if (index_Y + 1 < gridHeight)
                    {
                        if (slots[index_X, index_Y + 1].type == SlotType.Land ||
                            slots[index_X, index_Y + 1].type == SlotType.GoldenLand)
                        {
                            landNeighbours += 1;
                        }
                    }


                    if (index_Y - 1 >= 0)
                    {
                        if (slots[index_X, index_Y - 1].type == SlotType.Land ||
                            slots[index_X, index_Y - 1].type == SlotType.GoldenLand)
                        {
                            landNeighbours += 1;
                        }
                    }

                    if (landNeighbours == 4)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Recomputes the depth of every water or Null slot. A slot is shallow when any of its four
        /// neighbours is land, rock or gold, or lies outside the grid, and deep otherwise; water
        /// and Null neighbours count as open. Example: a slot in column 0 is always shallow.
        /// DeepWaterCreatedEvent fires once for each slot that newly becomes deep, and each visited
        /// slot is saved.
        /// </summary>
        public void UpdateSlotTypes()
        {
            foreach (var slot in slots)
            {
                bool isShallow;

                if (slot.type == SlotType.DeepWater || slot.type == SlotType.ShallowWater || slot.type == SlotType.Null)
                {
                    isShallow = false;

                    int index_X = slot.xIndex;
                    int index_Y = slot.yIndex;
                    // Each bounds check already keeps the indexes in range. An index error would
                    // be logged and treated as shallow.
                    try
                    {
                        if (index_X + 1 < gridWidth)
                        {
                            if (slots[index_X + 1, index_Y].type == SlotType.Land || slots[index_X + 1, index_Y].type == SlotType.Rock || slots[index_X + 1, index_Y].type == SlotType.GoldenLand)
                            {
                                isShallow = true;
                            }
                        }
                        else
                        {
                            isShallow = true;
                        }
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        isShallow = true;
                        Debug.LogError("GridManager UpdateSlotTypes: " + e.Message);
                    }

                    try
                    {
                        if (index_X - 1 >= 0)
                        {
                            if (slots[index_X - 1, index_Y].type == SlotType.Land  || slots[index_X - 1, index_Y].type == SlotType.Rock || slots[index_X - 1, index_Y].type == SlotType.GoldenLand)
                            {
                                isShallow = true;
                            }
                        }
                        else
                        {
                            isShallow = true;
                        }
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        isShallow = true;
                        Debug.LogError("GridManager UpdateSlotTypes: " + e.Message);
                    }

                    try
                    {
                        if (index_Y + 1 < gridHeight)
                        {
                            if (slots[index_X, index_Y + 1].type == SlotType.Land  || slots[index_X, index_Y + 1].type == SlotType.Rock || slots[index_X, index_Y + 1].type == SlotType.GoldenLand)
                            {
                                isShallow = true;
                            }
                        }
                        else
                        {
                            isShallow = true;
                        }
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        isShallow = true;
                        Debug.LogError("GridManager UpdateSlotTypes: " + e.Message);
                    }

                    try
                    {
                        if (index_Y - 1 >= 0)
                        {
                            if (slots[index_X, index_Y - 1].type == SlotType.Land  || slots[index_X, index_Y - 1].type == SlotType.Rock || slots[index_X, index_Y - 1].type == SlotType.GoldenLand)
                            {
                                isShallow = true;
                            }
                        }
                        else
                        {
                            isShallow = true;
                        }
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        isShallow = true;
                        Debug.LogError("GridManager UpdateSlotTypes: " + e.Message);
                    }

                    // ChangeType is called only when the type actually changes. A Null slot always
                    // differs from both water types, so it always gets one.
                    if (isShallow == false)
                    {
                        if (slot.type != SlotType.DeepWater)
                        {
                            slot.ChangeType(SlotType.DeepWater);

                            DeepWaterCreatedEvent?.Invoke();
                        }
                    }
                    else if (isShallow == true)
                    {
                        if (slot.type != SlotType.ShallowWater)
                        {
                            slot.ChangeType(SlotType.ShallowWater);
                        }
                    }

                    StashSlotData(slot);
                }
            }
        }


        /// <summary>
        /// Spawns one slot per cell as a child of this object, row by row from the top. Cell (x, y)
        /// sits at start.x + x * slotWidth and start.y - y * slotWidth. With slotWidth 1 and the
        /// default start, cell (2, 3) lands at (4.707, -3.774, -1). Slot (0,0) keeps the start
        /// position's own z, and every other slot gets z -1.
        /// </summary>
        public void CreateGrid()
        {
            //We need to loop through and create each slot on our grid
            for (var y = 0; y < gridHeight; y++)
            {
                for (var x = 0; x < gridWidth; x++)
                {
                    if (x == 0 && y == 0)
                    {
                        var spawnPoint = gridStartingPosition;
                        var slot = Instantiate(gridSlotPrefab, transform, true);
                        slot.position = spawnPoint;
                        var gs = slot.GetComponent<GridSlot>();
                        gs.xIndex = x;
                        gs.yIndex = y;
                        slots[x, y] = gs;
                    }
                    else
                    {
                        var spawnPoint = new Vector3(gridStartingPosition.x + x * slotWidth,
                            gridStartingPosition.y - y * slotWidth, -1);
                        var slot = Instantiate(gridSlotPrefab, transform, true);
                        slot.position = spawnPoint;
                        var gs = slot.GetComponent<GridSlot>();
                        gs.xIndex = x;
                        gs.yIndex = y;
                        slots[x, y] = gs;
                    }

                    slots[x, y].tool = null;
                }
            }

            // On a screen narrower than ogAspect, the contraption view shrinks in x and y by the
            // ratio. Example: aspect 0.5 against 0.5625 scales by about 0.889. The z scale is set
            // to 1.
            if (Camera.main.aspect < ogAspect)
            {
                ContraptionViewTransform.localScale = new Vector3(ContraptionViewTransform.localScale.x * (Camera.main.aspect/ ogAspect) , ContraptionViewTransform.localScale.y * (Camera.main.aspect/ ogAspect), 1);
            }
            
        }

        /// <summary>
        /// Returns the border slots that FillTiles draws from to grow the play area. On a 6x6 grid,
        /// counts up to 4 return null. Counts 5 to 15 give the 12-slot border around the centre
        /// 2x2. Counts of 16 and above give the 20-slot outer edge of the grid.
        /// </summary>
        public List<GridSlot> CreateOuterRing(int playAreaTileCount)
        {
            var ring = new List<GridSlot>();

            int padding = 0;
            if (playAreaTileCount <= 4)
            {
                return null;
            }
            else if (playAreaTileCount <= 16)
            {
                padding = playAreaTileCount == 16 ? 0 : 1;
            }
            else if (playAreaTileCount <= 36)
            {
                padding = 0;
            }

            for (var y = 0; y < gridHeight; y++)
            {
                for (var x = 0; x < gridWidth; x++)
                {
                    // A slot is kept when it lies on the top or bottom row, or the left or right
                    // column, of the padded square. Corners match two tests but are added once.
                    if (y == padding && x >= padding && x <= gridWidth - (padding + 1) ||
                        y == gridHeight - (padding + 1) && x >= padding && x <= gridWidth - (padding + 1) ||
                        x == padding && y >= padding && y <= gridHeight - (padding + 1) ||
                        x == gridWidth - (padding + 1) && y >= padding && y <= gridHeight - (padding + 1))
                    {
                        ring.Add(slots[x, y]);
                    }
                }
            }

            return ring;
        }

        /// <summary>
        /// Returns the central square that always belongs to the play area. On a 6x6 grid, counts
        /// up to 15 give the centre 2x2. Counts 16 to 35 give the centre 4x4, and 36 gives the
        /// whole grid. Above 36 the padding stays 0, so the whole grid is returned.
        /// </summary>
        public List<GridSlot> CreateMiddle(int playAreaTileCount)
        {
            var padding = 0;
            if (playAreaTileCount <= 4)
            {
                padding = 2;
            }
            else if (playAreaTileCount <= 16)
            {
                // check if playArea is 16 tiles to fit else 
                padding = playAreaTileCount == 16 ? 1 : 2;
            }
            else if (playAreaTileCount <= 36)
            {
                padding = playAreaTileCount == 36 ? 0 : 1;
            }

            var middle = new List<GridSlot>();
            for (var y = padding; y < gridHeight - padding; y++)
            {
                for (var x = padding; x < gridWidth - padding; x++)
                {
                    middle.Add(slots[x, y]);
                }
            }

            return middle;
        }

        /// <summary>
        /// Turns every slot left Null by FillTiles into rock with rockSprite and the name Empty,
        /// and rewrites its indexes to its position. These rocks do not count toward
        /// SlotsRequiredToMove.
        /// </summary>
        public void FillEmptySlots()
        {
            for (var y = 0; y < gridHeight; y++)
            {
                for (var x = 0; x < gridWidth; x++)
                {
                    if (slots[x, y].type == SlotType.Null)
                    {
                        slots[x, y].type = SlotType.Rock;
                        slots[x, y].slotTypeName = "Empty";
                        slots[x, y].slotObjectSprite = rockSprite;
                        slots[x, y].xIndex = x;
                        slots[x, y].yIndex = y;
                    }
                }
            }
        }

        /// <summary>
        /// Asks each slot of the given type to refresh its own stats.
        /// </summary>
        public void UpdateSlotStats(SlotType type)
        {
            foreach (var slot in slots)
            {
                if (slot.type == type)
                {
                    slot.UpdateSlotStats();
                }
            }
        }
        
        /// <summary>
        /// Wait in seconds before a gold tile clears for free, scaled by the GoldDigger perk: 10
        /// for the first gold tile, then 60, 600, and 3600 for the fourth and every later one.
        /// Example: two cleared with a multiplier of 0.5 gives 300. A negative count matches no
        /// branch and returns 0.
        /// </summary>
        public float GetGoldSlotTime()
        {
            float waitTime = 0;
            if (_goldSlotsClearedCount >= 4)
            {
                waitTime = 3600 *
                           Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.GoldDigger);
            }
            else if (_goldSlotsClearedCount == 3)
            {
                waitTime = 3600 *
                           Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.GoldDigger);
            }
            else if (_goldSlotsClearedCount == 2)
            {
                waitTime = 600 *
                           Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.GoldDigger);
            }
            else if (_goldSlotsClearedCount == 1)
            {
                waitTime = 60 *
                           Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.GoldDigger);
            }
            else if (_goldSlotsClearedCount == 0)
            {
                waitTime = 10 *
                           Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.GoldDigger);
            }

            return waitTime;
        }

        /// <summary>
        /// Subtracts the time passed from the saved timer, copies the result to each gold slot set
        /// to clear, and saves it back. Example: 600 saved and 120 passed leave 480.
        /// </summary>
        public void UpdateTimer()
        {
            _goldSlotTimer = Global.Instance.CurrentGameData.lakeData.goldSlotTimer - TimePassedChecker.GetTimePassedInSeconds();
            foreach (var slot in slots)
            {
                if (slot.type == SlotType.GoldenLand)
                {
                    if (slot.SetToClear)
                    {
                        slot.GoldSlotTimer = _goldSlotTimer;
                    }
                }
            }
            Global.Instance.CurrentGameData.lakeData.goldSlotTimer = _goldSlotTimer;
        }

        /// <summary>
        /// Tells the selected slot it lost selection, but keeps the reference and leaves the
        /// selection rectangle as it is. Assign SelectedSlot = null to drop both.
        /// </summary>
        public void DeselectSlot()
        {
            if (_selectedSlot != null)
            {
                _selectedSlot.OnDeselect();
            }
        }
        
        
        public void RefreshLakeMultiplier()
        {
            Globals.Instance.GameManager.LakeMultiplier = (Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension - 1) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TopSpot);
        }

        /// <summary>
        /// Price of the last clear on the current lake, before the Terraforming perk. Clearable
        /// tiles are tileCount minus rockTiles. The first clear costs 0, so the loop applies
        /// secondSlotPrice and the multiplier totalSlots - 1 times. Example: 10 tiles, 2 rocks, 100
        /// and 4 give 100 * 4^6 = 409600 for the eighth clear. Fewer than two clearable tiles
        /// return 0.
        /// </summary>
        public decimal GetLastTilePrice()
        {
            decimal waterSlotPrice = 0;
            var totalSlots = Globals.Instance.GridManager.levelConfig.lakes[currentLake - 1].tileCount -
                             Globals.Instance.GridManager.levelConfig.lakes[currentLake - 1].rockTiles;

            for (var i = 1; i < totalSlots; i++)
            {
                if (i == 1)
                {
                    waterSlotPrice = secondSlotPrice;
                }
                else
                {
                    waterSlotPrice = Math.Round(waterSlotPrice * (decimal) slotClearPriceMultiplier);
                }
            }

            return waterSlotPrice;
        }

        /// <summary>
        /// Rebuilds state from save data: the counters, the gold timer minus the time passed
        /// offline, the lake bonus, then each slot. Slots are matched to saved entries by index,
        /// and a slot with no entry keeps what Init gave it. Water depth is read from the save, not
        /// recomputed.
        /// </summary>
        public void LoadExistingLake()
        {
            //Load all the game data
            newWaterSlotPrice = Global.Instance.CurrentGameData.lakeData.newWaterSlotPrice;
            waterSlots = Global.Instance.CurrentGameData.lakeData.waterSlots;
            SlotsRequiredToMove = Global.Instance.CurrentGameData.lakeData.removableSlotsLeft;
            _goldSlotsClearedCount = Global.Instance.CurrentGameData.goldSlotsTransformed;

            //Calculating offline time passed
            _goldSlotTimer = Global.Instance.CurrentGameData.lakeData.goldSlotTimer - TimePassedChecker.GetTimePassedInSeconds();
            goldSlotClearing = Global.Instance.CurrentGameData.lakeData.goldSlotClearing;
            if (goldSlotClearing)
            {
                // The button gets the duration that GetGoldSlotTime returns for the current clear
                // count.
                UIManager.Instance.mainPanel.goldenLandButton.Enable(GetGoldSlotTime());
            }

            //Lake Multiplier is (highest lake reached - 1), since we get bonuses from all previously reached lakes
            Globals.Instance.GameManager.LakeMultiplier = (Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension - 1) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TopSpot);

            //We need to init and update each slot so that the visuals are correct after load
            foreach (var slot in slots)
            {
                slot.Init();

                //We're going through the slots and assigning data gotten form the .json file to our empty grid slot objects
                foreach (var slotData in Global.Instance.CurrentGameData.lakeData.gridSlotDatas)
                {
                    if (slot.xIndex == slotData.xIndex && slot.yIndex == slotData.yIndex)
                    {
                        slot.type = slotData.type;
                        slot.slotTypeName = slotData.slotTypeName;
                        slot.SetToClear = slotData.setToClear;
                        slot.ReadyToBreak = slotData.readyToBreak;
                        slot.hasContraption = slotData.hasContraption;
                        slot.hasWhirlpool = slotData.hasWhirlpool;
                        
                        // A slot with either gold flag becomes the tracked gold tile. If several
                        // carry flags, the last one visited wins.
                        if (slot.SetToClear || slot.ReadyToBreak)
                        {
                            GoldSlotSetToClear = slot;
                        }

                        //If it has a contraption on it, place a tool to it
                        if (slot.hasContraption)
                        {
                            // A contraption is rebuilt from its saved tool data and placed, which
                            // also refreshes the visuals. With no tool data, the slot gets no
                            // visual update.
                            if(slotData.toolData != null)
                                PlaceContraptionToSlot(slot, Globals.Instance.Player.ContraptionManager.CreateTool(slotData.toolData.toolType, slot, slotData.toolData));
                        }
                        else
                        {
                            slot.UpdateVisuals();
                        }

                        // Only the first entry with matching indexes is applied.
                        break;
                    }
                }
            }

            UIManager.Instance.worldMap.UpdateNotification(0);
        }

        /// <summary>
        /// Copies the slot's type, name and flags into its saved entry, matched by index. A slot
        /// with no entry is not saved. Tool details are saved separately by GridSlot.StashToolData.
        /// </summary>
        public void StashSlotData(GridSlot slot)
        {
            //Here we're updating our .json file regarding the current slot.
            foreach (var slotData in Global.Instance.CurrentGameData.lakeData.gridSlotDatas)
            {
                if (slotData.xIndex == slot.xIndex && slotData.yIndex == slot.yIndex)
                {
                    slotData.type = slot.type;
                    slotData.slotTypeName = slot.slotTypeName;
                    slotData.hasContraption = slot.hasContraption;
                    slotData.setToClear = slot.SetToClear;
                    slotData.readyToBreak = slot.ReadyToBreak;
                    slotData.hasWhirlpool = slot.hasWhirlpool;
                }
            }
        }

        /// <summary>
        /// Null marks a slot that has no tile yet or was just cleared. It is the enum's default
        /// value, and UpdateSlotTypes turns any Null slot it visits into water.
        /// </summary>
        public enum SlotType
        {
            Null,
            ShallowWater,
            DeepWater,
            Land,
            GoldenLand,
            Rock
        }
    }
}

/*
 * Each grid tile's component: it draws the tile's sprites for its slot type, holds at most one
 * tool, and turns taps and drags into selection, info windows and tool moves. A press selects the
 * slot and opens the land tile window or the tool's upgrade panel. Dragging past dragThreshold
 * lifts the tool into a temporary sprite that follows the first touch, and release raycasts to
 * hand it to the grid manager for the target tile or back here. Gold tiles count down once set to
 * clear. Init must run first to cache the renderer, grid manager and input manager.
 */
namespace ClickerFishing
{
    using System.Collections.Generic;
    using UnityEngine;
    using ClickerFishing.Systems;
    using ClickerFishing.Data;
    using ClickerFishing.UI;
    using ClickerFishing.Audio;
    using TMPro;

    public class GridSlot : MonoBehaviour
    {
        // Drag n drop reference values
        public string slotTypeName;
        /// <summary>
        /// UpdateSlotStats sets this from a perk multiplier for shallow and deep water only; other
        /// types keep whatever value it already holds, 1 by default.
        /// </summary>
        public float slotMultiplier = 1f;

        public float secondsToBreak = 0f;
        public float minutesToBreak = 0f;

        /// <summary>
        /// Not serialized, so Unity neither saves nor restores this reference with the scene; the
        /// tool's saved form is written by StashToolData.
        /// </summary>
        [System.NonSerialized]
        public ToolBase tool;

        public Sprite slotObjectSprite;
        public SpriteRenderer waterSpriteRenderer;
        public SpriteRenderer deepWaterRenderer;
        public Transform whirlpool;

        /// <summary>
        /// OnMouseDrag compares this against twice the squared world distance moved; with the
        /// default 1, a drag starts once the pointer has moved just over 0.707 units.
        /// </summary>
        public float dragThreshold = 1f;

        public Color normalLevelTextColor;
        public Color boostedLevelTextColor;
        public Color deactivatedLevelTextColor;

        public TextMeshProUGUI levelText;
        public TextMeshProUGUI goldSlotTimerText;
        public Canvas levelTextCanvas;

        // Loaded reference values

        public GridManager.SlotType type;

        /// <summary>
        /// Grid coordinates; StashToolData uses them to find this tile's entries in the saved grid
        /// slot list.
        /// </summary>
        public int xIndex;
        public int yIndex;

        public int slotTackleLevelBoost;
        public int slotContraptionLevelBoost;

        /// <summary>
        /// RemoveToolFromSlot and DestroyContraption clear this and tool together. It decides
        /// whether a tap opens the tile window or the tool panel, and whether the level label
        /// shows.
        /// </summary>
        public bool hasContraption;
        public bool hasWhirlpool;
        /// <summary>
        /// Seconds left on a gold tile's countdown; Update lowers it by Time.deltaTime while the
        /// tile is set to clear and not yet ready.
        /// </summary>
        private float goldSlotTimer;

        // private
        private InputManager _input;

        private SpriteRenderer _slotObjectRenderer;
        private GridManager _gridManager;
        private bool setToClear; // -- Used for gold slots
        private bool readyToBreak; // -- Used for gold slots

        /// <summary>
        /// Non-null only while a lifted tool is being dragged; OnMouseDrag, Drag and OnMouseUp
        /// treat it as the marker that a drag is in progress.
        /// </summary>
        private GameObject _dragObject;
        /// <summary>
        /// Holds the lifted tool between pickup and drop, while the tile itself already has no
        /// tool.
        /// </summary>
        private ToolBase _draggedTool;

        /// <summary>
        /// World point of the press, recorded in OnMouseDown and measured against in OnMouseDrag.
        /// </summary>
        private Vector3 dragStartPosition;

        public Transform vacuumEffect;
        public Transform levelUpIcon;

        private ToolEffect _currentToolEffect;

        /// <summary>
        /// Remaining minutes rounded to a whole number, with a floor of 1: 30 seconds gives 0.5,
        /// which is raised to 1; 200 seconds gives 3.33, which rounds to 3. A zero or negative
        /// timer also gives 1.
        /// </summary>
        public int GoldSlotPrice
        {
            get
            {
                return Mathf.RoundToInt(Mathf.Clamp(goldSlotTimer / 60, 1, goldSlotTimer / 60));
            }
        }


        public float GoldSlotTimer
        {
            get
            {
                return goldSlotTimer;
            }
            set
            {
                goldSlotTimer = value;
            }
        }


        /// <summary>
        /// Setting true restarts the countdown from the grid manager's GoldSlotTimer and shows the
        /// timer label; setting false only hides the label and leaves the remaining time as it is.
        /// </summary>
        public bool SetToClear
        {
            get
            {
                return setToClear;
            }
            set
            {
                setToClear = value;

                if (setToClear)
                {
                    goldSlotTimer = Globals.Instance.GridManager.GoldSlotTimer;
                    goldSlotTimerText.gameObject.SetActive(true);
                }
                else
                {
                    goldSlotTimerText.gameObject.SetActive(false);
                }
            }
        }


        public bool ReadyToBreak { get => readyToBreak; set => readyToBreak = value; }
        public ToolEffect VisualEffect { get => _currentToolEffect; set => _currentToolEffect = value; }

        /// <summary>
        /// Caches the components used by UpdateVisuals, Update and the drag handlers, so it has to
        /// run before them; the canvas search also finds inactive children.
        /// </summary>
        public void Init()
        {
            levelTextCanvas = GetComponentInChildren<Canvas>(true);
            _slotObjectRenderer = GetComponent<SpriteRenderer>();
            _gridManager = GetComponentInParent<GridManager>();
            _input = Globals.Instance.InputManager;
        }

        public void UpdateVisuals()
        {
            // Rock and Null tiles draw no water or object, so both renderers are cleared in the
            // else branch below.
            if (type != GridManager.SlotType.Rock && type != GridManager.SlotType.Null)
            {
                // Every drawn type, land included, gets the shallow water background; deep water
                // only adds the overlay toggled below.
                waterSpriteRenderer.sprite = _gridManager.shallowWaterSprite;

                if(type == GridManager.SlotType.DeepWater)
                {
                    deepWaterRenderer.gameObject.SetActive(true);
                }
                else
                {
                    deepWaterRenderer.gameObject.SetActive(false);
                }

                // A tile with a contraption keeps its current slotObjectSprite, and water types
                // get no object sprite assigned here.
                if (type == GridManager.SlotType.Land && !hasContraption)
                {
                    slotObjectSprite = _gridManager.landSprite;
                }
                else if (type == GridManager.SlotType.GoldenLand && !hasContraption)
                {
                    slotObjectSprite = _gridManager.goldSprite;
                }
            }
            else
            {
                _slotObjectRenderer.sprite = null;
                waterSpriteRenderer.sprite = null;

                // Special case - all water sprites render in this class. The reason for this is that if there
                // is a contraption in the slot, we want the shallow water background to render on the 
                // contraption's layer. 
                deepWaterRenderer.gameObject.SetActive(false);
            }

            // This runs for every type, so a Rock or Null tile still shows slotObjectSprite when
            // one is set.
            if (slotObjectSprite != null)
            {
                _slotObjectRenderer.sprite = slotObjectSprite;
            }
            else
            {
                _slotObjectRenderer.sprite = null;
            }

            if(hasWhirlpool)
            {
                whirlpool.gameObject.SetActive(true);
            }
            else
            {
                whirlpool.gameObject.SetActive(false);
            }

            // Keeps the label in step with setToClear even when the field was changed without the
            // property setter, as ResetGoldTile does.
            if(!setToClear)
            {
                goldSlotTimerText.gameObject.SetActive(false);
            }
            else
            {
                goldSlotTimerText.gameObject.SetActive(true);
            }
        }



        public void ChangeType(GridManager.SlotType newType)
        {
            type = newType;

            // Runs after the type is assigned, so the perk multiplier is read for the new type.
            UpdateSlotStats();

            if (newType == GridManager.SlotType.ShallowWater)
            {
                slotTypeName = "Shallow";

                // Relies on tool being set whenever hasContraption is true. On shallow water,
                // deep-only tools stop, and shallow or both-depth tools start.
                if (hasContraption)
                {
                    if (tool.slotsAllowed == ToolBase.SlotsAllowed.Deep)
                    {
                        tool.Deactivate();
                    }
                    else if(tool.slotsAllowed == ToolBase.SlotsAllowed.Shallow || tool.slotsAllowed == ToolBase.SlotsAllowed.Both)
                    {
                        tool.Activate();
                    }

                    // Stats are refreshed a second time because UpdateSlotStats ran before the
                    // tool's active state changed.
                    tool.UpdateStats();
                }
            }
            else if (newType == GridManager.SlotType.DeepWater)
            {
                // Land types reach neither branch, so they keep the previous slotTypeName and tool
                // state.
                slotTypeName = "Deep";

                if (hasContraption)
                {
                    // Mirror of the shallow rules: shallow-only tools stop, and deep or both-depth
                    // tools start.
                    if(tool.slotsAllowed == ToolBase.SlotsAllowed.Shallow)
                    {
                        tool.Deactivate();
                    }
                    else if(tool.slotsAllowed == ToolBase.SlotsAllowed.Deep || tool.slotsAllowed == ToolBase.SlotsAllowed.Both)
                    {
                        tool.Activate();
                    }

                    tool.UpdateStats();

                }
            }

            // Redraws last, once the type and the tool state are final.
            UpdateVisuals();
        }



        /// <summary>
        /// Only a gold tile that is set to clear counts down; the remaining time is copied into the
        /// save data and the grid manager every frame so progress persists and time skips and
        /// notifications read the time left.
        /// </summary>
        private void Update()
        {
            if (type == GridManager.SlotType.GoldenLand)
            {
                if (SetToClear && !ReadyToBreak)
                {
                    goldSlotTimer -= Time.deltaTime;
                    _gridManager.UpdateGraphicTimer(goldSlotTimer);

                    Global.Instance.CurrentGameData.lakeData.goldSlotTimer = goldSlotTimer;
                    _gridManager.GoldSlotTimer = goldSlotTimer;

                    // After ReadyToBreak is set, the condition above fails, so the timer stops at
                    // its first value at or below zero.
                    if (goldSlotTimer <= 0)
                    {
                        ReadyToBreak = true;

                        UIManager.Instance.mainPanel.goldenLandButton.HideTimer();
                    }
                }
            }

            // Runs for every tile type each frame, not only for gold tiles.
            UpdateLevelText();
        }




        /// <summary>
        /// Writes the fields directly, bypassing the SetToClear setter, so the timer is zeroed
        /// rather than reloaded from the grid manager.
        /// </summary>
        public void ResetGoldTile()
        {
            goldSlotTimerText.gameObject.SetActive(false);
            setToClear = false;
            readyToBreak = false;
            goldSlotTimer = 0;

            goldSlotTimerText.text = string.Empty;
        }



        /// <summary>
        /// Shows only the largest unit, and minutes are total minutes, not a remainder. For
        /// example, 5400 seconds gives 1 plus the hour suffix, 150 gives 2 plus the minute suffix,
        /// and 20.4 gives 20 plus the second suffix. Anything that rounds to 0 seconds or below
        /// shows the done text.
        /// </summary>
        private void RunGoldSlotTimer()
        {
            float hoursLeft = Mathf.Floor(GoldSlotTimer / 60 / 60);
            float minutesLeft = Mathf.Floor(GoldSlotTimer / 60);
            float secondsLeft = Mathf.RoundToInt(GoldSlotTimer % 60);

            if (hoursLeft >= 1)
            {
                goldSlotTimerText.text = string.Format("{0}{1}", hoursLeft.ToString(), Language.Get("Suffix_Hour"));
            }
            else if (minutesLeft >= 1)
            {
                goldSlotTimerText.text = string.Format("{0}{1}", minutesLeft.ToString(), Language.Get("Suffix_Minute"));
            }
            else if (secondsLeft > 0)
            {
                goldSlotTimerText.text = string.Format("{0}{1}", secondsLeft.ToString(), Language.Get("Suffix_Second"));
            }
            else
            {
                goldSlotTimerText.text = Language.Get("Grid_Done");
            }
        }




        /// <summary>
        /// Called every frame from Update. It drives the countdown label, colours the level label
        /// by the tool's boosted, deactivated or normal state, and shows the level-up icon while
        /// the tool's CurrentCost is at most the fish collected.
        /// </summary>
        private void UpdateLevelText()
        {
            if (setToClear)
            {
                RunGoldSlotTimer();
            }

            if (hasContraption)
            {
                if (!levelText.gameObject.activeInHierarchy)
                {
                    levelText.gameObject.SetActive(true);
                }

                if (tool != null)
                {
                    
                    if(tool.CurrentState == ToolBase.State.Boosted)
                    {
                        levelText.color = boostedLevelTextColor;
                    }
                    else if(tool.CurrentState == ToolBase.State.Deactivated)
                    {
                        levelText.color = deactivatedLevelTextColor;
                    }
                    else
                    {
                        levelText.color = normalLevelTextColor;
                    }
                    
                    levelText.text = string.Format("{0}", NumberFormatter.FormatNumber(tool.ActiveLevel));
                }

                // The grid manager's ToolReadyToUpgrade is written only when the icon changes
                // visibility, not every frame.
                if (tool != null && tool.CurrentCost <= Globals.Instance.GameManager.GetFishCollected())
                {
                    if (!levelUpIcon.gameObject.activeInHierarchy)
                    {
                        levelUpIcon.gameObject.SetActive(true);

                        // Set tool ready to upgrade
                        _gridManager.ToolReadyToUpgrade = true;
                    }
                }
                else if (levelUpIcon.gameObject.activeInHierarchy)
                {
                    levelUpIcon.gameObject.SetActive(false);

                    // Set tool NOT ready to upgrade
                    _gridManager.ToolReadyToUpgrade = false;
                }
            }
            else
            {
                if (levelText.gameObject.activeInHierarchy)
                {
                    levelText.gameObject.SetActive(false);
                }

                if (levelUpIcon.gameObject.activeInHierarchy)
                {
                    levelUpIcon.gameObject.SetActive(false);
                }
            }
        }




        /// <summary>
        /// Reads the WaterFiltering perk multiplier for shallow water and the AbyssAdept multiplier
        /// for deep water, then refreshes the tool's stats if the tile holds one.
        /// </summary>
        public void UpdateSlotStats()
        {
            // Set slot modifier
            if (type == GridManager.SlotType.ShallowWater)
            {
               slotMultiplier = Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WaterFiltering);
            }
            else if (type == GridManager.SlotType.DeepWater)
            {
               slotMultiplier = Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.AbyssAdept);
            }

            if(hasContraption)
            {
                tool.UpdateStats();
            }
        }



        /// <summary>
        /// Does the same tool refresh as UpdateSlotStats, but it checks the tool reference instead
        /// of hasContraption and leaves the multiplier alone.
        /// </summary>
        public void CheckToolStats()
        {
            if (tool != null)
            {
                tool.UpdateStats();
            }
        }



        /// <summary>
        /// Only sets the flag; the whirlpool object appears on the next UpdateVisuals.
        /// </summary>
        public void AddWhirlpool()
        {
            hasWhirlpool = true;
        }




        public void OnSelect()
        {
            _gridManager.SelectedSlot = this;
        }

        /// <summary>
        /// Only notifies the tool; the grid manager's SelectedSlot is left unchanged.
        /// </summary>
        public void OnDeselect()
        {
            if (tool != null)
            {
                tool.Deselected();
            }
        }



        /// <summary>
        /// Fires the input manager's tile-selected event before marking this slot selected. An
        /// empty tile of one of the four ground or water types opens the land tile info window and
        /// plays a sound, the gold sound for GoldenLand only. A tile holding a tool opens the
        /// upgrade panel instead.
        /// </summary>
        public void GridSlotPressed()
        {
            Globals.Instance.InputManager.TriggerTileSelected(this);

            OnSelect();

            // If no contraption in this slot, this is a "ground" type slot.
            if (!hasContraption)
            {
                // The pooled source's object is activated before PlayAudio because Unity will not
                // play an AudioSource on an inactive object.
                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                source.gameObject.SetActive(true);

                switch (type)
                {
                    case GridManager.SlotType.Land:
                        UIManager.Instance.contraptionPanel.landTileInfoWindow.Open(this);
                        Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.LandSelect);
                        break;
                        
                    case GridManager.SlotType.GoldenLand:
                        UIManager.Instance.contraptionPanel.landTileInfoWindow.Open(this);
                        Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.GoldSelect);
                        break;

                    case GridManager.SlotType.ShallowWater:
                        UIManager.Instance.contraptionPanel.landTileInfoWindow.Open(this);
                        Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.LandSelect);
                        break;

                    case GridManager.SlotType.DeepWater:
                        UIManager.Instance.contraptionPanel.landTileInfoWindow.Open(this);
                        Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.LandSelect);
                        break;
                }
            }
            // If contraption exists in this slot, display the contraption info window.
            else if (hasContraption && tool != null)
            {
               tool.Selected();
               UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Open(tool);
            }
        }



        /// <summary>
        /// Performs the same pickup as OnMouseDrag, but without the distance check. It needs an
        /// active touch, since the drag sprite is placed at Input.GetTouch(0).
        /// </summary>
        public void BeginDrag()
        {
            Globals.Instance.InputManager.TriggerDeselect();


            Globals.Instance.GridManager.SelectedSlot = null;


            UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();

            if (tool != null)
            {
                _draggedTool = tool;
                // The tool is deactivated and its stats are refreshed while it is still in the
                // slot, before RemoveToolFromSlot drops the reference.
                tool.Deactivate();
                tool.UpdateStats();
            }

            if (_draggedTool != null)
            {
                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                source.gameObject.SetActive(true);

                Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPickup);

                // Empties the tile and stashes its slot data, but the tool stays in the player's
                // tool list, unlike with DestroyContraption.
                RemoveToolFromSlot();

                _dragObject = new GameObject(name);
                SpriteRenderer _dragRenderer = _dragObject.AddComponent<SpriteRenderer>();
                _dragRenderer.sprite = _draggedTool.icon;
                _dragRenderer.sortingLayerName = "UI";
                _dragRenderer.sortingOrder = 2;
                Vector3 dragPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                // z is zeroed so the sprite sits on the z = 0 plane rather than at the camera's
                // depth.
                dragPosition.z = 0f;
                _dragObject.transform.position = dragPosition;
            }
        }



        /// <summary>
        /// Every path puts _draggedTool somewhere: on an empty water tile, swapped with the target's
        /// tool, or back on this slot when the drop is invalid.
        /// </summary>
        public void EndDrag()
        {
            // Raycasts at the first touch. A valid target must be on the GridSlot layer and be
            // shallow or deep water.
            RaycastHit2D hit = _input.GetHitInfoAtTouchPosition(0);

            if (hit)
            {
                if (hit.transform.gameObject.layer == LayerMask.NameToLayer("GridSlot"))
                {
                    GridSlot targetSlot = hit.transform.GetComponent<GridSlot>();
                    
                    if (targetSlot.type == GridManager.SlotType.ShallowWater || targetSlot.type == GridManager.SlotType.DeepWater)
                    {
                        if (!targetSlot.hasContraption)
                        {
                            // Empty water target: the tool moves there, and this tile stays empty.
                            _gridManager.PlaceContraptionToSlot(targetSlot, _draggedTool);

                            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                            source.gameObject.SetActive(true);

                            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlace);
                        }
                        else
                        {
                            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                            source.gameObject.SetActive(true);

                            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceSwap);

                            // Swap: the target's tool is stopped and removed first, so both tiles
                            // are empty before the grid manager places each tool in the other's
                            // tile.
                            ToolBase targetTool = targetSlot.tool;

                            targetTool.Deactivate();
                            targetTool.UpdateStats();
                            targetSlot.RemoveToolFromSlot();

                            //Replace the contraption in the origin slot
                            _gridManager.PlaceContraptionToSlot(this, targetTool);


                            //Replace the contraption in the new selected slot
                            _gridManager.PlaceContraptionToSlot(targetSlot, _draggedTool);
                        }
                    }
                    // Else if what we're trying to move isn't valid
                    else
                    {
                        // Any non-water target sends the tool back to this tile with the error
                        // sound.
                        _gridManager.PlaceContraptionToSlot(this, _draggedTool);

                        AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                        source.gameObject.SetActive(true);

                        Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceError);
                    }

                    _draggedTool = null;

                }
                else
                {
                    // The hit is not on the GridSlot layer, so the tool returns here.
                    _gridManager.PlaceContraptionToSlot(this, _draggedTool);
                    _draggedTool = null;

                    AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                    source.gameObject.SetActive(true);

                    Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceError);
                }
            }
            else
            {
                // Nothing was hit, so the tool returns here.
                _gridManager.PlaceContraptionToSlot(this, _draggedTool);
                _draggedTool = null;

                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                source.gameObject.SetActive(true);

                Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceError);
            }

            // The drag sprite is destroyed on every path.
            Destroy(_dragObject);
        }

        /// <summary>
        /// Moves the drag sprite to the first touch on each call; does nothing when no drag is in
        /// progress.
        /// </summary>
        public void Drag()
        {
            if (_dragObject != null)
            {
                Vector3 dragPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                dragPosition.z = 0f;
                _dragObject.transform.position = dragPosition;
            }
        }



        // Clear this slot if it's a gold type
        private void ClearSlot()
        {
            _gridManager.ClearSlot(this, true);
        }



        /// <summary>
        /// Clears the tile's link to its tool without touching the tool itself. The shown callers
        /// deactivate the tool first and later hand it to the grid manager to place.
        /// </summary>
        private void RemoveToolFromSlot()
        {
            hasContraption = false;
            tool = null;
            
            // Redraw the grid based on what is removed 
            slotObjectSprite = null;
            // slotObjectSprite was nulled just above, so this redraw leaves a water tile with no
            // object sprite.
            UpdateVisuals();

            // Message the grid manager to save this slot for the level data
            _gridManager.StashSlotData(this);
        }



        /// <summary>
        /// Unlike RemoveToolFromSlot, this also takes the tool out of the player's
        /// ContraptionManager list, so the tool is gone rather than moved. Does nothing when the
        /// slot has no tool.
        /// </summary>
        public void DestroyContraption()
        {
            if (tool != null)
            {
                tool.Deactivate();
                tool.UpdateStats();

                Globals.Instance.Player.ContraptionManager.playerTools.Remove(tool);
                tool = null;

                hasContraption = false;

                slotObjectSprite = null;
                UpdateVisuals();
                _gridManager.StashSlotData(this);
            }
        }




        /// <summary>
        /// The parameter shadows the tool field, so the saved values come from the passed tool.
        /// Every saved entry with a matching xIndex and yIndex is updated, and a ToolData is
        /// created if one is missing. Nothing is written when no entry matches. Direction is saved
        /// only for a ContraptionBase; other tools store Direction.Null.
        /// </summary>
        public void StashToolData(ToolBase tool)
        {
            foreach (GridSlotData data in Global.Instance.CurrentGameData.lakeData.gridSlotDatas)
            {
                if (data.xIndex == this.xIndex && data.yIndex == this.yIndex)
                {
                    if (data.toolData == null)
                    {
                        data.toolData = new ToolData();
                    }

                    data.toolData.lastUpgradeCost = tool.LastUpgradeCost;
                    data.toolData.contraptionName = tool.toolName;

                    data.toolData.toolType = tool.toolType;
                    data.toolData.currentLevel = tool.CurrentLevel;

                    data.toolData.direction = tool is ContraptionBase ? (tool as ContraptionBase).direction : ContraptionBase.Direction.Null;

                    data.hasContraption = true;
                }
            }
        }




        /// <summary>
        /// Ignored with more than one touch or when the UI blocks the tap. Rock and Null tiles act
        /// like a tap on empty space: the selection and all three panels are cleared.
        /// </summary>
        public void OnMouseDown()
        {
            if(Input.touchCount > 1)
            {
                return;
            }

            if(UIManager.Instance.TapBlockedByUI())
            {
                return;
            }

            if (type != GridManager.SlotType.Null && type != GridManager.SlotType.Rock)
            {
                GridSlotPressed();

                // Recorded after the press so OnMouseDrag can measure how far the pointer has
                // moved.
                dragStartPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
            else
            {
                Globals.Instance.InputManager.TriggerDeselect();
                UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
                UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
                UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();

                Globals.Instance.GridManager.SelectedSlot = null;
            }
        }



        /// <summary>
        /// Once a drag sprite exists, it just follows the touch; a tile without a tool never starts
        /// a drag.
        /// </summary>
        public void OnMouseDrag()
        {
            if (UIManager.Instance.TapBlockedByUI())
            {
                return;
            }

            if (_dragObject != null)
            {
                Debug.Log("dragging");

                Vector3 dragPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                dragPosition.z = 0f;
                _dragObject.transform.position = dragPosition;
            }
            else if (tool == null)
            {
                return;
            }
            else
            {
                Vector3 currentPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // With the default dragThreshold of 1, moving 0.6 units gives 0.36 × 2 = 0.72,
                // which starts the drag; moving 0.5 units gives exactly 0.5, which does not.
                if ((currentPoint - dragStartPosition).sqrMagnitude * 2 > dragThreshold)
                {
                    Globals.Instance.InputManager.TriggerDeselect();

                    Globals.Instance.GridManager.SelectedSlot = null;


                    UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
                    UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
                    UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();

                    // tool is non-null here, because the branch above returned on null; the block
                    // repeats BeginDrag's pickup.
                    if (tool != null)
                    {
                        _draggedTool = tool;
                        tool.Deactivate();
                        tool.UpdateStats();
                    }

                    if (_draggedTool != null)
                    {
                        AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                        source.gameObject.SetActive(true);

                        Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPickup);

                        RemoveToolFromSlot();

                        _dragObject = new GameObject(name);
                        SpriteRenderer _dragRenderer = _dragObject.AddComponent<SpriteRenderer>();
                        _dragRenderer.sprite = _draggedTool.icon;
                        _dragRenderer.sortingLayerName = "UI";
                        _dragRenderer.sortingOrder = 2;
                        Vector3 dragPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                        dragPosition.z = 0f;
                        _dragObject.transform.position = dragPosition;
                    }
                }


            }

        }



        /// <summary>
        /// A non-null _dragObject means this same component lifted its own tool, so this tile is
        /// the origin for a swap or a return. Unlike EndDrag, the target only needs a GridSlot
        /// component, with no layer check; otherwise the outcomes match.
        /// </summary>
        public void OnMouseUp()
        {
            // Invalid drag, don't do anything
            if (_dragObject == null)
            {
                return;
            }

            Debug.Log("drop");

            // Raycasts at the first touch position, the same lookup EndDrag uses.
            RaycastHit2D hit = _input.GetHitInfoAtTouchPosition(0);

            if (hit)
            {
                GridSlot targetSlot = hit.transform.GetComponent<GridSlot>();

                if (targetSlot != null)
                {
                    if (targetSlot.type == GridManager.SlotType.ShallowWater || targetSlot.type == GridManager.SlotType.DeepWater)
                    {
                        if (!targetSlot.hasContraption)
                        {
                            _gridManager.PlaceContraptionToSlot(targetSlot, _draggedTool);

                            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                            source.gameObject.SetActive(true);

                            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlace);
                        }
                        else
                        {
                            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                            source.gameObject.SetActive(true);

                            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceSwap);

                            // Same swap order as in EndDrag: the target is emptied before both
                            // tools are placed.
                            ToolBase targetTool = targetSlot.tool;

                            targetTool.Deactivate();
                            targetTool.UpdateStats();
                            targetSlot.RemoveToolFromSlot();

                            //Replace the contraption in the origin slot
                            _gridManager.PlaceContraptionToSlot(this, targetTool);


                            //Replace the contraption in the new selected slot
                            _gridManager.PlaceContraptionToSlot(targetSlot, _draggedTool);
                        }
                    }
                    // Else if what we're trying to move isn't valid
                    else
                    {
                        _gridManager.PlaceContraptionToSlot(this, _draggedTool);

                        AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                        source.gameObject.SetActive(true);

                        Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceError);
                    }

                    _draggedTool = null;

                }
                else
                {
                    // The hit has no GridSlot, so the tool returns here with the error sound.
                    _gridManager.PlaceContraptionToSlot(this, _draggedTool);
                    _draggedTool = null;

                    AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                    source.gameObject.SetActive(true);

                    Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceError);
                }
            }
            else
            {
                _gridManager.PlaceContraptionToSlot(this, _draggedTool);
                _draggedTool = null;

                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();

                source.gameObject.SetActive(true);

                Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceError);
            }

            // The drag sprite is destroyed on every path that gets past the early return.
            Destroy(_dragObject);
        }

    }
}

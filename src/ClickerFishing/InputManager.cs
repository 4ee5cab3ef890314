/*
 * Turns player input into game actions. Update closes the current popup on Escape while input is
 * allowed. The per-view handlers map scroll, mouse buttons, Escape and touches to fish catches,
 * camera view changes, event taps, and lake grid slot selection and dragging. A press carries
 * state across frames in touchPos, slotHit, toolHit and draggingSlot: the press records its
 * position and slot, moving 30 pixels while held starts a drag, and release ends it and clears the
 * slot. TileSelectedEvent and TileDeselectedEvent tell listeners about grid selection, and
 * InputLockTimer turns input off for a while.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using ClickerFishing.UI;
using DG.Tweening;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    /// <summary>
    /// Start caches the player and camera movement from Globals, so the handlers that use _player
    /// or _camMovement depend on Start having run.
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        //set this variable to click only on certain game objects
        public LayerMask layerMask;
        public bool draggingInventory;
        /// <summary>
        /// Set once a held press on a slot with a contraption moves 30 pixels, and cleared on
        /// release after EndDrag.
        /// </summary>
        public bool draggingSlot;
        public Canvas mainTapArea;
        public Canvas lakeTapArea;
        Player _player;
        CameraMovement _camMovement;
        /// <summary>
        /// Screen position where the current press began, measured against to decide when a drag
        /// starts.
        /// </summary>
        Vector2 touchPos;
        Touch currentTouch;
        /// <summary>
        /// The grid slot under the current press; it is nulled when a contraption press is
        /// released.
        /// </summary>
        GridSlot slotHit;
        bool _allowDrag;
        /// <summary>
        /// True only while a press that began on a water slot with a contraption is held; drag
        /// handling is gated on it.
        /// </summary>
        bool toolHit;
        bool _lockGestures;

        public float gestureThreshold = 10f;
        public float gestureSpeedThreshold = 1000f;
        /// <summary>
        /// Serialized so it can be set in the inspector; it gates the Escape handling in Update and
        /// is switched by InputLockTimer.
        /// </summary>
        [SerializeField]
        bool _allowInput = true;

        /// <summary>
        /// Tap() is called on CurrentEvent without a null check for the BigFish and Rhythm types,
        /// and for Rainbow in the touch handler, so it must be set whenever CurrentEventType is one
        /// of those.
        /// </summary>
        public Event CurrentEvent { get; set; }
        public EventManager.TappingEventType CurrentEventType { get; set; }
        /// <summary>
        /// hasContraption defaults to false, which is what land tiles get when raised with only
        /// their type.
        /// </summary>
        public delegate void TileSelected(GridManager.SlotType type, bool hasContraption = false);
        public event TileSelected TileSelectedEvent;
        public delegate void TileDeselected();
        public event TileDeselected TileDeselectedEvent;

        /// <summary>
        /// MainViewTap taps this separately from CurrentEvent, and only while CurrentEventType is
        /// Null.
        /// </summary>
        public Rainbow RainbowEvent { get; set; }
        public BossEvent CurrentBossEvent { get; set; }

        public bool LockGestures { get => _lockGestures; set => _lockGestures = value; }
        public bool AllowInput { get => _allowInput; set => _allowInput = value; }

        private void Start()
        {
            _player = Globals.Instance.Player;
            _camMovement = Globals.Instance.CameraMovement;
        }

        // Update is called once per frame
        void Update()
        {
            if (_allowInput)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // Escape does nothing when no popup is open.
                    if(UIManager.Instance.CurrentOpenPopup != null)
                    {
                        UIManager.Instance.CloseCurrentPopup();
                    }
                }
            }
        }

        /// <summary>
        /// Run as a coroutine: it disables input, waits in scaled game time, then re-enables it. If
        /// timers overlap, the first to finish turns input back on.
        /// </summary>
        public IEnumerator InputLockTimer(float timeToWait)
        {
            AllowInput = false;
            yield return new WaitForSeconds(timeToWait);
            AllowInput = true;
        }

        #region Mouse Input
        /// <summary>
        /// Scrolling in either direction catches a fish on every frame the axis is nonzero. Right
        /// click opens Upgrades and middle click opens Contraptions, both only when no popup is
        /// open. Escape closes popups.
        /// </summary>
        void MainViewMouseInput()
        {
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                _player.CatchFish();
            }

            if (Input.GetMouseButtonDown(1))
            {
                if (!UIManager.Instance.hud.ArePopupsOpen())
                {
                    _camMovement.SwitchView(CameraMovement.View.Upgrades);
                }
            }

            if (Input.GetMouseButtonDown(2))
            {
                if (!UIManager.Instance.hud.ArePopupsOpen())
                {
                    _camMovement.SwitchView(CameraMovement.View.Contraptions);
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UIManager.Instance.hud.ClosePopups();
            }
        }

        /// <summary>
        /// Right click returns to Main even with popups open. Escape first closes any open popups,
        /// and only a later Escape, with none open, leaves the view.
        /// </summary>
        void UpgradeViewMouseInput()
        {
            if (Input.GetMouseButtonDown(1))
            {
                _camMovement.SwitchView(CameraMovement.View.Main);
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (UIManager.Instance.hud.ArePopupsOpen())
                {
                    UIManager.Instance.hud.ClosePopups();
                }
                else
                {
                    _camMovement.SwitchView(CameraMovement.View.Main);
                }
            }
        }

        /// <summary>
        /// Escape behaves as in the upgrade view, middle click returns to Main, and left click
        /// drives slot selection and contraption dragging.
        /// </summary>
        void LakeViewMouseInput()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (UIManager.Instance.hud.ArePopupsOpen())
                {
                    UIManager.Instance.hud.ClosePopups();
                }
                else
                {
                    _camMovement.SwitchView(CameraMovement.View.Main);
                }
            }
            if (Input.GetMouseButtonDown(2))
            {
                _camMovement.SwitchView(CameraMovement.View.Main);
            }

            // A left press has three outcomes: it selects a usable slot, deselects on a Null or
            // Rock slot, or clears everything when the raycast hits nothing.
            if (Input.GetMouseButtonDown(0))
            {
                touchPos = Input.mousePosition;
                var hit = GetHitInfoAtMousePosition();
                if (hit)
                {
                    // Only hits on the GridSlot layer are handled; hits on other layers in
                    // layerMask leave the selection unchanged.
                    if (hit.transform.gameObject.layer == LayerMask.NameToLayer("GridSlot"))
                    {
                        slotHit = hit.transform.GetComponent<GridSlot>();
                        
                        // Null and Rock slots cannot be selected, so pressing one acts as a
                        // deselect.
                        if (slotHit.type != GridManager.SlotType.Null && slotHit.type != GridManager.SlotType.Rock)
                        {
                            slotHit.GridSlotPressed();
                            // Only water slots can hold contraptions, so only they set toolHit and
                            // pass the contraption flag to listeners.
                            if(slotHit.type == GridManager.SlotType.ShallowWater || slotHit.type == GridManager.SlotType.DeepWater)
                            {
                                toolHit = slotHit.hasContraption;
                                TileSelectedEvent?.Invoke(slotHit.type, slotHit.hasContraption);                              
                            }
                            else
                            {
                                // Land tiles raise the event with the default false contraption
                                // flag.
                                TileSelectedEvent?.Invoke(hit.transform.GetComponent<GridSlot>().type);
                            }
                        }
                        else
                        {
                            // The deselect event is raised only when something was selected. The
                            // panels are closed and the selection cleared either way.
                            if(Globals.Instance.GridManager.SelectedSlot != null)
                            {
                                TileDeselectedEvent?.Invoke();
                            }
                            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
                            UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
                            UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
                            Globals.Instance.GridManager.SelectedSlot = null;
                        }
                    }
                }
                else
                {
                    // Unlike a Null or Rock hit, an empty-space click closes the panels without
                    // raising TileDeselectedEvent.
                    UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
                    UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
                    UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
                    Globals.Instance.GridManager.SelectedSlot = null;
                }
            }

            // Dragging starts at 30 screen pixels from the press point. For example, a press at
            // (100,100) with the mouse at (118,124) is exactly 30 away (18² + 24² = 900), so
            // BeginDrag runs once and later frames call Drag.
            if (toolHit && Input.GetMouseButton(0))
            {
                if (!draggingSlot)
                {
                    if ((touchPos - (Vector2)Input.mousePosition).magnitude >= 30)
                    {
                        draggingSlot = true;
                        slotHit.BeginDrag();
                    }
                }
                else
                {
                    slotHit.Drag();
                }
            }

            // EndDrag is called only if a drag actually began; a short click on a contraption just
            // clears the press state.
            if (toolHit && Input.GetMouseButtonUp(0))
            {
                toolHit = false;

                if (draggingSlot)
                {
                    draggingSlot = false;
                    slotHit.EndDrag();
                }
                slotHit = null;
            }
        }

        /// <summary>
        /// Fire 2D raycast at mouse position, returning hit info
        /// </summary>
        /// <returns></returns>
        public RaycastHit2D GetHitInfoAtMousePosition()
        {
            Vector3 mouse = Input.mousePosition;
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(mouse);
            Vector2 mousePos2D = new Vector2(mousePos.x, mousePos.y);
            return Physics2D.Raycast(mousePos2D, Vector2.zero, 1, (int)layerMask);
        }
        #endregion

        #region Touch Input
        /// <summary>
        /// Fire 2D raycast at touch position, returning hit info
        /// </summary>
        /// <returns></returns>
        public RaycastHit2D GetHitInfoAtTouchPosition(int touchIndex)
        {
            // touchIndex must be a valid index below Input.touchCount.
            Vector3 touch = Input.GetTouch(touchIndex).position;
            Vector3 touchPos = Camera.main.ScreenToWorldPoint(touch);
            Vector2 touchPos2D = new Vector2(touchPos.x, touchPos.y);
            return Physics2D.Raycast(touchPos2D, Vector2.zero,1,(int)layerMask);
        }
        #endregion

        #region Button Input
        /// <summary>
        /// Debug shortcuts. Pressing LeftShift toggles the dev fish and releasing it toggles again,
        /// so the change lasts only while the key is held. N subtracts the whole fish count,
        /// leaving zero.
        /// </summary>
        void DevInput()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                _player.PlayBigFishEndAnimation(true);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                _player.PlayBigFishAlertAnimation();
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                _player.PlayBigFishAnimation();
            }
            if (Input.GetKeyDown(KeyCode.H))
            {
                UIManager.Instance.ToggleUI();
            }
            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                _player.FishingRod.ToggleDevFish();
            }
            if (Input.GetKeyUp(KeyCode.LeftShift))
            {
                _player.FishingRod.ToggleDevFish();
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                Globals.Instance.EventManager.rainEvent.Activate(false);
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                Globals.Instance.EventManager.ActivateTappingEvent(EventManager.TappingEventType.Rainbow);
            }
            if(Input.GetKeyDown(KeyCode.Y))
            {
                Globals.Instance.EventManager.ActivateTappingEvent(EventManager.TappingEventType.BigFish);
            }
            if(Input.GetKeyDown(KeyCode.U))
            {
                Globals.Instance.EventManager.ActivateTappingEvent(EventManager.TappingEventType.Rhythm);
            }

            if(Input.GetKeyDown(KeyCode.N))
            {
                Globals.Instance.GameManager.DecreaseFishCollected(Globals.Instance.GameManager.GetFishCollected());
            }
            if(Input.GetKeyDown(KeyCode.B))
            {
                // B simulates ten minutes (600 seconds). It adds the floor of the per-second rate
                // times 600, halving the rate when DoubleIncome is on: a rate of 12.5 gives 3750
                // with DoubleIncome and 7500 without. It then skips events, the gold slot timer
                // and investing by the same 600.
                Globals.Instance.GameManager.AddFish(decimal.Floor((Globals.Instance.GameManager.DoubleIncome ? Globals.Instance.GameManager.CombinedFishPerSecond / 2 : Globals.Instance.GameManager.CombinedFishPerSecond) * (10 * 60)), 2);

                Globals.Instance.EventManager.SkipTime(10 * 60, true);

                Globals.Instance.GridManager.GoldSlotTimer -= (10 * 60);
                Globals.Instance.Player.Investing.SkipCycles(10*60);

                UIManager.Instance.shopPopup.timeskipHolder.PlayEffect(2.0f);
            }
        }

        void DevTouchInput()
        {
            // Each call while five or more touches are down toggles the dev fish again.
            if(Input.touches.Length >= 5)
            {
                _player.FishingRod.ToggleDevFish();
            }
        }

        /// <summary>
        /// Only the newest touch is checked for Began, so adding a finger while others are held
        /// still counts as a tap. Null and Rainbow catch a fish, tap unique fish and tap any boss;
        /// Rainbow also taps the event; BigFish and Rhythm tap only the event.
        /// </summary>
        void MainViewTouchInput()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UIManager.Instance.hud.ClosePopups();
            }

            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(Input.touchCount - 1).phase == TouchPhase.Began)
                {
                    switch (CurrentEventType)
                    {
                        case EventManager.TappingEventType.Null:
                            _player.CatchFish();
                            Globals.Instance.UniqueFishManager.UniqueFishTap();
                            if (CurrentBossEvent != null)
                            {
                                CurrentBossEvent.Tap();
                            }
                            break;
                        case EventManager.TappingEventType.BigFish:
                            CurrentEvent.Tap();
                            break;
                        case EventManager.TappingEventType.Rainbow:
                            _player.CatchFish();
                            Globals.Instance.UniqueFishManager.UniqueFishTap();
                            CurrentEvent.Tap();
                            if (CurrentBossEvent != null)
                            {
                                CurrentBossEvent.Tap();
                            }
                            break;
                        case EventManager.TappingEventType.Rhythm:
                            CurrentEvent.Tap();
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Records where a single touch began, then handles Escape as in the mouse version.
        /// </summary>
        void UpgradeViewTouchInput()
        {
            if (Input.touches.Length == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    touchPos = Input.GetTouch(0).position;
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (UIManager.Instance.hud.ArePopupsOpen())
                {
                    UIManager.Instance.hud.ClosePopups();
                }
                else
                {
                    _camMovement.SwitchView(CameraMovement.View.Main);
                }
            }
        }

        /// <summary>
        /// Mirrors the mouse lake handler using touch 0, and a new press is read only when exactly
        /// one touch is down.
        /// </summary>
        void LakeViewTouchInput()
        {
            //go back to main screen
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (UIManager.Instance.hud.ArePopupsOpen())
                {
                    UIManager.Instance.hud.ClosePopups();
                }
                else
                {
                    _camMovement.SwitchView(CameraMovement.View.Main);
                }
            }

            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    touchPos = Input.GetTouch(0).position;
                    var hit = GetHitInfoAtTouchPosition(0);
                    if (hit)
                    {
                        if (hit.transform.gameObject.layer == LayerMask.NameToLayer("GridSlot"))
                        {
                            slotHit = hit.transform.GetComponent<GridSlot>();

                            if (slotHit.type != GridManager.SlotType.Null && slotHit.type != GridManager.SlotType.Rock)
                            {
                                slotHit.GridSlotPressed();
                                if (slotHit.type == GridManager.SlotType.ShallowWater || slotHit.type == GridManager.SlotType.DeepWater)
                                {
                                    toolHit = slotHit.hasContraption;
                                    TileSelectedEvent?.Invoke(slotHit.type, slotHit.hasContraption);
                                }
                                else
                                {
                                    TileSelectedEvent?.Invoke(hit.transform.GetComponent<GridSlot>().type);
                                }
                            }
                            else
                            {
                                if (Globals.Instance.GridManager.SelectedSlot != null)
                                {
                                    TileDeselectedEvent?.Invoke();
                                }
                                UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
                                UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
                                UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
                                Globals.Instance.GridManager.SelectedSlot = null;
                            }
                        }
                    }
                    else
                    {
                        UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
                        UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
                        UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
                        Globals.Instance.GridManager.SelectedSlot = null;
                    }
                }
            }

            if (toolHit && Input.touchCount == 1)
            {
                if (!draggingSlot)
                {
                    // Same 30-pixel drag threshold as the mouse version, measured from the
                    // recorded touch start.
                    Vector2 offset = touchPos - Input.GetTouch(0).position;
                    if (offset.magnitude >= 30)
                    {
                        draggingSlot = true;
                        slotHit.BeginDrag();
                    }
                }
                else
                {
                    slotHit.Drag();
                }
            }

            // The touchCount == 0 test in the check below must stay first: the || short-circuits,
            // so GetTouch(0) is never called with no touches.
            if (toolHit)
            {
                // A touch that ends, is canceled or is gone drops the tool.
                if (Input.touchCount == 0 || Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    toolHit = false;

                    if (draggingSlot)
                    {
                        draggingSlot = false;
                        slotHit.EndDrag();
                    }
                    slotHit = null;
                }
            }
        }

        /// <summary>
        /// Ignored while the camera is already moving, so a swipe during a transition is dropped
        /// rather than queued; SwipedUp behaves the same way.
        /// </summary>
        void SwipedDown(CameraMovement.View nextView)
        {
            if (!_camMovement.isMoving)
            {
                _camMovement.SwitchView(nextView);
            }
        }

        void SwipedUp(CameraMovement.View nextView)
        {
            if (!_camMovement.isMoving)
            {
                _camMovement.SwitchView(nextView);
            }
        }
        #endregion

        #region Shared Functions

        /// <summary>
        /// Lets other code raise the selection event for a given tile with its own type and
        /// contraption flag.
        /// </summary>
        public void TriggerTileSelected(GridSlot tile)
        {
            TileSelectedEvent?.Invoke(tile.type, tile.hasContraption);
        }

        public void TriggerDeselect()
        {
            TileDeselectedEvent?.Invoke();
        }

        /// <summary>
        /// Unlike MainViewTouchInput, this has no Rainbow case: a rainbow is reached through
        /// RainbowEvent while the event type is Null. BigFish and Rhythm send the tap only to
        /// CurrentEvent.
        /// </summary>
        public void MainViewTap()
        {
            switch (CurrentEventType)
            {
                case EventManager.TappingEventType.Null:
                    _player.CatchFish();
                    Globals.Instance.UniqueFishManager.UniqueFishTap();
                    if (CurrentBossEvent != null)
                    {
                        CurrentBossEvent.Tap();
                    }
                    if(RainbowEvent != null)
                    {
                        RainbowEvent.Tap();
                    }
                    break;
                case EventManager.TappingEventType.BigFish:
                    CurrentEvent.Tap();
                    break;
                case EventManager.TappingEventType.Rhythm:
                    CurrentEvent.Tap();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tapping empty lake raises TileDeselectedEvent, closes every contraption window and clears
        /// the selection.
        /// </summary>
        public void LakeViewTap()
        {
            // The event is raised before SelectedSlot is cleared, so listeners still see the old
            // selection while it runs.
            TriggerDeselect();
            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
            UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
            Globals.Instance.GridManager.SelectedSlot = null;
        }
        #endregion
    }
}

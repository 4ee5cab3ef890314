/*
 * Turns one shop icon into a draggable purchase for a single tool type. On Awake it finds the
 * tool, grid and input managers and copies the cost, icon and lake requirement from the matching
 * tool definition. OnEnable re-evaluates the unlock against the highest lake reached, and Update
 * dims the icon when the player cannot afford it and hides it while it is locked. A drag that
 * starts while the item is unlocked and affordable spawns a world-space sprite that follows the
 * pointer. On release, the item raycasts for a grid slot and then buys onto empty water, opens
 * salvage on an occupied slot, or plays an error sound. A click opens the info panel and raises
 * ItemSelectedEvent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ClickerFishing.Systems;
using ClickerFishing.Audio;

namespace ClickerFishing.UI
{
    public class InventoryItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        public ToolBase.Tool toolType;
        public string itemName;
        /// <summary>
        /// True only between a successful OnBeginDrag and the end of OnEndDrag. OnDrag, OnEndDrag
        /// and OnPointerClick all read it.
        /// </summary>
        public bool draggingInventoryItem;

        public delegate void ItemSelected();
        public event ItemSelected ItemSelectedEvent;

        private Image _image;
        /// <summary>
        /// A temporary sprite object, created fresh on each accepted drag and destroyed at its end
        /// whatever the outcome.
        /// </summary>
        private GameObject dragObject;

        private ToolManager _contraptionManager;
        private GridManager _gridManager;
        private InputManager _input;

        private TextMeshProUGUI _costText;
        /// <summary>
        /// Starts as the tool's baseCost. UpdateInfo rescales it, and the affordability checks and
        /// the final charge all read this value.
        /// </summary>
        private float _toolCost;
        private float _toolLakeRequirement;

        [SerializeField] private AudioClip _clip;

        /// <summary>
        /// The icon's original colour, captured once so that Update can change only the alpha and
        /// keep the RGB.
        /// </summary>
        private Color _color;

        private bool _unlocked;
        public bool Unlocked => _unlocked;

        private void Awake()
        {
            _costText = GetComponentInChildren<TextMeshProUGUI>(true);
            _contraptionManager = FindObjectOfType<ToolManager>();
            _gridManager = FindObjectOfType<GridManager>();

            _image = GetComponent<Image>();
            _color = _image.color;

            _input = FindObjectOfType<InputManager>();

            // Must run after _costText, _contraptionManager and _image are assigned, because it
            // writes the cost label and the sprite through them.
            GetRelatedContraptionInfo();
        }

        private void OnEnable()
        {
            // Unlocking is re-checked only when the object is enabled. For example, a requirement
            // of 3 with highest lake 2 stays locked until the item is enabled again after lake 3
            // is reached.
            if (!_unlocked)
            {
                if (_toolLakeRequirement <= Global.Instance.CurrentGameData.lakeData.highestLakeReached)
                {
                    _unlocked = true;
                }
            }
            else
            {
                // The reverse check re-locks the item if highestLakeReached has dropped below the
                // requirement.
                if (_toolLakeRequirement > Global.Instance.CurrentGameData.lakeData.highestLakeReached)
                {
                    _unlocked = false;
                }
            }
        }

        /// <summary>
        /// Applies the FishyDeals multiplier to the current cost, rounds it and shows it; calling
        /// this twice applies the multiplier twice, e.g. 100 with 0.9 gives 90, then 81.
        /// </summary>
        public void UpdateInfo()
        {
            _toolCost = Mathf.RoundToInt(_toolCost * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishyDeals));
            _costText.text = NumberFormatter.FormatNumber((decimal)_toolCost);
        }

        private void Update()
        {
            if (_unlocked)
            {
                // For example, a cost of 100 with 99 fish collected shows the icon at half alpha,
                // and 100 fish shows it fully opaque. The cost label stays visible in both cases.
                if(Globals.Instance.GameManager.GetFishCollected() >= (decimal)_toolCost )
                {
                    _image.color = new Color(_color.r, _color.g, _color.b, 1f);
                    _costText.enabled = true;
                }
                else
                {
                    _image.color = new Color(_color.r, _color.g, _color.b, .5f);
                    _costText.enabled = true;
                }
            }
            else
            {
                // A locked item is fully transparent and its cost is hidden. It still receives
                // pointer events, but OnBeginDrag and OnPointerClick both ignore it.
                _image.color = Color.clear;
                _costText.enabled = false;
            }
        }

        private void GetRelatedContraptionInfo()
        {
            ToolBase relatedTool = null;

            // Hook, trap and net are looked up among the tackle definitions, and vacuum, amplifier
            // and humidifier among the contraptions. If several entries share the type, the loop
            // keeps the last match.
            if(toolType == ToolBase.Tool.FishHook || toolType == ToolBase.Tool.FishTrap || toolType == ToolBase.Tool.FishNet)
            {
                foreach(FishingTackleBase tackle in _contraptionManager.toolList.fishingTackleList)
                {
                    if(tackle.toolType == toolType)
                    {
                        relatedTool = tackle;
                    }
                }
            }
            else if(toolType == ToolBase.Tool.FishVacuum || toolType == ToolBase.Tool.Amplifier || toolType == ToolBase.Tool.Humidifier)
            {
                foreach (ContraptionBase contraption in _contraptionManager.toolList.contraptionList)
                {
                    if(contraption.toolType == toolType)
                    {
                        relatedTool = contraption;
                    }
                }
            }

            _toolCost = relatedTool.baseCost;
            _costText.text = NumberFormatter.FormatNumber((decimal)_toolCost);
            _image.sprite = relatedTool.icon;
            _toolLakeRequirement = relatedTool.lakeRequirement;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Unlocked and affordable are checked only at the start. If either fails, no drag
            // object is made, draggingInventoryItem stays false, and the later drag callbacks do
            // nothing.
            if(_unlocked && Globals.Instance.GameManager.GetFishCollected() >= (decimal)_toolCost) 
            {
                //Play SFX
                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                source.gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPickup);

                // Tells the InputManager that an inventory drag is in progress. OnEndDrag resets
                // it.
                _input.draggingInventory = true;
                draggingInventoryItem = true;
                dragObject = new GameObject(toolType.ToString());
                SpriteRenderer spriteRenderer = dragObject.AddComponent<SpriteRenderer>();
                spriteRenderer.sprite = _image.sprite;
                // The UI sorting layer with order 6 keeps the dragged sprite drawn above the world
                // objects it moves over.
                spriteRenderer.sortingLayerName = "UI";
                spriteRenderer.sortingOrder = 6;

                Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // ScreenToWorldPoint returns the camera's z, so z is zeroed to keep the sprite on
                // the 2D play plane. OnDrag repeats this every pointer move.
                point.z = 0;
                dragObject.transform.position = point;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (draggingInventoryItem)
            {
                Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                point.z = 0;
                dragObject.transform.position = point;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (draggingInventoryItem)
            { 
                _input.draggingInventory = false;

                Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                Vector2 point2d = new Vector2(point.x, point.y);
                RaycastHit2D hit;

                // A zero-direction ray acts as a point test at the drop position. The mask 1 << 13
                // limits hits to colliders on layer 13.
                hit = Physics2D.Raycast(point2d, Vector2.zero, 1f, 1 << 13);

                if (hit)
                {
                    GridSlot tile = hit.transform.GetComponent<GridSlot>();

                    if (tile != null)
                    {
                        if (tile.type == GridManager.SlotType.ShallowWater || tile.type == GridManager.SlotType.DeepWater)
                        {
                            if (!tile.hasContraption)
                            {
                                // Only shallow or deep water without a contraption gets a new
                                // tool; the charge is the FishyDeals-adjusted _toolCost that
                                // the drag was checked against.
                                ToolBase contraption = _contraptionManager.CreateTool(toolType, tile);
                                _gridManager.PlaceContraptionToSlot(tile, contraption);
                                Globals.Instance.GameManager.DecreaseFishCollected((decimal)_toolCost);
                                
                                //Play SFX
                                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                                source.gameObject.SetActive(true);
                                Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlace);
                                
                            }
                            else
                            {
                                //Play SFX
                                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                                source.gameObject.SetActive(true);
                                Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlace);

                                // Dropping on an occupied water slot opens the salvage panel for
                                // that slot and passes this item along, and nothing is charged
                                // here.
                                UIManager.Instance.contraptionPanel.salvagePanel.OpenSalvagePanel(tile, this);
                            }
                        }
                        else
                        {
                            //Play SFX
                            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                            source.gameObject.SetActive(true);
                            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceError);
                        }
                    }
                    else
                    {
                        //Play SFX
                        AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                        source.gameObject.SetActive(true);
                        Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceError);
                    }
                }
                else
                {
                    //Play SFX
                    AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                    source.gameObject.SetActive(true);
                    Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolPlaceError);
                }

                // Reached on every release of an accepted drag, so the temporary sprite never
                // outlives the drag.
                Destroy(dragObject);
                draggingInventoryItem = false;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks are ignored while this item is being dragged, so only a plain click opens the
            // info panel.
            if(_unlocked && !draggingInventoryItem)
            {
                UIManager.Instance.contraptionPanel.contraptionInfoPanel.Open(toolType);
                
                //Play SFX
                AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                source.gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ToolSelect);
                
                if(ItemSelectedEvent != null)
                {
                    ItemSelectedEvent();
                }
            }
        }
    }
}

/*
 * Scene-level registry of the game's manager components, reached through Globals.Instance. Awake
 * keeps the first instance and removes the Globals component from any duplicate; Init then fills
 * references left empty in the Inspector, from child objects or from the whole scene, and
 * initializes the managers in a fixed order. Unlike Global it does not call DontDestroyOnLoad, so
 * it belongs to the loaded scene.
 */
using ClickerFishing.Audio;
using ClickerFishing.Pooling;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Systems
{
    public class Globals : MonoBehaviour
    {
        private static Globals _instance;

        public static Globals Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject(nameof(Globals));
                    _instance = go.AddComponent<Globals>();
                }
                return _instance;
            }
        }

        [SerializeField] private Pools _pools;
        public Pools Pools => _pools;

        [SerializeField] private EventManager _eventManager;
        public EventManager EventManager => _eventManager;

        [SerializeField] private GameManager _gameManager;
        public GameManager GameManager => _gameManager;

        [SerializeField] private AudioManager _audioManager;
        public AudioManager AudioManager => _audioManager;

        [SerializeField] private Player _player;
        public Player Player => _player;

        [SerializeField] private GridManager _gridManager;
        public GridManager GridManager => _gridManager;

        [SerializeField] private Ascension _ascension;
        public Ascension Ascension => _ascension;

        [SerializeField] private CameraMovement _cameraMovement;
        public CameraMovement CameraMovement
        {
            get
            {
                return _cameraMovement;
            }
            set
            {
                _cameraMovement = value;
            }
        }

        [SerializeField] private LevelManager _levelManager;
        public LevelManager LevelManager => _levelManager;

        [SerializeField] private UniqueFishManager _uniqueFishManager;
        public UniqueFishManager UniqueFishManager => _uniqueFishManager;

        [SerializeField] private InputManager _inputManager;
        public InputManager InputManager => _inputManager;

        [SerializeField] private ShopHelper _shopHelper;
        public ShopHelper ShopHelper => _shopHelper;

        public FrameworkBindings FrameworkBindings { get; private set; }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            if (_instance != this)
            {
                // Only the duplicate component is destroyed; its GameObject and children stay in
                // the scene.
                Destroy(this);
                return;
            }
            else
            {
                Init();
            }
        }

        private void Init()
        {
            // Child lookups cover managers placed under this object, while Player, GridManager and
            // CameraMovement are searched across the whole scene. LevelManager, UniqueFishManager,
            // InputManager and ShopHelper get no lookup here; ShopHelper in particular must be
            // assigned in the Inspector, since Init calls it.
            if (_pools == null)
            {
                _pools = GetComponentInChildren<Pools>();
            }
            if (_eventManager == null)
            {
                _eventManager = GetComponentInChildren<EventManager>();
            }
            if (_gameManager == null)
            {
                _gameManager = GetComponentInChildren<GameManager>();
            }
            if (_audioManager == null)
            {
                _audioManager = GetComponentInChildren<AudioManager>();
            }
            if (_player == null)
            {
                _player = FindObjectOfType<Player>();
            }
            if (_gridManager == null)
            {
                _gridManager = FindObjectOfType<GridManager>();
            }
            if (_ascension == null)
            {
                _ascension = GetComponentInChildren<Ascension>();
            }
            if (_cameraMovement == null)
            {
                _cameraMovement = FindObjectOfType<CameraMovement>();
            }


            FrameworkBindings = new FrameworkBindings();
            // StartCoroutine returns at the bindings' first yield, so the Init calls below run
            // without waiting for the asynchronous setup to finish.
            StartCoroutine(FrameworkBindings.AsyncInitialize(this));

            // Managers initialize in this fixed order: pools, game, events, player, its perk
            // manager, grid, UI, shop helper, ascension, audio; a manager's Init can only rely on
            // those initialized before it.
            _pools.Init();
            _gameManager.Init();
            _eventManager.Init();
            _player.Init();
            _player.PerkManager.Initialize();
            _gridManager.Init();
            UIManager.Instance.Init();
            _shopHelper.Init();
            _ascension.Init();
            _audioManager.Init();
        }
    }
}

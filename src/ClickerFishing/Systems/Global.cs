/*
 * Keeps one persistent Global object across scenes that owns the game state manager, the save
 * manager, the current GameData and the ad manager. On Awake the first instance registers itself,
 * survives scene loads, loads saved GameData if GameData.dat exists and starts the AppsFlyer SDK;
 * a later duplicate destroys its whole GameObject.
 */
using ClickerFishing.Data;
using ClickerFishing.Systems.SaveLoad;
using ClickerFishing.Systems.States;
using UnityEngine;

namespace ClickerFishing.Systems
{
    public class Global : MonoBehaviour
    {
        private static Global _instance;

        /// <summary>
        /// Reading Instance before any Global exists creates a new GameObject with the component;
        /// AddComponent runs Awake immediately, so that object registers and initializes itself the
        /// same way.
        /// </summary>
        public static Global Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject(nameof(Global));
                    _instance = go.AddComponent<Global>();
                }
                return _instance;
            }
        }

        [SerializeField] private GameStateManager _gameStateManager;
        public GameStateManager GameStateManager { get { return _gameStateManager; } }

        public SaveManager SaveManager { get; private set; }
        /// <summary>
        /// Stays null when no save file exists, since Initialize does not create a fresh GameData.
        /// </summary>
        public GameData CurrentGameData { get; set; }

        public AdManager AdManager { get; private set; }

        private void Awake()
        {
            // Singleton pattern
            if (_instance == null)
            {
                _instance = this;
            }
            if (_instance != this)
            {
                Destroy(this.gameObject);
            }
            else
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            DontDestroyOnLoad(this.gameObject); // Allows for persistence throughout game scenes.

            if (_gameStateManager == null)
            {
                _gameStateManager = GetComponentInChildren<GameStateManager>();
            }

            SaveManager = new SaveManager(new BinaryFormatterSaveLoad<GameData>());
            // The check looks for GameData.dat, but the file actually loaded is the one
            // GetSaveName picks from all .dat files in the persistent data folder.
            if(SaveManager.DoesSaveExist("GameData"))
            {
                CurrentGameData = SaveManager.Load(SaveManager.GetSaveName());
            }

            AdManager = new AdManager();

            AppsFlyerHelper.Initialize();
        }
    }
}

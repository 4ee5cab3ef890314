/*
 * Central UI hub: a lazily found singleton holding references to the panels, popups, HUD and
 * camera controller. Every frame it refreshes the fish counters from the game manager. It tracks
 * the single open popup and raises ActivePopupChangedEvent when that changes. It also runs the
 * cloud transition and ascension cut-scene coroutines, which lock input and switch the camera
 * view. Other duties are fading canvas groups with tweens, spawning floating "+N" text at tap
 * positions, and raycasting touches against a blocker raycaster to decide whether UI should
 * swallow a tap. Init must run before the tap-blocking checks, because it fetches the EventSystem
 * they use.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using ClickerFishing.Audio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ClickerFishing.UI
{
    public class UIManager : MonoBehaviour
    {
        public enum WindowType { Null, BossEvent }
        /// <summary>
        /// Subscribers receive whether a popup is now open and which one; the popup argument is
        /// null when none is.
        /// </summary>
        public delegate void ActivePopupChanged(bool opened, Popup popup);
        public event ActivePopupChanged ActivePopupChangedEvent;

        private static UIManager _instance;

        public TextMeshProUGUI fishCollectedText;
        public TextMeshProUGUI goldFishCollectedText;
        public TextMeshProUGUI fishPerSecondText;
        public TextMeshProUGUI fishPerTapText;
        public MainViewPanel mainPanel;
        public UpgradeViewPanel upgradePanel;
        public ContraptionViewPanel contraptionPanel;
        public InvestingPanel investingPanel;
        public FishGainedAfkPanel fishGainedWhileAwayPopup;
        public LakeConfirmationPanel lakeConfirmationPopup;
        public RateMePanel rateMePopup;
        public BundlePanel bundlePopup;
        public ConsentPanel consentPanel;
        public CrossPromotionPopup idleAnimalsPopup;
        public BossGalleryWindow bossGallery;
        public Transform bossEventWindowPrefab;
        public UniqueGalleryWindow uniqueFishGallery;
        public WorldMap worldMap;
        public ShopPopup shopPopup;
        public SpecialOfferCanvas offerPopup;
        public CanvasGroup bossEventButtonCg;
        public Transform shopButton;
        public CameraMovement camMovement;
        public HUD hud;
        public GameObject ascensionCutScene;
        public GraphicRaycaster tapBlockerRaycaster;

        private EventSystem _eventSystem;
        private Popup _currentOpenPopup;

        public static UIManager Instance
        {
            get
            {
                // With nothing cached, the scene is searched; if no UIManager exists the getter
                // returns null and searches again on the next call.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<UIManager>();
                }

                return _instance;
            }
        }

        private void Awake()
        {
            // A duplicate manager destroys only this component, not its GameObject.
            if (Instance != this)
            {
                Destroy(this);
            }

            // Passing true finds the bowl even on an inactive child.
            GetComponentInChildren<GoldFishBowl>(true).LoadData();
        }

        private void Start()
        {
            worldMap.Init();
        }

        public void Init()
        {
            // Caches this instance only if none is set yet, so an instance the getter already
            // found is kept.
            if (_instance == null)
            {
                _instance = this;
            }

            // Both TapBlockedByUI overloads build their pointer events from this EventSystem.
            _eventSystem = GetComponentInChildren<EventSystem>();

            investingPanel.Init();
            upgradePanel.Initialize();
        }

        /// <summary>
        /// The counter texts are rewritten every frame, whether or not the values changed.
        /// </summary>
        private void Update()
        {
            UpdateFishCollectedText();
            UpdateGoldFishCollectedText();
            UpdateFishPerSecondText();
            UpdateFishPerTapText();
        }

        public void ToggleUI()
        {
            Canvas uiCanvas = GetComponent<Canvas>();
            uiCanvas.enabled = !uiCanvas.enabled;
        }

        public void FadeCanvasGroup(CanvasGroup target, float targetValue, bool disable = false)
        {
            // Completing the running tween first may fire its OnComplete and deactivate the
            // object, so activation has to come after it; this also keeps two fades from fighting.
            target.DOKill(true);
            target.gameObject.SetActive(true);
            // The fade takes 0.3 s. With disable true the object is switched off only after it
            // finishes, for example fading to 0 and then hiding.
            target.DOFade(targetValue, 0.3f).OnComplete(delegate () 
            {
                if (disable)
                {
                    target.gameObject.SetActive(false);
                }
            });
        }

        public bool PerformingTransition
        {
            get { return _performingTransition; }
        }

        public Popup CurrentOpenPopup
        {
            get { return _currentOpenPopup; }
        }

        bool _performingTransition;
        public Transform transitionClouds;
        public float transitionTime;

        /// <summary>
        /// Timeline: the clouds close, the camera jumps to the main view behind them after 0.5 s,
        /// the clouds open after another transitionTime, and they are hidden 0.75 s later. Input is
        /// locked for transitionTime + 1.25 s, which spans the whole sequence; for example, 1 s
        /// gives 2.25 s. The parameter, not the transitionTime field, sets the middle wait.
        /// </summary>
        public IEnumerator PerformTransition(float transitionTime)
        {
            // PerformingTransition reports true from here until the clouds are hidden.
            _performingTransition = true;
            StartCoroutine(Systems.Globals.Instance.InputManager.InputLockTimer(transitionTime+1.25f));
            transitionClouds.gameObject.SetActive(true);
            // Playing from normalized time 0 restarts the animation even if it was mid-play.
            transitionClouds.GetComponent<Animator>().Play("cloudsClosing", -1, 0);

            yield return new WaitForSeconds(0.5f);

            camMovement.SwitchView(CameraMovement.View.Main);

            yield return new WaitForSeconds(transitionTime);

            transitionClouds.GetComponent<Animator>().Play("cloudsOpening", -1, 0);
            yield return new WaitForSeconds(0.75f);

            transitionClouds.gameObject.SetActive(false);
            _performingTransition = false;
        }

        /// <summary>
        /// Input is locked for 4 s while a 1 s transition runs, which ends at 0.5 + 1 + 0.75 = 2.25
        /// s. The cut-scene appears 0.3 s in, while the clouds are closing, and is hidden 4 s
        /// later, about 4.3 s after the start.
        /// </summary>
        public IEnumerator PlayAscensionCutScene()
        {
            StartCoroutine(Systems.Globals.Instance.InputManager.InputLockTimer(4f));
            StartCoroutine(PerformTransition(1));
            yield return new WaitForSeconds(0.3f);

            ascensionCutScene.SetActive(true);

            // The pooled source's object is activated before playing, since a source on an
            // inactive object cannot play.
            AudioSource aSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            aSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(aSource, AudioManager.SFXType.Ascension);

            yield return new WaitForSeconds(3f);

            yield return new WaitForSeconds(1f); // transition time

            ascensionCutScene.SetActive(false);
        }

        private void UpdateFishCollectedText()
        {
            fishCollectedText.text = Systems.NumberFormatter.FormatNumber(Systems.Globals.Instance.GameManager.GetFishCollected());
        }

        private void UpdateGoldFishCollectedText()
        {
            goldFishCollectedText.text = Systems.NumberFormatter.FormatNumber((long)Systems.Globals.Instance.GameManager.GoldFish);
        }

        private void UpdateFishPerSecondText()
        {
            fishPerSecondText.text = Systems.NumberFormatter.FormatNumber(Systems.Globals.Instance.GameManager.CombinedFishPerSecond);
        }

        private void UpdateFishPerTapText()
        {
            fishPerTapText.text = Systems.NumberFormatter.FormatNumber(Systems.Globals.Instance.GameManager.FishPerTap);
        }

        /// <summary>
        /// Opening a different popup first closes the one already tracked. Setting the same popup
        /// again closes nothing. Passing null just clears the record, and listeners receive opened
        /// = false.
        /// </summary>
        public void SetCurrentPopup(Popup popup)
        {
            if (_currentOpenPopup != null && popup != null && _currentOpenPopup != popup)
            {
                _currentOpenPopup.Close();
            }

            _currentOpenPopup = popup;

            if (ActivePopupChangedEvent != null)
            {
                ActivePopupChangedEvent(popup != null, popup);
            }
        }

        /// <summary>
        /// Closes the tracked popup and notifies listeners, but this method itself does not clear
        /// _currentOpenPopup.
        /// </summary>
        public void CloseCurrentPopup()
        {
            if (_currentOpenPopup != null)
            {
                _currentOpenPopup.Close();

                if (ActivePopupChangedEvent != null)
                {
                    ActivePopupChangedEvent(false, null);
                }
            }
        }

        public void ShowFishCollectedByTap(decimal fishPerTap)
        {
            Vector3 mousePos = Input.mousePosition;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(mousePos);

            // The screen point becomes a world point with z flattened to 0, so the text sits on
            // the 2D plane.
            worldPos.z = 0;

            // The floating text comes from a pool. It is placed, given "+" plus the formatted
            // amount, and animated by a coroutine that runs on this manager.
            FloatingText pooledFloatingText = Globals.Instance.Pools.FloatingTextPool.GetPooledObject();
            pooledFloatingText.Activate(worldPos);

            TextMeshProUGUI tmp = pooledFloatingText.GetComponent<TextMeshProUGUI>();
            tmp.text = "+" + Systems.NumberFormatter.FormatNumber(fishPerTap);
            StartCoroutine(pooledFloatingText.FadeAndFloatText());
        }

        public void ShowFishGainedWhileAway(decimal fishGained)
        {
            fishGainedWhileAwayPopup.SetFishesGained(fishGained, fishGained);
            fishGainedWhileAwayPopup.Open();
        }

        /// <summary>
        /// Tests touch number index against the blocker raycaster and returns true if any hit
        /// object is tagged BlockRayCast; with no raycaster assigned it returns false.
        /// </summary>
        public bool TapBlockedByUI(int index)
        {
            bool blocked = false;
            if (tapBlockerRaycaster == null) { return blocked; }

            PointerEventData pointer = new PointerEventData(_eventSystem);
            // Input.GetTouch throws when index is not below touchCount, so callers must pass a
            // live touch index.
            pointer.position = Input.GetTouch(index).position;

            List<RaycastResult> raycastResults = new List<RaycastResult>();

            tapBlockerRaycaster.Raycast(pointer, raycastResults);

            foreach (RaycastResult res in raycastResults)
            {
                if (res.gameObject.tag == "BlockRayCast")
                {
                    blocked = true;
                    break;
                }
            }
            return blocked;
        }

        /// <summary>
        /// Same test for the most recent touch, at index touchCount - 1. With no touches that index
        /// is -1 and GetTouch throws, so call this only while touching.
        /// </summary>
        public bool TapBlockedByUI()
        {
            bool blocked = false;
            if (tapBlockerRaycaster == null) { return blocked; }

            PointerEventData pointer = new PointerEventData(_eventSystem);

            Touch input = Input.GetTouch(Input.touchCount - 1);
            pointer.position = input.position;

            List<RaycastResult> raycastResults = new List<RaycastResult>();

            tapBlockerRaycaster.Raycast(pointer, raycastResults);

            foreach (RaycastResult res in raycastResults)
            {
                if (res.gameObject.tag == "BlockRayCast")
                {
                    blocked = true;
                    break;
                }
            }
            return blocked;
        }
    }
}

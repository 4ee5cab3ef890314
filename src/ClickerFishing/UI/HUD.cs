/*
 * Runs the main heads-up display: it holds the fish counters, the two multiplier labels and the
 * seven popup panels, and its public Update methods format incoming values into those labels.
 * Every frame it rewrites both multiplier labels from the game manager's combined multipliers. The
 * pulse methods play DOTween punch and colour tweens, and they first complete any running tween on
 * the same target so that effects restart instead of stacking.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using ClickerFishing.Systems;
using ClickerFishing.Audio;

namespace ClickerFishing.UI
{
    public class HUD : MonoBehaviour
    {
        public TextMeshProUGUI fishPerTapText, fishPerTapMultiplierText;
        public TextMeshProUGUI fishPerSecText, fishPerSecMultiplierText;
        public TextMeshProUGUI fishText;
        public TextMeshProUGUI goldFishText, goldFishInBowlText;
        [SerializeField] private Transform bowlButtonTransform;

        public Material boostedMaterial;
        public Material regularMaterial;
        
        public AscensionPanel ascension;
        public LakeConfirmationPanel lakeConfirmation;
        public TappingEventsPanel tappingEvents;
        public InvestingPanel investingPanel;
        public BowlPanel bowl;
        public SettingsPanel settings;
        public SalvagePanel salvage;
    
        /// <summary>
        /// A plain flag exposed through PopupOpen. ClosePopups clears it, and inside this class
        /// only the PopupOpen setter changes it otherwise. It is separate from ArePopupsOpen, which
        /// reads the panels' active state instead.
        /// </summary>
        private bool _popupOpen;
    
        public bool PopupOpen
        {
            get => _popupOpen;
            set => _popupOpen = value;
        }

        #region Unity Callbacks
        
        private void Awake()
        {
        }
        
        /// <summary>
        /// This runs every frame, so the multiplier labels follow CombinedActiveMultiplier and
        /// CombinedIdleMultiplier without any change event.
        /// </summary>
        private void Update()
        {
            UpdateActiveMultiplier(); 
            UpdateIdleMultiplier();
        }

        #endregion
        
        /// <summary>
        /// Closes everything that ArePopupsOpen checks except fishGainedWhileAwayPopup, so that
        /// popup can still make ArePopupsOpen return true after this call.
        /// </summary>
        public void ClosePopups()
        {
            ascension.Close();
            lakeConfirmation.Close();
            tappingEvents.Close();
            investingPanel.Close();
            bowl.Close();
            settings.Close();
            salvage.Close();
            
            UIManager.Instance.idleAnimalsPopup.Close();
            _popupOpen = false;
        }

        /// <summary>
        /// The result is true if any listed panel is active in the hierarchy, so a panel under an
        /// inactive parent counts as closed.
        /// </summary>
        public bool ArePopupsOpen()
        {
            bool popupOpen = false;
            
            if(ascension.gameObject.activeInHierarchy) { popupOpen = true; }
            if(lakeConfirmation.gameObject.activeInHierarchy) { popupOpen = true; }
            if(ascension.gameObject.activeInHierarchy) { popupOpen = true; }
            if(tappingEvents.gameObject.activeInHierarchy) { popupOpen = true;}
            if(investingPanel.gameObject.activeInHierarchy) { popupOpen = true; }
            if(bowl.gameObject.activeInHierarchy) { popupOpen = true; }
            if(settings.gameObject.activeInHierarchy) { popupOpen = true; }
            if(salvage.gameObject.activeInHierarchy) { popupOpen = true; }
            if(UIManager.Instance.fishGainedWhileAwayPopup.gameObject.activeInHierarchy) { popupOpen = true; }
            if(UIManager.Instance.idleAnimalsPopup.gameObject.activeInHierarchy) { popupOpen = true; }

            return popupOpen;
        }

        #region Pulses
        
        public void FpsPulse(Color color)
        {
            // Finishing the previous punch and colour tweens first means a new pulse starts from
            // the resting scale and colour rather than layering on a half-finished one. The colour
            // tweens are found through the SetId that uses the text component.
            DOTween.Complete(fishPerSecText.transform);
            DOTween.Complete(fishPerSecText);
            
            // Punches the scale by 0.8 on every axis over half a second with 3 vibrations. A punch
            // returns to the starting scale when it ends.
            fishPerSecText.transform.DOPunchScale(Vector3.one * .8f, .5f, 3, 1f).SetEase(Ease.InOutElastic);
            // Fades to the given colour in 0.25 s, then the callback fades back to white in
            // another 0.25 s, so the label ends white whatever colour it had before.
            DOTween.To(() => fishPerSecText.color, x => fishPerSecText.color = x, color, .25f).SetId(fishPerSecText).OnComplete(
                () =>
                {
                    DOTween.To(() => fishPerSecText.color, x => fishPerSecText.color = x, Color.white, .25f).SetId(fishPerSecText);
                });
        }
        
        public void FptPulse(Color color)
        {
            // Same sequence as FpsPulse, applied to the fish-per-tap label and its transform.
            DOTween.Complete(fishPerTapText.transform);
            DOTween.Complete(fishPerTapText);
            
            fishPerTapText.transform.DOPunchScale(Vector3.one * .8f, .5f, 3, 1f).SetEase(Ease.InOutElastic);
            DOTween.To(() => fishPerTapText.color, x => fishPerTapText.color = x, color, .25f).SetId(fishPerTapText).OnComplete(
                () =>
                {
                    DOTween.To(() => fishPerTapText.color, x => fishPerTapText.color = x, Color.white, .25f).SetId(fishPerTapText);
                });
        }
        
        public void StartPulse(Transform objTransform, float duration = 1)
        {
            DOTween.Complete(objTransform);
            // Punches the scale by 2 with 2 vibrations and 0.3 elasticity over duration seconds,
            // which is one second by default.
            objTransform.DOPunchScale(Vector3.one * 2, duration, 2, .3f).SetEase(Ease.InElastic);
        }

        #endregion
        
        public void UpdateFishPerSecond(decimal value)
        {
            fishPerSecText.text = NumberFormatter.FormatNumber(value);
        }
        
        public void UpdateFishPerTap(decimal value)
        {
            fishPerTapText.text = NumberFormatter.FormatNumber(value);
        }
        
        public void UpdateGoldFish(int value)
        {
            // Gold fish are whole counts, so the value is widened to long rather than converted to
            // decimal as the fish amounts are.
            goldFishText.text = NumberFormatter.FormatNumber((long)value);
        }
        
        public void UpdateGoldFishInBowl(int value, bool shakeBowl = false)
        {
            goldFishInBowlText.text = NumberFormatter.FormatNumber((long)value);
            if(shakeBowl)
            {   
                // Completing any running bowl tween first keeps repeated shakes from leaving the
                // bowl off its rest rotation or scale. The shake rocks 25 degrees about the z axis
                // with 5 vibrations and punches the scale by 0.4, both over one second.
                DOTween.Complete(bowlButtonTransform);
                bowlButtonTransform.DOPunchRotation(new Vector3(0,0,25), 1, 5, 1).SetEase(Ease.InOutElastic);
                bowlButtonTransform.DOPunchScale(Vector3.one * .4f, 1, 2).SetEase(Ease.InOutElastic);
            }
        }
        
        public void UpdateActiveMultiplier()
        {
            // The x prefix marks the value as a multiplier. The idle label below uses the same
            // format.
            fishPerTapMultiplierText.text = "x" + NumberFormatter.FormatNumber(Globals.Instance.GameManager.CombinedActiveMultiplier);
        }
        
        public void UpdateIdleMultiplier()
        {
            fishPerSecMultiplierText.text = "x" + NumberFormatter.FormatNumber(Globals.Instance.GameManager.CombinedIdleMultiplier);
        }
    }
}

/*
 * A rating prompt that cannot be dismissed until closeDelay seconds have passed since it was
 * enabled. It takes the current-popup slot only when no other popup holds it, so it can appear
 * over another popup. The rate button opens the store page, marks the game as rated and tries to
 * close.
 */
using UnityEngine;
using TMPro;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class RateMePanel : Popup
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI description;
        public TextMeshProUGUI buttonText;

        public float closeDelay = 0.5f;
        private float _closeDelayTime;

        /// <summary>
        /// The inspector delay is saved here and restored in OnEnable, so the countdown restarts
        /// each time the panel is shown; Update then counts it down to zero or just below.
        /// </summary>
        void Awake()
        {
            _closeDelayTime = closeDelay;
        }

        void OnEnable()
        {
            closeDelay = _closeDelayTime;
        }

        void Update()
        {
            if (closeDelay > 0)
                closeDelay -= Time.deltaTime;
        }

        public override void Close()
        {

            if (!this.gameObject.activeInHierarchy || closeDelay > 0)
                return;

            // The popup slot is cleared only when this panel holds it; when another popup was
            // current at opening, that one stays registered.
            if (UIManager.Instance.CurrentOpenPopup == this)
                base.Close();

            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonClose, false);

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike Open(int), this skips the already-shown check and the sound, and sets a fixed
        /// English description.
        /// </summary>
        public override void Open()
        {
            title.text = Language.Get("RateGame_Title");
            description.text = "Please take a moment to rate our game.";
            buttonText.text = Language.Get("RateGame_Button");

            if (UIManager.Instance.CurrentOpenPopup == null)
            {
                UIManager.Instance.tapBlockerRaycaster = gRaycaster;
                UIManager.Instance.SetCurrentPopup(this);
            }

            if (animate)
            {
                Vector3 desiredWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height));
                desiredWorldPosition.z = 0;
                popupBase.position = desiredWorldPosition;

                popupBase.localPosition += new Vector3(0, popupBase.rect.height);
                OpeningAnimation();
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// The description key is built from variance plus one: variance 0 gives
        /// RateGame_Description_01 and variance 2 gives RateGame_Description_03.
        /// </summary>
        public void Open(int variance)
        {
            if (this.gameObject.activeInHierarchy)
                return;

            if (UIManager.Instance.CurrentOpenPopup == null)
                base.Open();

            title.text = Language.Get("RateGame_Title");
            buttonText.text = Language.Get("RateGame_Button");
            description.text = Language.Get("RateGame_Description_0" + (variance + 1));

            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonOpen, false);

            gameObject.SetActive(true);
        }

        /// <summary>
        /// The rated flag is stored before Close, which returns early while the delay is still
        /// running, so a press during the delay records the rating but leaves the panel open.
        /// </summary>
        public void RateNowPressed()
        {
            Application.OpenURL("market://details?id=com.garberio.clickbait");
            Global.Instance.CurrentGameData.gameRated = true;
            Close();
        }

  
    }
}

/*
 * Settings popup with sound and music toggles, a language sub-panel and a version label. Awake
 * finds the language panel among the children, including inactive ones, and writes the localized
 * version text. Open and Close play button sounds, and Close also closes the language panel.
 * LanguageWasChanged re-translates the labels on this object and inside the language panel,
 * rewrites the version text and raises LanguageChangedEvent so other listeners can update. Each
 * pair of icons mirrors the matching AudioManager mute flag.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using TMPro;

using ClickerFishing.Systems;
using ClickerFishing.Audio;

namespace ClickerFishing.UI
{
    public class SettingsPanel : Popup
    {
        public GameObject iconAudioOn;
        public GameObject iconAudioOff;

        public GameObject iconMusicOn;
        public GameObject iconMusicOff;

        public TextMeshProUGUI titleSettings;
        public TextMeshProUGUI textVersion;
        private LanguagePanel languagePanel;

        public delegate void LanguageChanged();
        public event LanguageChanged LanguageChangedEvent;

        private void Awake()
        {
            // Passing true includes inactive children, so the language panel is found even while
            // it starts hidden.
            languagePanel = GetComponentInChildren<LanguagePanel>(true);

            // Set here and again in LanguageWasChanged, because the version string is formatted
            // with a parameter rather than translated as a plain label.
            textVersion.text = Language.GetWithParams("Settings_Version", UnityEngine.Application.version);
        }

        public override void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            base.Close();

            var source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonClose);

            gameObject.SetActive(false);

            // Closing the language panel with its parent means it is not left open for the next
            // time settings opens.
            if (languagePanel != null)
            {
                languagePanel.Close();
            }
        }

        public override void Open()
        {
            if (gameObject.activeInHierarchy)
                return;

            base.Open();

            gameObject.SetActive(true);

            var source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonOpen);

            titleSettings.text = Language.Get("Settings_Title");

            // Icons are synced on every open, so they match mute state that was changed elsewhere.
            UpdateIcons();
        }

        // Want to update the text that hasnt been translated
        public void LanguageWasChanged()
        {
            // Requires a TMPLabelTranslate component on this same object; GetComponent returns
            // null if it is missing.
            GetComponent<TMPLabelTranslate>().OnLanguageChange();
            textVersion.text = Language.GetWithParams("Settings_Version", UnityEngine.Application.version);

            // Get the UI texts that haven't been translated
            TMPLabelTranslate[] children = this.languagePanel.GetComponentsInChildren<TMPLabelTranslate>();

            // Each translated label under the language panel is refreshed one by one.
            for (int i = 0; i < children.Length; i++)
            {
                children[i].OnLanguageChange();
            }

            // The event is null when nothing has subscribed, so it is only raised when there is a
            // listener.
            if (this.LanguageChangedEvent != null)
            {
                this.LanguageChangedEvent();
            }
        }

        public void LanguagePressed()
        {
            languagePanel.Open();
        }

        public void MuteMusicPressed()
        {
            // The icon is updated after the toggle, so it shows the new mute state.
            Globals.Instance.AudioManager.ToggleMusic();
            var source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonOpen);

            UpdateMusicIcon();
        }

        public void MuteSoundPressed()
        {
            Globals.Instance.AudioManager.ToggleSound();
            var source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonOpen);

            UpdateSoundIcon();
        }

        public void UpdateIcons()
        {
            UpdateMusicIcon();
            UpdateSoundIcon();
        }

        void UpdateMusicIcon()
        {
            // Exactly one icon of each pair is active, the on icon when not muted and the off icon
            // when muted.
            iconMusicOn.SetActive(!Globals.Instance.AudioManager.MusicMuted);
            iconMusicOff.SetActive(Globals.Instance.AudioManager.MusicMuted);
        }

        void UpdateSoundIcon()
        {
            iconAudioOn.SetActive(!Globals.Instance.AudioManager.SoundMuted);
            iconAudioOff.SetActive(Globals.Instance.AudioManager.SoundMuted);
        }

        [SerializeField]
        private Button debugOptionsButton;
        [SerializeField]
        private Transform debugOptionsPopup;
    } // class SettingsPanel
} // namespace ClickerFishing.UI

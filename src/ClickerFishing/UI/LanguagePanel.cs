/*
 * Language selection panel nested in the settings panel. Open and close toggle it with a sound,
 * and a language button press switches the language, then notifies the settings panel and the
 * tutorial manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class LanguagePanel : MonoBehaviour
    {
        public TextMeshProUGUI titleText;

        private SettingsPanel settingsPanel;

        void Awake()
        {
            // Cached once; OnLanguageButtonPressed calls into it, so this panel must sit under a
            // SettingsPanel.
            settingsPanel = GetComponentInParent<SettingsPanel>();
        }


        public void Close()
        {
            if (!this.gameObject.activeInHierarchy)
                return;
            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonClose, false);
            gameObject.SetActive(false);
        }

        public void Open()
        {
            if (this.gameObject.activeInHierarchy)
                return;
            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonOpen, false);
            gameObject.SetActive(true);
        }

        public void OnLanguageButtonPressed(LanguageCode langCode)
        {
            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonOpen, false);
            // Switching comes first so that Language.Get and the calls after it read the new
            // language.
            Language.SwitchLanguage(langCode);
            titleText.text = Language.Get("Settings_Language_Title");
            settingsPanel.LanguageWasChanged();

            Globals.Instance.GameManager.TutorialManager.LanguageChanged();
        }
    }
}

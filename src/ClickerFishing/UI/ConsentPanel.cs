/*
 * Consent popup that fills its localized text with the terms and privacy links and enables the
 * accept button only while the toggle is checked. Accepting records the acceptance in game data,
 * grants ad consent and closes the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ConsentPanel : Popup
    {
        [SerializeField]
        private string termsOfUseURL;

        [SerializeField]
        private string privacyPolicyURL;

        [SerializeField]
        private Canvas parentCanvas;

        [SerializeField]
        private TextMeshProUGUI descriptionText;

        [SerializeField]
        private Toggle acceptToggle;

        [SerializeField]
        private Button acceptButton;

        public override void Open()
        {
            parentCanvas.gameObject.SetActive(true);      

            descriptionText.text = Language.Get("Consent_Description");
            // The localized text must use {0} for the terms link and {1} for the privacy link;
            // string.Format throws on any higher placeholder index.
            descriptionText.text = string.Format(descriptionText.text, termsOfUseURL, privacyPolicyURL);

            base.Open();
        }

        public void AcceptToggled()
        {
            acceptButton.interactable = acceptToggle.isOn;
        }

        public void AcceptPressed()
        {
            Systems.Global.Instance.CurrentGameData.termsAccepted = true;
            Systems.Global.Instance.AdManager.SetUserConsent(true);
            Close();
            gameObject.SetActive(false);
        }

        public void TermsOfUsePressed()
        {
            Application.OpenURL(termsOfUseURL);
        }

        public void PrivayPolicyPressed()
        {
            Application.OpenURL(privacyPolicyURL);
        }
    }
}

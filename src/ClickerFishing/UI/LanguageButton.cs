/*
 * A button that asks the nearest LanguagePanel among its parents to switch to the language code
 * set in the inspector.
 */
using TMPro;
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class LanguageButton : MonoBehaviour
    {
        [SerializeField]
        LanguageCode languageCode;

       void OnEnable()
        {
        }

        public void OnButtonPressed()
        {
            GetComponentInParent<LanguagePanel>().OnLanguageButtonPressed(languageCode);
        }
    }
}

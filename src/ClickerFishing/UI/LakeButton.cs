/*
 * Shows the lake's progress toward its next move. Alert subscribes to SlotClearedEvent and also
 * runs once in Start, and pressing the button opens the cached popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class LakeButton : MonoBehaviour, IButton
    {
        [SerializeField] private Image timerImage;
        [SerializeField] private Transform notification;

        [SerializeField] private TextMeshProUGUI _info;

        [SerializeField] private Transform _popupTransform;
        private Popup _popup;

        int landSlotsInLake;

        void Start()
        {
            _popup = _popupTransform.GetComponent<Popup>();
            Globals.Instance.GridManager.SlotClearedEvent += Alert;
            Alert(Globals.Instance.GridManager.waterSlots);
        }

        public void Alert(int waterSlots)
        {
            int slotsRequired = Globals.Instance.GridManager.SlotsRequiredToMove;
            int total = waterSlots + slotsRequired;

            if (slotsRequired > 0)
            {
                notification.gameObject.SetActive(false);
                timerImage.transform.parent.gameObject.SetActive(true);

                // The float cast avoids integer division. For example, 6 water slots with 2 still
                // required give 1 - 2/8 = 0.75 fill and the label "2". The total is never zero
                // here, because this branch needs slotsRequired > 0.
                timerImage.fillAmount = 1 - (float)slotsRequired / total;
                _info.text = slotsRequired.ToString();
            }
            else
            {
                timerImage.transform.parent.gameObject.SetActive(false);
                // Once no slots are required, the notification is shown only for lakes below 12.
                if (Globals.Instance.GridManager.currentLake < 12)
                {
                    notification.gameObject.SetActive(true);
                }
            }
        }
        
        public void OnButtonPressed()
        {
            _popup.Open();
        }

    }
}

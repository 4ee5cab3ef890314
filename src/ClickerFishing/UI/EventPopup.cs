/*
 * Hides or shows a popup; accepting switches the camera back to the main view and closes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class EventPopup : MonoBehaviour
    {
        private CameraMovement _camMovement;

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void AcceptEvent()
        {
            _camMovement.SwitchView(CameraMovement.View.Main);
            Close();
        }

        void Start()
        {
            // Cached once on Start; AcceptEvent needs Start to have run and a CameraMovement to
            // exist in the scene.
            _camMovement = FindObjectOfType<CameraMovement>();
        }
    }
}

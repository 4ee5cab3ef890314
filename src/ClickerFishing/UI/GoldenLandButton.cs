/*
 * Drives the HUD button for the golden land slot. Enable shows the button and starts its timer by
 * fading in the progress bar and hiding the notification pulse. Disable reverses that: it shows
 * the pulse, fades the bar out and hides the button. Pressing the button moves the camera to the
 * contraption view and presses the grid slot set for golden clearing, if there is one.
 */
using ClickerFishing;
using ClickerFishing.UI;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ClickerFishing.UI {
    public class GoldenLandButton : MonoBehaviour, IButton {
        public Transform notification;
        public ProgressBar progressBar;
        public void Alert() {
        }

        public void StartTimer(float time) {
            UIManager.Instance.FadeCanvasGroup(progressBar.canvasGroup, 1f, false);
            notification.GetComponent<SimplePulse>().Hide();
            progressBar.Initialize(time);
            progressBar.gameObject.SetActive(true);

        }

        public void HideTimer() {
            notification.GetComponent<SimplePulse>().Show();
            UIManager.Instance.FadeCanvasGroup(progressBar.canvasGroup, 0f, true);
        }

        public void Enable(float time) {
            gameObject.SetActive(true);
            StartTimer(time);
        }

        public void Disable() {
            HideTimer();
            gameObject.SetActive(false);
        }

        public void OnButtonPressed() {
            UIManager.Instance.camMovement.SwitchView(CameraMovement.View.Contraptions);
            GridSlot golden = Systems.Globals.Instance.GridManager.GoldSlotSetToClear;
            if(golden != null) {
                golden.GridSlotPressed();
            }
        }

        public void StopAlert() {
        }
    }

}

/*
 * A popup button that switches between a pulsing notification and a progress bar that fades in
 * while a timed action runs. Awake hides the bar first, so the notification starts visible.
 * ShowProgressBar sets the bar's maximum to the given time before fading it in.
 */
namespace ClickerFishing.UI
{
    using UnityEngine;
    using DG.Tweening;

    public class RainButton : PopupButton
    {
        public Transform notification;
        public ProgressBar progressBar;

        protected override void Awake()
        {
            Debug.Log("awake");
            base.Awake();
            HideProgressBar();
        }

        public void ShowProgressBar(float time)
        {
            progressBar.Initialize(time);
            UIManager.Instance.FadeCanvasGroup(progressBar.canvasGroup, 1f, false);
            notification.GetComponent<SimplePulse>().Hide();
        }

        public void HideProgressBar()
        {
            notification.GetComponent<SimplePulse>().Show();
            UIManager.Instance.FadeCanvasGroup(progressBar.canvasGroup, 0f, true);
        }
    }
}

/*
 * Controls the investing button and its progress bar. Starting a timer fades the bar in and
 * silences the notification pulse. Hiding the timer fades the bar out and restarts the pulse only
 * when at least one risk tier is unlocked.
 */
using UnityEngine;

namespace ClickerFishing.UI
{
    public class InvestingButton : PopupButton, IButton
    {
        public Transform notification;

        public ProgressBar progressBar;

        public void StartTimer( float time )
        {
            UIManager.Instance.FadeCanvasGroup( progressBar.canvasGroup, 1f, false );

            notification.GetComponent<SimplePulse>().Hide();

            progressBar.Initialize( time );

            progressBar.gameObject.SetActive( true );
        }

        public void HideTimer()
        {
            if (Systems.Globals.Instance.Player.Investing.highRiskUnlocked ||
                Systems.Globals.Instance.Player.Investing.mediumRiskUnlocked ||
                Systems.Globals.Instance.Player.Investing.lowRiskUnlocked)
            {
                notification.GetComponent<SimplePulse>().Show();
            }

            UIManager.Instance.FadeCanvasGroup( progressBar.canvasGroup, 0f, true );
        }

        public void Enable()
        {
            gameObject.SetActive( true );

            // The bar stays as it is while an investment is running, so re-enabling the button
            // doesn't hide an active timer.
            if (!Systems.Globals.Instance.Player.Investing.Invested)
            {
                progressBar.gameObject.SetActive( false );
            }
        }

        public void Enable( float time )
        {
            gameObject.SetActive( true );

            StartTimer( time );
        }

        public void Disable()
        {
            HideTimer();

            gameObject.SetActive( false );
        }
    }
}

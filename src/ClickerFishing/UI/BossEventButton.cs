/*
 * Fades a boss-event button in and out and switches it between a clickable ready look and a
 * waiting look with a countdown bar, using DOTween. Each tween or sequence is kept in a field and
 * killed before a replacement starts, so overlapping calls do not leave two fades driving the same
 * alpha. Their completion callbacks clear the fields again.
 */
using ClickerFishing.Systems;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class BossEventButton : MonoBehaviour
    {
        public CanvasGroup rootCG;
        public Button button;
        public Transform notification;
        public ProgressBar timer;

        [SerializeField]
        private Image readyImage;
        [SerializeField]
        private Image waitingImage;

        private Tween fadeTween, timerTween;
        private Sequence spriteSequence;

        public void Show(bool bossReady, float timeUntilBoss = 0)
        {
            // When bosses are not allowed, Show does nothing at all, including no state change.
            if (!Globals.Instance.EventManager.EventTimers.AreBossesAllowed)
            {
                return;
            }

            // Killing a running Hide fade also drops its OnComplete, so the object is not
            // deactivated after this call reactivates it.
            if (fadeTween != null)
            {
                fadeTween.Kill();
            }
            gameObject.SetActive(true);
            fadeTween = rootCG.DOFade(1, 0.3f).OnComplete(() => fadeTween = null);

            ChangeState(bossReady, timeUntilBoss);
        }

        public void Hide()
        {
            if (fadeTween != null)
            {
                fadeTween.Kill();
            }

            fadeTween = rootCG.DOFade(0, 0.3f).OnComplete(() => 
            {
                fadeTween = null;
                gameObject.SetActive(false);
            }); 
        }

        public void ChangeState(bool bossReady, float timeUntilBoss = 0)
        {
            // Ready makes the button clickable and starts the notification pulse; waiting disables
            // it and shows the countdown timer.
            button.interactable = bossReady;
            if (bossReady)
            {
                HideProgressBar();
            }
            else
            {
                ShowProgressBar(timeUntilBoss);
            }

            ChangeSprite(bossReady);
        }

        private void ChangeSprite(bool bossReady)
        {
            if (spriteSequence != null)
            {
                spriteSequence.Kill();
            }

            spriteSequence = DOTween.Sequence();
            // Join runs both image fades in parallel, so the two images cross-fade and end with
            // exactly one visible.
            spriteSequence.Append(readyImage.DOFade(bossReady ? 1 : 0, 0.3f))
                .Join(waitingImage.DOFade(bossReady ? 0 : 1, 0.3f))
                .OnComplete(() => spriteSequence = null);
        }

        public void ShowProgressBar(float time)
        {
            if (timerTween != null)
            {
                timerTween.Kill();
            }

            // The timer is restarted with the remaining time before its bar fades in.
            timer.Initialize(time);
            timerTween = timer.canvasGroup.DOFade(1, 0.3f).OnComplete(() => timerTween = null);

            notification.GetComponent<SimplePulse>().Hide();
        }

        public void HideProgressBar()
        {
            if (timerTween != null)
            {
                timerTween.Kill();
            }

            notification.GetComponent<SimplePulse>().Show();
            timerTween = timer.canvasGroup.DOFade(0, 0.3f).OnComplete(() => timerTween = null);
        }
    }
}

/*
 * Drives the popup button for the tapping event. A press opens the popup as usual, but starts the
 * event instead when the event manager reports one is ready. SwapIcon picks the icon by event
 * type. SetPressed switches between the stored regular look and the pressed look, and toggles
 * interactivity. ShowProgressBar and HideProgressBar fade the bar in or out while hiding or
 * showing the pulsing notification. The regular sprites and colour are captured in Awake, so the
 * inspector images must already hold them then.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class TapEventButton : PopupButton
    {
        public Transform notification;
        public ProgressBar progressBar;

        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Image _buttonImage;
        [SerializeField]
        private Sprite _bigFishSprite;
        [SerializeField]
        private Sprite _rainbowSprite;
        [SerializeField]
        private Color _pressedColor;
        [SerializeField]
        private Sprite _pressedSprite;

        /// <summary>
        /// Captured in Awake so that SetPressed(false) and SwapIcon's fallback can restore the
        /// inspector's original look.
        /// </summary>
        private Sprite _regularSprite;
        private Color _regularColor;
        private Sprite _regularButtonSprite;

        protected override void Awake()
        {
            base.Awake();
            _regularSprite = _icon.sprite;
            _regularColor = _buttonImage.color;
            _regularButtonSprite = _buttonImage.sprite;
        }

        private void OnDisable()
        {
            StopAllCoroutines(); // Necessary if this gameobject has coroutines at the moment of deactivation
            // Resets the timer text's alpha, which FadeEffect may have left partly faded when its
            // coroutine was stopped.
            CanvasGroup cg = progressBar.timerText.GetComponent<CanvasGroup>();
            cg.alpha = 1;
        }

        public override void OnButtonPressed()
        {
            // With no tapping event ready this behaves like any popup button; otherwise it starts
            // the event and no popup opens.
            if (!Globals.Instance.EventManager.TappingEventReady)
            {
                base.OnButtonPressed();
            }
            else
            {
                Globals.Instance.EventManager.ActivateTappingEvent();
            }
        }

        /// <summary>
        /// Null, the default, and any type other than BigFish or Rainbow fall back to the icon
        /// captured in Awake.
        /// </summary>
        public void SwapIcon(EventManager.TappingEventType type = EventManager.TappingEventType.Null)
        {
            if (type == EventManager.TappingEventType.BigFish)
            {
                _icon.sprite = _bigFishSprite;
            }
            else if (type == EventManager.TappingEventType.Rainbow)
            {
                _icon.sprite = _rainbowSprite;
            }
            else
            {
                _icon.sprite = _regularSprite;
            }
        }

        public void SetPressed(bool pressed)
        {
            if (pressed)
            {
                // Making the Button non-interactable stops further presses while the pressed look
                // is shown; passing false reverses both.
                _buttonImage.GetComponent<Button>().interactable = false;
                _buttonImage.color = _pressedColor;
                _buttonImage.sprite = _pressedSprite;
            }
            else
            {
                _buttonImage.GetComponent<Button>().interactable = true;
                _buttonImage.color = _regularColor;
                _buttonImage.sprite = _regularButtonSprite;
            }
        }

        public void ShowProgressBar(float time)
        {
            // The bar gets its duration before it fades in over UIManager's 0.3 s tween.
            progressBar.Initialize(time);
            UIManager.Instance.FadeCanvasGroup(progressBar.canvasGroup, 1f);
            notification.GetComponent<SimplePulse>().Hide();
        }

        public void HideProgressBar()
        {
            notification.GetComponent<SimplePulse>().Show();
            // Passing true makes UIManager deactivate the bar's object once the fade to 0
            // finishes.
            UIManager.Instance.FadeCanvasGroup(progressBar.canvasGroup, 0f, true);
        }

        /// <summary>
        /// Blinks the progress bar's timer text: it fades the text out, fades it back in, holds it
        /// for a second, then runs a final fade pass.
        /// </summary>
        IEnumerator FadeEffect()
        {
            CanvasGroup cg = progressBar.timerText.GetComponent<CanvasGroup>();
            cg.alpha = 1;

            float eventTime = Time.time;
            while (cg.alpha > 0)
            {
                // The Lerp factor grows at 5 per second and clamps at 1 after 0.2 s, which lands
                // alpha exactly on 0 and ends the loop. Each frame lerps from the current alpha,
                // so the fade eases out.
                float distCovered = (Time.time - eventTime) * 5f;
                float fracDist = distCovered / 1f;
                cg.alpha = Mathf.Lerp(cg.alpha, 0, fracDist);
                yield return null;
            }
            eventTime = Time.time;

            while (cg.alpha < 1)
            {
                float distCovered = (Time.time - eventTime) * 5f;
                float fracDist = distCovered / 1f;
                cg.alpha = Mathf.Lerp(cg.alpha, 1, fracDist);
                yield return null;
            }

            // Keeps the text fully visible for one second before the last pass.
            yield return new WaitForSeconds(1f);
            eventTime = Time.time;

            while (cg.alpha > 0)
            {
                // This pass grows the factor at 2 per second, so it reaches 1 after 0.5 s.
                float distCovered = (Time.time - eventTime) * 2f;
                float fracDist = distCovered / 1f;
                progressBar.timerText.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(progressBar.timerText.GetComponent<CanvasGroup>().alpha, 1, fracDist);
                cg.alpha = Mathf.Lerp(cg.alpha, 0, fracDist);
                yield return null;
            }
        }
    }
}

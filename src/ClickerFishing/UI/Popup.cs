/*
 * Base for popups. Open registers the popup and its raycaster with the UI manager and, when
 * animate is set, slides it in from above the screen; Close clears the registration and stops the
 * tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class Popup : MonoBehaviour
    {
        public enum PopupType
        {
            Null,
            Large,
            Small
        }
        public RectTransform popupBase;
        public GraphicRaycaster gRaycaster;
        public bool animate;
        public PopupType popupType;

        protected Sequence animationSequence;

        public virtual void Open()
        {
            UIManager.Instance.tapBlockerRaycaster = gRaycaster;
            UIManager.Instance.SetCurrentPopup(this);

            if (animate)
            {
                // Top-center of the screen in world space, then raised by the popup's own height,
                // so it starts just above view before OpeningAnimation slides it in.
                Vector3 desiredWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height));
                desiredWorldPosition.z = 0;
                popupBase.position = desiredWorldPosition;

                popupBase.localPosition += new Vector3(0, popupBase.rect.height);
                OpeningAnimation();
            }
        }

        public virtual void Close()
        {
            UIManager.Instance.SetCurrentPopup(null);

            // Killing the sequence stops a half-finished slide from moving the panel after it
            // closes.
            if (animationSequence != null)
                animationSequence.Kill();
        }

        public virtual void OpeningAnimation()
        {
            animationSequence = DOTween.Sequence();

            // Small popups land at anchor (0,0) and large ones at (0,-100), each over 0.2 s,
            // followed by a 0.15 s upward punch of 75; Null plays an empty sequence.
            switch (popupType)
            {
                case PopupType.Small:
                    animationSequence.Append(popupBase.DOAnchorPos(new Vector2(0, 0), 0.2f));
                    animationSequence.Append(popupBase.DOPunchAnchorPos(Vector2.up * 75, 0.15f, 3, 0.5f));
                    break;
                case PopupType.Large:
                    animationSequence.Append(popupBase.DOAnchorPos(new Vector2(0, -100), 0.2f));
                    animationSequence.Append(popupBase.DOPunchAnchorPos(Vector2.up * 75, 0.15f, 3, 0.5f));
                    break;
                default:
                    break;
            }

            animationSequence.Play();
        }

        public virtual void PlayClosingAnimation()
        {

        }
    }
}

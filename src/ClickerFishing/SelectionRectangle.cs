/*
 * Selection highlight: Show snaps it onto a target's position, sizes it slightly larger than the
 * target and starts an endless yoyo DOTween scale pulse; Hide deactivates it and kills the pulse.
 */
namespace ClickerFishing
{
    using DG.Tweening;
    using UnityEngine;

    public class SelectionRectangle : MonoBehaviour
    {
        public Vector3 scaleFactor = new Vector3(1f, 1f);
        public float tweenDuration = 0.8f;

        private DG.Tweening.Tween currentTween;
        private Vector3 ogScale;

        private void Awake()
        {
            ogScale = transform.localScale;
        }

        private void Reset()
        {
            gameObject.SetActive(false);

            transform.localScale = ogScale;
        }

        public void Show(Transform target)
        {
            Reset();

            transform.position = target.position;

            gameObject.SetActive(true);

            // Only x and y grow by 0.05, so a target scale of 1 gives 1.05; the pulse then runs
            // toward a uniform 0.8 over one second and back.
            transform.localScale = new Vector3(target.localScale.x + 0.05f, target.localScale.y + 0.05f, target.localScale.z);

            StartTween();
        }

        public void Hide()
        {
            gameObject.SetActive(false);

            currentTween.Kill();
        }

        private void StartTween()
        {
            currentTween.Kill();

            currentTween = transform.DOScale(0.8f, 1f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        }
    }
}

/*
 * Scales its object up and down in a yoyo loop while it is active, optionally opening with a
 * punch, and deactivates the object once a finite loop count runs out. Enabling starts the
 * coroutine; disabling stops it and restores the scale captured in Awake.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace ClickerFishing {
    public class SimplePulse : MonoBehaviour
    {
        public float pulseForce = 1.3f;
        public float pulseDuration = 1f;
        public bool startPunch = false;
        public float startPunchForce = 1.6f;
        /// <summary>
        /// -1 repeats forever, so StartRoutine never reaches Hide.
        /// </summary>
        public int loops = -1;
        public bool restartTweenOnInterruption;

        /// <summary>
        /// Captured once in Awake; every restart and disable returns to it, and the pulse target is
        /// this times pulseForce.
        /// </summary>
        private Vector3 _initialScale;
        private Tween pulseTween;

        void Awake() {
            Debug.Log("awake");
            _initialScale = transform.localScale;
        }

        void OnEnable() {
            Debug.Log("enable");
            StartCoroutine(StartRoutine());
        }

        void OnDisable()
        {
            StopAllCoroutines();
            pulseTween.Kill(true);
            transform.localScale = _initialScale;
        }

        private void RestartTween() {
            StopAllCoroutines();
            pulseTween.Kill(true);
            transform.localScale = _initialScale;
            StartCoroutine(StartRoutine());
        }

        public void Show()
        {
            if (!restartTweenOnInterruption)
            {
                // Without restart, a call on an already active object is ignored and the running
                // pulse carries on.
                if (gameObject.activeInHierarchy) return;
                gameObject.SetActive(true);
            }
            else
            {
                if(gameObject.activeInHierarchy) {
                    RestartTween();
                } else {
                    gameObject.SetActive(true);
                }
            }
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        IEnumerator StartRoutine()
        {
            if (startPunch)
            {
                pulseTween = transform.DOPunchScale(new Vector3(startPunchForce, startPunchForce, 0f), pulseDuration, 0, 0f);
                yield return new WaitWhile(() => pulseTween.IsPlaying());
            }
            // With scale 1 and pulseForce 1.3 the object grows to 1.3 over pulseDuration, then
            // shrinks back, repeating per loops.
            pulseTween = transform.DOScale(_initialScale * pulseForce, pulseDuration).SetLoops(loops, LoopType.Yoyo); 
            yield return new WaitWhile(() => pulseTween.IsPlaying());
            Hide();
        }
    }
}

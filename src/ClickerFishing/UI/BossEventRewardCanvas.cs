/*
 * Shows the reward card after a boss event and waits for the player to dismiss it. Init fills the
 * card for a caught or an escaped boss. AnimationRoutine then scales the card up, waits for any
 * key or button press, and scales it away, so a caller can yield on it to block until the card is
 * gone.
 */
using ClickerFishing.Systems;
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    /// <summary>
    /// Class for Boss event world canvas.
    /// </summary>
    public class BossEventRewardCanvas : MonoBehaviour {

        public Transform baseElements;
        public Image fishImage;
        public TextMeshProUGUI title;


        [SerializeField] private Transform _glow1;
        [SerializeField] private Transform _glow2;

        private Tween currentTween;


        public void Init(BossEvent.BossType type, bool completed = true) {

            // On success the sprite and localized name come from the boss gallery config for this
            // type. On failure a fixed message replaces the title, and the fish picture and both
            // glows are hidden.
            if (completed == true) {
                var config = UIManager.Instance.bossGallery.GetConfig(type);
                fishImage.sprite = config.sprite;
                title.text = Language.Get(config.nameKey);
            } else {
                title.text = "You did not find enough baits in time and the Boss fish has escaped!";
                fishImage.gameObject.SetActive(false);
                _glow1.gameObject.SetActive(false);
                _glow2.gameObject.SetActive(false);
            }

        }

        public IEnumerator AnimationRoutine() {

            var continueRoutine = false;

            currentTween = baseElements.DOScale(Vector3.one, 1f);
            yield return new WaitWhile(() => currentTween.IsPlaying());
            // Input.anyKeyDown is true only on the frame a key or mouse button goes down, so this
            // checks once per frame until the first press.
            while (!continueRoutine) {
                if (Input.anyKeyDown) {
                    continueRoutine = true;
                }
                yield return null;
            }
            currentTween = baseElements.DOScale(Vector3.zero, 0.75f);
            yield return new WaitWhile(() => currentTween.IsPlaying());
        }

    }
}

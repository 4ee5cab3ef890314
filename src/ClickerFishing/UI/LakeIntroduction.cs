using System.Collections;
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI {
    /// <summary>
    /// Handles the introduction animation for the lake the user entered
    /// </summary>
    public class LakeIntroduction : MonoBehaviour {
        /// <summary>
        /// The container of the intro (frame image)
        /// </summary>
        public Transform container;

        /// <summary>
        /// The fish per second container of the intro
        /// </summary>
        public Transform fps;

        /// <summary>
        /// The fish per tap container of the intro
        /// </summary>
        public Transform fpt;

        /// <summary>
        /// The lake name text container 
        /// </summary>
        public TextMeshProUGUI title;

        /// <summary>
        /// The fps multiplier text
        /// </summary>
        public TextMeshProUGUI fpsText;

        /// <summary>
        /// The fpt multiplier text
        /// </summary>
        public TextMeshProUGUI fptText;

        /// <summary>
        /// The fish per second icon
        /// </summary>
        public Image fpsSprite;

        /// <summary>
        /// The fish per tap icon
        /// </summary>
        public Image fptSprite;

        /// <summary>
        /// The blackout backround of the intro
        /// </summary>
        public Image background;

        /// <summary>
        /// When set, Awake plays the intro for lake 5 with both starting multipliers at 1, so the
        /// intro can be tried without entering a lake.
        /// </summary>
        public bool startOnAwake;

        private bool showingIntroduction;

        private Coroutine skipRoutine;

        private void Awake() {
            if (startOnAwake)
                StartCoroutine(ShowLakeIntroductionRoutine(5, 1, 1));
        }

        /// <summary>
        /// Sets all of the intro animation
        /// </summary>
        /// <param name="newLake">The lake the user entered to</param>
        /// <param name="previousFPS">The fish per second multiplier when entering the lake</param>
        /// <param name="previousFPT">The fish per tap multiplier when entering the lake</param>
        /// <returns></returns>
        public IEnumerator ShowLakeIntroductionRoutine(int newLake, float previousFPS, float previousFPT) {
            // The HUD multiplier texts stay hidden for the whole intro, because the intro's own
            // texts fly onto their spots and these are only shown again in the last sequence's
            // OnComplete.
            var ui = UIManager.Instance;
            ui.hud.fishPerSecMultiplierText.gameObject.SetActive(false);
            ui.hud.fishPerTapMultiplierText.gameObject.SetActive(false);
            background.DOFade(0.35f, 0.3f);

            // Wait until we can show the lake introduction so it doesnt bug out with transition window
            yield return new WaitWhile(() => ui.PerformingTransition || UIManager.Instance.ascensionCutScene.activeInHierarchy);
            
            //Wait for half a second so the text isnt to close to the window transition
            yield return new WaitForSeconds(0.5f);
            // "0#" pads the lake number to two digits, so lake 5 reads the key "Lake_05_Name" and
            // lake 12 reads "Lake_12_Name".
            title.text = Language.Get(string.Format("Lake_{0}_Name", newLake.ToString("0#")));
            fpsText.text = string.Format("x{0}", NumberFormatter.FormatNumber(previousFPS));
            fptText.text = string.Format("x{0}", NumberFormatter.FormatNumber(previousFPT));
            var introductionSequence = DOTween.Sequence();
            var aSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            aSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(aSource, AudioManager.SFXType.Fanfare);
            
            // We use this to get the bounding rect of the title
            var startPosX = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height / 2)).x;
            // This moves the title's centre to the left screen edge, and the next line shifts it
            // left by half its own width so it starts fully off screen before it slides in.
            title.transform.position = new Vector2(startPosX, title.transform.position.y);
            title.transform.localPosition = new Vector2(title.transform.localPosition.x - title.GetComponent<RectTransform>().rect.width / 2, title.transform.localPosition.y);

            // OnComplete is set on the sequence, not on the move tween, so a skip through
            // Complete(true) also stops the skip routine and releases the wait below.
            introductionSequence.Append(title.transform.DOMoveX(0, 1).SetEase(Ease.OutElastic)).OnComplete(() => {
                StopCoroutine(skipRoutine);
                introductionSequence = null;
            });
            introductionSequence.Play();
            skipRoutine = StartCoroutine(IntroductionSkipRoutine(introductionSequence));
            // The three phases run one after another; each WaitUntil resumes only when that
            // phase's OnComplete clears the shared local.
            yield return new WaitUntil(() => introductionSequence == null);
            introductionSequence = DOTween.Sequence().OnComplete(() => {
                introductionSequence = null;
                StopCoroutine(skipRoutine);
            });
            introductionSequence.Append(fps.transform.DOLocalMoveY(8, 0.25f).SetEase(Ease.InFlash).SetDelay(1f));
            introductionSequence.Join(fpsText.GetComponentInParent<CanvasGroup>().DOFade(1, 0.25f));
            // The count up and its scrolling sound are only added when the idle multiplier
            // changed, so an unchanged lake goes straight on to the tap row.
            if (previousFPS != Globals.Instance.GameManager.CombinedIdleMultiplier) {
                aSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                aSource.gameObject.SetActive(true);
                // The tween writes into the previousFPS parameter, so after this point it holds
                // the displayed value and not the value on entry.
                introductionSequence.Append(DOTween.To(() => previousFPS, (x) => previousFPS = x, Globals.Instance.GameManager.CombinedIdleMultiplier, 1f).OnUpdate(() => {
                    fpsText.text = string.Format("x{0}", NumberFormatter.FormatNumber(previousFPS));
                }).OnStart(() => {
                    Globals.Instance.AudioManager.PlayAudio(aSource, AudioManager.SFXType.Scrolling, true);
                }).OnComplete(() => {
                    aSource.Stop();
                }));
            }

            introductionSequence.Append(fpt.transform.DOLocalMoveY(-92, 0.25f).SetEase(Ease.InFlash).SetDelay(0.2f));
            introductionSequence.Join(fptText.GetComponentInParent<CanvasGroup>().DOFade(1, 0.25f));
            if (previousFPT != Globals.Instance.GameManager.CombinedActiveMultiplier) {
                var aSource2 = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                aSource2.gameObject.SetActive(true);
                // Join, not Append, starts this count at the same time as the tap row's slide, so
                // both run together.
                introductionSequence.Join(DOTween.To(() => previousFPT, (x) => previousFPT = x, Globals.Instance.GameManager.CombinedActiveMultiplier, 1f).OnUpdate(() => {
                    fptText.text = string.Format("x{0}", NumberFormatter.FormatNumber(previousFPT));
                }).OnStart(() => {
                    Globals.Instance.AudioManager.PlayAudio(aSource2, AudioManager.SFXType.Scrolling, true);
                }).OnComplete(() => {
                    aSource2.Stop();
                }));
            }

            introductionSequence.Play();
            skipRoutine = StartCoroutine(IntroductionSkipRoutine(introductionSequence));
            yield return new WaitUntil(() => introductionSequence == null);
            introductionSequence = DOTween.Sequence();
            Tween backgroundTween = null;
            // The background fade is started from OnStart as a separate tween, so completing the
            // sequence does not complete it; the final wait also checks backgroundTween for that
            // reason.
            introductionSequence.Append(title.transform.DOMove(new Vector3(50, 0, 0), 0.5f).SetEase(Ease.InBack).SetDelay(1).OnStart(() => {
                backgroundTween = background.DOFade(0, 0.3f).OnComplete(() => backgroundTween = null);
            }));
            introductionSequence.Join(fpsSprite.DOColor(new Color(1, 1, 1, 0), 0.5f));
            introductionSequence.Join(fptSprite.DOColor(new Color(1, 1, 1, 0), 0.5f));
            // Each intro text flies to its matching HUD text and takes on that font size, so the
            // handover is seamless when the HUD texts reappear.
            introductionSequence.Append(fptText.transform.DOMove(ui.hud.fishPerTapMultiplierText.transform.position, 1));
            introductionSequence.Join(fpsText.transform.DOMove(ui.hud.fishPerSecMultiplierText.transform.position, 1f));
            introductionSequence.Join(DOTween.To(() => fptText.fontSize, (x) => fptText.fontSize = x, ui.hud.fishPerTapMultiplierText.fontSize, 0.75f).SetDelay(0.25f));
            introductionSequence.Join(DOTween.To(() => fpsText.fontSize, (x) => fpsText.fontSize = x, ui.hud.fishPerSecMultiplierText.fontSize, 0.75f));
            introductionSequence.Append(fpsText.transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 3, 0f).SetEase(Ease.InOutElastic));
            introductionSequence.Join(fptText.transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 3, 0f).SetEase(Ease.InOutElastic));
            introductionSequence.OnComplete(() => {
                StopCoroutine(skipRoutine);
                ui.hud.fishPerSecMultiplierText.gameObject.SetActive(true);
                ui.hud.fishPerTapMultiplierText.gameObject.SetActive(true);
                introductionSequence = null;
            });
            introductionSequence.Play();
            // This skip routine is not stored in skipRoutine, so the StopCoroutine in this
            // OnComplete stops the routine from the previous phase; this one ends when the object
            // is destroyed.
            StartCoroutine(IntroductionSkipRoutine(introductionSequence));
            yield return new WaitUntil(() => introductionSequence == null && backgroundTween == null);
            // The intro object is used once; it destroys itself after the last phase and the
            // background fade have both finished.
            Destroy(gameObject);
        }

        /// <summary>
        /// This checks for a key one frame at a time and never ends by itself, so each caller has
        /// to stop it. Complete(true) also fires the nested callbacks, so sounds stop and count ups
        /// land on their final values.
        /// </summary>
        private IEnumerator IntroductionSkipRoutine(Sequence introductionSequence) {
            while (true) {
                yield return null;
                if (Input.anyKeyDown && introductionSequence != null) {
                    introductionSequence.Complete(true);
                }
            }
        }
    }
}

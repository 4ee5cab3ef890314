/*
 * Pooled floating label. Activate places it and makes it fully opaque. InitFading then starts a
 * coroutine that drifts the label upward and fades it before returning it to the floating text
 * pool.
 */
using ClickerFishing.Systems;
using System.Collections;
using TMPro;
using UnityEngine;

public class FloatingText : MonoBehaviour {
    private CanvasGroup _canvasGroup;
    public float floatingTextMoveAmount = 60;
    public float floatingTextMoveSpeed = 3;
    public float floatingTextFadeSpeed = 2;

    private void Awake() {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Activate(Vector3 position) {
        transform.position = position;
        _canvasGroup.alpha = 1;
        gameObject.SetActive(true);
    }

    public void InitFading(float moveSpeed, float fadeSpeed) {
        floatingTextMoveSpeed = moveSpeed;
        floatingTextFadeSpeed = fadeSpeed;
        StartCoroutine(FadeAndFloatText());
    }

    public IEnumerator FadeAndFloatText() {
        var floatingTextCanvasGroup = GetComponent<CanvasGroup>();

        // Runs a fixed number of frames, not seconds. At 60 fps with the defaults, the 60 frames
        // move the label about 3 units up in one second. Fading starts on the twelfth frame and
        // removes about 0.033 alpha per frame.
        for (int i = 0; i < floatingTextMoveAmount; i++) {
            transform.position += new Vector3(0, floatingTextMoveSpeed * Time.deltaTime, 0);

            if (i > 10) {
                floatingTextCanvasGroup.alpha -= floatingTextFadeSpeed * Time.deltaTime;
            }

            yield return null;
        }

        Globals.Instance.Pools.FloatingTextPool.ReturnObjectToPool(this);
    }

}

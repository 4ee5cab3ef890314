/*
 * Snaps a horizontal ScrollRect to the nearest item after the pointer is released. Start splits
 * the content width into itemCount equal slots; releasing waits until horizontal velocity drops
 * inside the threshold, then zeroes velocity and tweens the content to a slot, while pressing
 * again cancels both.
 */
using System.Collections;
using ClickerFishing.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HorizontalScrollSnap : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public GalleryWindowBase galleryPopup;
    public int itemCount;
    public float snapVelocityThreshold;
    public float snapDuration;
    public RectTransform content;
    public ScrollRect scrollRect;

    private Tween snapTweener;
    private HorizontalLayoutGroup layoutGroup;
    private float itemWidth;
    private float[] snapPositions;
    private float[] snapCalcPositions;

    public bool ShouldSnap => scrollRect.velocity.x < snapVelocityThreshold && scrollRect.velocity.x > -snapVelocityThreshold;

    void Start() => SplitGroup();

    /// <summary>
    /// itemCount must be positive, as Snap reads index 0. Content width 900 with 3 items gives
    /// positions 0, -300, -600 and midpoints -150, -450, -750.
    /// </summary>
    private void SplitGroup()
    {
        itemWidth = content.rect.width / itemCount;
        snapPositions = new float[itemCount];
        snapCalcPositions = new float[itemCount];
        for (int i = 0; i < itemCount; i++)
        {
            snapPositions[i] = itemWidth * i * -1;
            snapCalcPositions[i] = snapPositions[i] - (itemWidth / 2);
        }
    }

    private void BeginSnapping()
    {
        // No snap starts while the gallery's own navigation tween is moving the content.
        if (galleryPopup.navigationTween != null && galleryPopup.navigationTween.IsPlaying()) return;
        StartCoroutine(WaitForSnap());
    }

    private void Snap()
    {
        float closest = snapCalcPositions[0];
        float distance = 0f;
        float minDistance = 0f;
        float closestPos = snapPositions[0];

        for (int i = 0; i < snapPositions.Length; i++)
        {
            distance = Mathf.Abs(snapCalcPositions[i] - content.localPosition.x);
            minDistance = Mathf.Abs(closest - content.localPosition.x);

            // Strictly less keeps the earlier slot on ties; at x = -400 the midpoint -450 is
            // nearest, giving -300.
            if (distance < minDistance)
            {
                closest = snapCalcPositions[i];
                closestPos = snapPositions[i];
            }
        }
        snapTweener = content.DOAnchorPosX(closestPos, snapDuration);
    }

    IEnumerator WaitForSnap()
    {
        yield return new WaitUntil(() => ShouldSnap);
        scrollRect.velocity = Vector3.zero;
        Snap();
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (snapTweener != null)
        {
            snapTweener.Kill();
        }

        // Stops a pending WaitForSnap so it does not fire during the new drag.
        StopAllCoroutines();
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData) => BeginSnapping();
}

/*
 * Moves the object by amount and back in an InQuint yoyo tween, looping forever when looping is
 * set and otherwise jumps times, after interval seconds of delay; disabling completes and kills
 * it.
 */
using DG.Tweening;
using UnityEngine;

public class SimpleJumping : MonoBehaviour
{
    [SerializeField] private bool startOnEnable = false;
    [SerializeField] private bool looping = false;
    [SerializeField] private int jumps = 0;
    [SerializeField] private float duration = 0f;
    [SerializeField] private float interval = 0f;
    [SerializeField] private Vector3 amount = Vector3.zero;

    private Tween tween = null;

    private void OnEnable() 
    {
        if (startOnEnable) { StartJumping(); }
    }
    private void OnDisable() => tween.Kill(true);

    public void StartJumping() => tween = transform.DOBlendableLocalMoveBy(amount, duration).SetEase(Ease.InQuint).SetLoops(looping ? -1 : jumps, LoopType.Yoyo).SetDelay(interval);
}

/*
 * Flies a sprite toward a target with DOTween while fading it in and out. It then either destroys
 * the sprite or returns it to GoldFishEffectPool, immediately or after delayedDisableTime seconds.
 * Play turns the object on, aims it and builds the whole sequence, while DelayedDisableRoutine
 * repeats the same destroy-or-pool choice after waiting.
 */
using DG.Tweening;
using UnityEngine;

public class GoldFishEffect : MonoBehaviour
{
    public float delayedDisableTime = 0f;
    public bool destroyOnComplete = false;

    public SpriteRenderer spriteRenderer;
    public ParticleSystem rootParticleSystem;
    Sequence seq;

    public void Play(Transform target, float duration, float fadeDuration, bool emitParticles = true)
    {
        if (rootParticleSystem != null)
            rootParticleSystem.gameObject.SetActive(emitParticles);
        
        seq = DOTween.Sequence();

        var direction = target.position - transform.position;
        var rotation = Quaternion.LookRotation(Vector3.forward, direction);
        // LookRotation about the forward axis points local up at the target, and the extra 90°
        // about Z turns the sprite so its local right axis points there instead.
        transform.rotation = rotation * Quaternion.Euler(0, 0, 90);
        
        gameObject.SetActive(true);

        if (fadeDuration > 0)
            seq.Append(spriteRenderer.DOFade(1, fadeDuration));

        // Join after the fade-in places the move at the sequence start, so moving and fading in
        // run together. For duration 2 and fade 0.5, the fade-out starts at 1.5 s and ends with
        // the move.
        seq.Join(transform.DOMove(target.position, duration));

        // Cleanup is attached to the fade-out tween, so it runs only when fadeDuration is above
        // zero.
        if (fadeDuration > 0)
            seq.Join(spriteRenderer.DOFade(0, fadeDuration).SetDelay(duration - fadeDuration).OnComplete(()=>
            {
                if (destroyOnComplete)
                {
                    if (delayedDisableTime <= 0)
                        Destroy(gameObject);
                    else
                        StartCoroutine(DelayedDisableRoutine());
                }
                else
                {
                    if (delayedDisableTime <= 0)
                        ClickerFishing.Systems.Globals.Instance.Pools.GoldFishEffectPool.ReturnObjectToPool(this);
                    else
                        StartCoroutine(DelayedDisableRoutine());
                }
            }));
        seq.Play();
    }

    System.Collections.IEnumerator DelayedDisableRoutine()
    {
        yield return new WaitForSeconds(delayedDisableTime);
        if (destroyOnComplete)
            Destroy(gameObject);
        else
            ClickerFishing.Systems.Globals.Instance.Pools.GoldFishEffectPool.ReturnObjectToPool(this);
    }
}

/*
 * Sends a pooled AudioSource back to its pool after use: each enable starts a coroutine that waits
 * for playback to begin and then end, clears the clip and returns the source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing.Systems
{
    public class AudioSourceHelper: MonoBehaviour
    {
        AudioSource aSource;

        void Awake()
        {
            aSource = GetComponent<AudioSource>();
        }

        void OnEnable()
        {
            StartCoroutine(ReturnToPoolRoutine());
        }

        IEnumerator ReturnToPoolRoutine()
        {
            // Waiting for playback to start first keeps a freshly enabled, still silent source
            // from returning to the pool at once.
            yield return new WaitUntil(()=>aSource.isPlaying);
            yield return new WaitWhile(()=>aSource.isPlaying);

            aSource.clip = null;
            Globals.Instance.Pools.AudioSourcePool.ReturnObjectToPool(aSource);
        }
    }
}

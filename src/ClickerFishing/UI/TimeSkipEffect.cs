/*
 * Plays the time-skip visual: it restarts its own object, locks input, plays a sound and spawns
 * fish effects, then hides itself after the given duration.
 */
using ClickerFishing.Systems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class TimeSkipEffect : MonoBehaviour
    {
        void Awake()
        {

        }

        public void PlayEffect(float duration) {
            // Deactivating first restarts the effect and stops any earlier StopEffect or fish
            // coroutine on this object, so a repeated call gets a fresh timer.
            if (gameObject.activeInHierarchy) {
                gameObject.SetActive(false);
            }

            gameObject.SetActive(true);

            // Started on the InputManager so the lock, which lasts one second longer than the
            // effect, keeps running after this object is hidden.
            Globals.Instance.InputManager.StartCoroutine(Globals.Instance.InputManager.InputLockTimer(duration + 1f));

            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, Audio.AudioManager.SFXType.Timeskip);

            // This runs on this object, so hiding the object at the end of StopEffect also stops
            // the fish spawning.
            StartCoroutine(Globals.Instance.Player.FishingRod.SpawnFishEffect(40));

            StartCoroutine(StopEffect(duration));
        }

        private IEnumerator StopEffect(float duration) {
            yield return new WaitForSeconds(duration);
            gameObject.SetActive(false);
        }
    }
}

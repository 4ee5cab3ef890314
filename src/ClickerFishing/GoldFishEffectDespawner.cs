/*
 * Checks every frame and returns the GoldFishEffect on this object to its pool as soon as its
 * particle system is no longer playing.
 */
using UnityEngine;

namespace ClickerFishing
{
    public class GoldFishEffectDespawner : MonoBehaviour {
        ParticleSystem _particleSystem;

        void Awake()
        {
            _particleSystem = GetComponent<ParticleSystem>();
        }

        void Update ()
        {
            if (_particleSystem.isPlaying == false)
            {
                Systems.Globals.Instance.Pools.GoldFishEffectPool.ReturnObjectToPool(
                    GetComponent<GoldFishEffect>()
                );
            }
        }
    }
}

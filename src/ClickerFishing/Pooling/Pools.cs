/*
 * Holds the scene's object pools and, when Init is called, fills any pool reference not set in the
 * Inspector from this object's children, then initializes every pool in a fixed order. Other code
 * reaches the pools only through the read-only properties, so Init must run before any of them is
 * used. For example, Shop takes an audio source from AudioSourcePool on each purchase.
 */
using UnityEngine;

namespace ClickerFishing.Pooling
{
    public class Pools : MonoBehaviour
    {
        [SerializeField]
        FloatingTextPool _floatingTextPool   = null;
        [SerializeField]
        FishEffectPool _fishEffectPool       = null;
        [SerializeField]
        GoldFishEffectPool _goldFishEffectPool   = null;
        [SerializeField]
        ToolEffectPool _toolEffectPool       = null;
        [SerializeField]
        AudioSourcePool _audioSourcePool     = null;

        public FloatingTextPool FloatingTextPool   => _floatingTextPool;
        public FishEffectPool FishEffectPool       => _fishEffectPool;
        public GoldFishEffectPool GoldFishEffectPool => _goldFishEffectPool;
        public ToolEffectPool ToolEffectPool       => _toolEffectPool;
        public AudioSourcePool AudioSourcePool     => _audioSourcePool;


        /// <summary>
        /// Inspector-assigned pools take priority, since GetComponentInChildren runs only for null
        /// fields. If that search also finds nothing, the matching Init call below fails on the
        /// null reference.
        /// </summary>
        public void Init()
        {
            if (_floatingTextPool == null)
            {
                _floatingTextPool = GetComponentInChildren<FloatingTextPool>();
            }
            if (_fishEffectPool == null)
            {
                _fishEffectPool = GetComponentInChildren<FishEffectPool>();
            }
            if (_goldFishEffectPool == null)
            {
                _goldFishEffectPool = GetComponentInChildren<GoldFishEffectPool>();
            }
            if (_toolEffectPool == null)
            {
                _toolEffectPool = GetComponentInChildren<ToolEffectPool>();
            }
            if (_audioSourcePool == null)
            {
                _audioSourcePool = GetComponentInChildren<AudioSourcePool>();
            }
            _floatingTextPool.Init();
            _fishEffectPool.Init();
            _goldFishEffectPool.Init();
            _toolEffectPool.Init();
            _audioSourcePool.Init();
        }
    }
}

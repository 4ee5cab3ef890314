/*
 * Pool of AudioSource components, with all behaviour inherited from PoolBase.
 */
using UnityEngine;

namespace ClickerFishing.Pooling
{
    public class AudioSourcePool : PoolBase<AudioSource>
    {
        public AudioSourcePool()
        { }
    }
}

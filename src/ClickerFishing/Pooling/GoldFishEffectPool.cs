/*
 * Pool of GoldFishEffect objects, with all behaviour inherited from PoolBase.
 */
using UnityEngine;

namespace ClickerFishing.Pooling
{
    public class GoldFishEffectPool : PoolBase<GoldFishEffect>
    {
        public GoldFishEffectPool()
        { }
    }
}

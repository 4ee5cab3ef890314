/*
 * Pool of Transforms for fish effects, with all behaviour inherited from PoolBase.
 */
using UnityEngine;

namespace ClickerFishing.Pooling
{
    public class FishEffectPool : PoolBase<Transform>
    {
        public FishEffectPool() 
        { }
    }
}

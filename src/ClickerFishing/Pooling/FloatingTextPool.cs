/*
 * Pool of FloatingText objects, with all behaviour inherited from PoolBase.
 */
using UnityEngine;

namespace ClickerFishing.Pooling
{
    public class FloatingTextPool : PoolBase<FloatingText>
    {
        public FloatingTextPool()
        { }
    }
}

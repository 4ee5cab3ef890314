/*
 * Pools tool effects of several kinds in one list. Init sizes the list and fills it with one
 * default effect plus the configured numbers of amplifier and humidifier effects. GetEffectByType
 * hands out the first idle entry whose type matches. Each slot pairs an entry in _pool with the
 * flag at the same index in _isActive, so both lists must always be appended together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing.Pooling
{
    public class ToolEffectPool : PoolBase<ToolEffect>
    {
        [SerializeField]
        ToolEffect _amplifierEffectPrefab = null;
        [SerializeField]
        ToolEffect _humidifierEffectPrefab = null;
        [SerializeField]
        int _amplifierEffectCount;
        [SerializeField]
        int _humidifierEffectCount;

        public override void Init()
        {
            // One slot for the default prefab plus each tool's count: with 3 amplifiers and 2
            // humidifiers this is 6.
            _objectAmount = 1 + _amplifierEffectCount + _humidifierEffectCount;
            _pool     = new List<ToolEffect>(_objectAmount);
            _isActive = new List<bool>(_objectAmount);
            AddItemsToPool();
        }

        public ToolEffect GetEffectByType(ToolBase.Tool type)
        {
            ToolEffect pooledObject = null;
            for (int i = 0; i < _isActive.Count; i++)
            {
                if (!_isActive[i] && _pool[i].type == type)
                {
                    pooledObject = _pool[i];
                    _isActive[i] = true;
                    break;
                }
            }
            // When no idle entry matches and growth is allowed, a new entry is made from the
            // prefab for that tool, with _objectPrefab as the fallback for other tool types.
            // Otherwise null is returned.
            if (pooledObject == null && _shouldGrow)
            {
                pooledObject = AddItemToPool(true, type == ToolBase.Tool.Amplifier ? _amplifierEffectPrefab : type == ToolBase.Tool.Humidifier ? _humidifierEffectPrefab : _objectPrefab);
            }

            return pooledObject;
        }

        protected void AddItemsToPool(bool activate = false)
        {
            ToolEffect obj = null;
            obj = Instantiate(_objectPrefab, _objectParent);
            _pool.Add(obj);
            _isActive.Add(activate);
            Deactivate(obj);
            
            for (int i = 0; i < _amplifierEffectCount; i++)
            {
                obj = Instantiate(_amplifierEffectPrefab, _objectParent);
                _pool.Add(obj);
                _isActive.Add(activate);
                Deactivate(obj);
            }
            for (int i = 0; i < _humidifierEffectCount; i++)
            {
                obj = Instantiate(_humidifierEffectPrefab, _objectParent);
                _pool.Add(obj);
                _isActive.Add(activate);
                Deactivate(obj);
            }
        }
    }
}

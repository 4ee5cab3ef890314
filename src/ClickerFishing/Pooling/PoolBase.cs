using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing.Pooling
{
    /// <summary>
    /// Keeps _objectAmount inactive copies of _objectPrefab under _objectParent. GetPooledObject
    /// hands out a free one still inactive, so the caller activates it, and grows the pool when
    /// all are taken and _shouldGrow is set.
    /// </summary>
    public class PoolBase<T> : MonoBehaviour where T : Component
    {
        [SerializeField]
        protected T _objectPrefab = null;
        [SerializeField]
        protected Transform _objectParent = null;
        [SerializeField]
        protected int _objectAmount;
        [SerializeField]
        protected bool _shouldGrow = true;

        protected List<T> _pool;
        protected List<bool> _isActive;

        public virtual void Init()
        {
            _pool     = new List<T>(_objectAmount);
            _isActive = new List<bool>(_objectAmount);
            for (int i = 0; i < _objectAmount; i++)
            {
                AddItemToPool(false);
            }
        }

        public T GetPooledObject()
        {
            for (int i = 0; i < _isActive.Count; i++)
            {
                if (!_isActive[i])
                {
                    _isActive[i] = true;
                    return _pool[i];
                }
            }

            return _shouldGrow ? AddItemToPool(true) : null;
        }

        /// <summary>
        /// An object that is not from this pool is only deactivated.
        /// </summary>
        public void ReturnObjectToPool(T obj)
        {
            int index = _pool.IndexOf(obj);
            if (index >= 0)
            {
                _isActive[index] = false;
            }
            Deactivate(obj);
        }

        protected T AddItemToPool(bool activate, T prefab = null)
        {
            T obj = Instantiate(prefab != null ? prefab : _objectPrefab, _objectParent);
            _pool.Add(obj);
            _isActive.Add(activate);
            Deactivate(obj);
            return obj;
        }

        protected void Deactivate(T obj)
        {
            obj.gameObject.SetActive(false);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace _Project.Scripts.Utils
{
    /// <summary>
    /// Hands out inactive copies of a prefab, parented under one transform, and makes a new copy
    /// when none is free.
    /// </summary>
    public class ObjectPool<T> where T : Component
    {
        private readonly T _prefab;
        private readonly Transform _parent;
        private readonly List<T> _items = new();
        private readonly Queue<T> _free = new();

        public ObjectPool(T prefab, int initialSize, Transform parent)
        {
            _prefab = prefab;
            _parent = parent;

            for (int i = 0; i < initialSize; i++)
                _free.Enqueue(Create());
        }

        private T Create()
        {
            var item = Object.Instantiate(_prefab, _parent);
            item.gameObject.SetActive(false);
            _items.Add(item);
            return item;
        }

        public T Get()
        {
            var item = _free.Count > 0 ? _free.Dequeue() : Create();
            item.gameObject.SetActive(true);
            return item;
        }

        public T Get(Vector3 position)
        {
            var item = Get();
            item.transform.position = position;
            return item;
        }

        public void Release(T item)
        {
            item.gameObject.SetActive(false);
            _free.Enqueue(item);
        }

        /// <summary>
        /// Destroys every copy, in use or not; a later Get makes new ones.
        /// </summary>
        public void Clear()
        {
            foreach (var item in _items)
            {
                if (item != null)
                    Object.Destroy(item.gameObject);
            }

            _items.Clear();
            _free.Clear();
        }
    }
}

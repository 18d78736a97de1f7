// Stand-in for ZergRush: instantiation pools (instances of a prefab, made once and reused after they are
// handed back).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZergRush
{
    /// <summary>An instance that can go back to the pool that made it: the pool gives it the way back.</summary>
    public interface IPooled
    {
        Action returnToPool { set; }
    }

    /// <summary>Prefabs by path for the pools; a path that is not registered is loaded from Resources.</summary>
    public static class InstantiationPool
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static void RegisterPrefab(string path, GameObject prefab) => prefabs[path] = prefab;
    }

    public class InstantiationPool<T> where T : Component
    {
        readonly Dictionary<string, List<T>> free = new Dictionary<string, List<T>>();

        /// <summary>Called once for each newly instantiated object, before it is first handed out.</summary>
        public Action<T> onCreated;

        /// <summary>
        /// A handed-back instance of the prefab at the path if there is one, else a new one; either way
        /// parented to parent and active.
        /// </summary>
        public T Create(string prefabPath, RectTransform parent)
        {
            if (!free.TryGetValue(prefabPath, out var list))
                free[prefabPath] = list = new List<T>();
            list.RemoveAll(t => !t);

            T instance;
            if (list.Count > 0)
            {
                instance = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
            }
            else
            {
                if (!InstantiationPool.prefabs.TryGetValue(prefabPath, out var prefab))
                    prefab = Resources.Load<GameObject>(prefabPath);
                instance = UnityEngine.Object.Instantiate(prefab).GetComponent<T>();
                if (instance == null)
                    throw new InvalidOperationException("Prefab " + prefabPath + " has no " + typeof(T).Name);
                if (instance is IPooled pooled)
                    pooled.returnToPool = () => Return(prefabPath, instance);
                onCreated?.Invoke(instance);
            }
            instance.transform.SetParent(parent, false);
            instance.gameObject.SetActive(true);
            return instance;
        }

        void Return(string prefabPath, T instance)
        {
            var list = free[prefabPath];
            if (list.Contains(instance)) return;
            instance.gameObject.SetActive(false);
            list.Add(instance);
        }
    }
}

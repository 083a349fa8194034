using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Pool of reusable objects made from prefabs, each prefab keyed by its name (ball prefabs are
    /// named after BallDetails.Key). An inactive pooled object is free to hand out again.
    /// </summary>
    public class ObjectPooler : MonoSingleton<ObjectPooler>
    {
        [SerializeField]
        private List<PoolableObject> prefabs = new List<PoolableObject>();

        private readonly List<KeyValuePair<string, PoolableObject>> pooled = new List<KeyValuePair<string, PoolableObject>>();

        /// <summary>
        /// Returns a free pooled T made from the prefab named key (any prefab of type T when key is
        /// empty), making a new one under the pooler when none is free. The object is active and
        /// its Init has run; null when no prefab matches.
        /// </summary>
        public T GetPooledObject<T>(string key = "") where T : PoolableObject
        {
            // Objects destroyed with a scene they were moved into are dropped.
            pooled.RemoveAll(p => p.Value == null);

            T result = null;
            foreach (var entry in pooled)
            {
                if (!entry.Value.gameObject.activeSelf && entry.Value is T && Matches(entry.Key, key))
                {
                    result = (T)entry.Value;
                    break;
                }
            }

            if (result == null)
            {
                PoolableObject prefab = prefabs.Find(p => p != null && p is T && Matches(p.name, key));
                if (prefab == null)
                {
                    Debug.LogErrorFormat("ObjectPooler: no prefab of type {0} with key '{1}'", typeof(T).Name, key);
                    return null;
                }

                result = (T)Instantiate(prefab, transform);
                pooled.Add(new KeyValuePair<string, PoolableObject>(prefab.name, result));
            }

            result.gameObject.SetActive(true);
            result.Init();
            return result;
        }

        /// <summary>
        /// Takes every active pooled object back; with moveToPooler, every pooled object is also
        /// put back under the pooler so it outlives the scene it was moved into.
        /// </summary>
        public static void CallAllPooledObjects(bool moveToPooler)
        {
            ObjectPooler pooler = Instance;
            if (pooler == null) return;

            pooler.pooled.RemoveAll(p => p.Value == null);
            foreach (var entry in pooler.pooled)
            {
                entry.Value.Deactivate();
                if (moveToPooler) entry.Value.transform.SetParent(pooler.transform, false);
            }
        }

        private static bool Matches(string name, string key)
        {
            return string.IsNullOrEmpty(key) || name == key;
        }
    }
}

/*
 * Reuses deactivated copies of prefabs instead of instantiating new ones. SetUnits must run before
 * GetObjectFromPool, which picks a prefab by index and marks each new copy with the prefab it came
 * from, so AddObjectToPool can queue it back under that prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ToolScripts
{
    /// <summary>
    /// Keeps returned objects per unit (prefab) and hands them out again before instantiating new
    /// ones. Each object is flagged with the unit that spawned it.
    /// </summary>
    public class PoolManager
    {
        private List<GameObject> _units;
        /// <summary>
        /// Returned objects per prefab, handed out in the order they were returned; a queue is
        /// created on the first return for its prefab.
        /// </summary>
        private readonly Dictionary<GameObject, Queue<GameObject>> _pooledObjects = new Dictionary<GameObject, Queue<GameObject>>();

        public void SetUnits(List<GameObject> units)
        {
            _units = units;
        }

        public GameObject GetObjectFromPool(int unitIndex)
        {
            var unit = _units[unitIndex];
            GameObject poolObject;
            // A missing or empty queue falls through to instantiating.
            if (_pooledObjects.TryGetValue(unit, out var pooled) && pooled.Count > 0)
            {
                poolObject = pooled.Dequeue();
            }
            else
            {
                poolObject = Object.Instantiate(unit);
                poolObject.AddComponent<PoolObjectFlag>().Spawner = unit;
            }

            poolObject.SetActive(true);
            return poolObject;
        }

        public void AddObjectToPool(GameObject poolObject)
        {
            poolObject.SetActive(false);
            // Expects an object made by GetObjectFromPool, which adds this flag.
            var unit = poolObject.GetComponent<PoolObjectFlag>().Spawner;
            if (!_pooledObjects.ContainsKey(unit))
                _pooledObjects.Add(unit, new Queue<GameObject>());
            _pooledObjects[unit].Enqueue(poolObject);
        }
    }
}

// Stand-in for the Lean Pool library (LeanGameObjectPool, LeanPool, LeanClassPool<T>): pools of instantiated copies and plain objects.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
    /// <summary>
    /// Holds copies of Prefab: Spawn hands out a despawned copy (or makes a new one), Despawn
    /// deactivates a copy and keeps it under the pool for reuse, now or after a delay.
    /// </summary>
    public class LeanGameObjectPool : MonoBehaviour
    {
        public GameObject Prefab;
        public int Preload;
        public int Capacity;
        public bool Recycle;

        class Delay
        {
            public GameObject Clone;
            public float Life;
        }

        internal static readonly List<LeanGameObjectPool> Instances = new List<LeanGameObjectPool>();

        readonly List<GameObject> spawnedClones = new List<GameObject>();
        readonly List<GameObject> despawnedClones = new List<GameObject>();
        readonly List<Delay> delays = new List<Delay>();

        public int Spawned
        {
            get
            {
                spawnedClones.RemoveAll(c => c == null);
                return spawnedClones.Count;
            }
        }

        public int Despawned
        {
            get
            {
                despawnedClones.RemoveAll(c => c == null);
                return despawnedClones.Count;
            }
        }

        public int Total { get { return Spawned + Despawned; } }

        void Awake()
        {
            Instances.Add(this);
            if (Prefab != null) PreloadAll();
        }

        void OnDestroy()
        {
            Instances.Remove(this);
        }

        /// <summary>
        /// A pool that the scene held keeps its prefab there; when that prefab is not here, the pool
        /// uses the missing-prefab placeholder named after the pool (as Resources gives for missing art).
        /// </summary>
        bool HasPrefab()
        {
            if (Prefab == null) Prefab = Resources.Load<GameObject>(name.Replace("(Clone)", string.Empty).Trim());
            return Prefab != null;
        }

        /// <summary>Makes despawned copies until the pool holds Preload of them.</summary>
        public void PreloadAll()
        {
            if (!HasPrefab()) return;
            while (Total < Preload)
            {
                var clone = CreateClone();
                clone.SetActive(false);
                clone.transform.SetParent(transform, false);
                despawnedClones.Add(clone);
            }
        }

        GameObject CreateClone()
        {
            var clone = Instantiate(Prefab);
            clone.name = Prefab.name + " " + (Total + 1);
            return clone;
        }

        /// <summary>Position and rotation are local to the parent (world when there is none).</summary>
        public GameObject Spawn(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (!HasPrefab()) return null;
            GameObject clone = null;
            while (clone == null && despawnedClones.Count > 0)
            {
                clone = despawnedClones[despawnedClones.Count - 1];
                despawnedClones.RemoveAt(despawnedClones.Count - 1);
            }
            if (clone == null)
            {
                if (Capacity > 0 && Total >= Capacity)
                {
                    if (!Recycle || Spawned == 0) return null;
                    clone = spawnedClones[0];
                    spawnedClones.RemoveAt(0);
                    clone.SetActive(false);
                }
                else
                {
                    clone = CreateClone();
                }
            }
            var t = clone.transform;
            t.SetParent(parent, false);
            t.localPosition = position;
            t.localRotation = rotation;
            spawnedClones.Add(clone);
            clone.SetActive(true);
            clone.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
            return clone;
        }

        public void Despawn(GameObject clone, float t = 0f)
        {
            if (clone == null) return;
            if (t > 0f)
            {
                delays.Add(new Delay { Clone = clone, Life = t });
                return;
            }
            delays.RemoveAll(d => d.Clone == clone);
            if (!spawnedClones.Remove(clone))
            {
                Debug.LogWarning("LeanGameObjectPool " + name + ": " + clone.name + " was not spawned from this pool (or is already despawned)");
                return;
            }
            clone.SendMessage("OnDespawn", SendMessageOptions.DontRequireReceiver);
            clone.SetActive(false);
            clone.transform.SetParent(transform, false);
            despawnedClones.Add(clone);
        }

        public void DespawnAll()
        {
            delays.Clear();
            foreach (var clone in spawnedClones.ToArray()) Despawn(clone);
        }

        /// <summary>Carries out every pending delayed despawn now.</summary>
        public void RemoveAllDelay()
        {
            var pending = delays.ToArray();
            delays.Clear();
            foreach (var d in pending)
                if (d.Clone != null && spawnedClones.Contains(d.Clone)) Despawn(d.Clone);
        }

        void Update()
        {
            if (delays.Count == 0) return;
            var due = new List<Delay>();
            foreach (var d in delays)
            {
                d.Life -= Time.deltaTime;
                if (d.Life <= 0f) due.Add(d);
            }
            foreach (var d in due)
            {
                delays.Remove(d);
                if (d.Clone != null && spawnedClones.Contains(d.Clone)) Despawn(d.Clone);
            }
        }
    }

    /// <summary>Spawns through a pool found (or made) for the prefab; despawns through the pool the clone came from.</summary>
    public static class LeanPool
    {
        static readonly Dictionary<GameObject, LeanGameObjectPool> links = new Dictionary<GameObject, LeanGameObjectPool>();

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (prefab == null)
            {
                Debug.LogWarning("LeanPool: cannot spawn a null prefab");
                return null;
            }
            var pool = LeanGameObjectPool.Instances.Find(p => p != null && p.Prefab == prefab);
            if (pool == null)
            {
                pool = new GameObject("LeanPool (" + prefab.name + ")").AddComponent<LeanGameObjectPool>();
                pool.Prefab = prefab;
            }
            var clone = pool.Spawn(position, rotation, parent);
            if (clone != null) links[clone] = pool;
            return clone;
        }

        public static void Despawn(GameObject clone, float delay = 0f)
        {
            if (clone == null) return;
            LeanGameObjectPool pool;
            if (links.TryGetValue(clone, out pool) && pool != null)
            {
                pool.Despawn(clone, delay);
                return;
            }
            links.Remove(clone);
            Debug.LogWarning("LeanPool: " + clone.name + " was not spawned from a pool; destroying it");
            Object.Destroy(clone, delay);
        }
    }

    /// <summary>A stack of spare plain objects of one type.</summary>
    public static class LeanClassPool<T> where T : class
    {
        static readonly List<T> cache = new List<T>();

        /// <summary>A despawned instance, or null when there is none.</summary>
        public static T Spawn()
        {
            if (cache.Count == 0) return null;
            var item = cache[cache.Count - 1];
            cache.RemoveAt(cache.Count - 1);
            return item;
        }

        public static void Despawn(T instance)
        {
            if (instance != null) cache.Add(instance);
        }
    }
}

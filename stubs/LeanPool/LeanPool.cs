// Stands in for Lean Pool (Carlos Wilkes, namespace Lean): a GameObject pool reusing despawned clones. Called members only.
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
	public class LeanPool : MonoBehaviour
	{
		class Delayed { public GameObject Clone; public float Life; }

		// The pool each live or cached clone belongs to.
		static readonly Dictionary<GameObject, LeanPool> AllLinks = new Dictionary<GameObject, LeanPool>(ReferenceEqualityComparer.Instance);

		static readonly List<LeanPool> AllPools = new List<LeanPool>();

		public GameObject Prefab;

		public int Preload;

		// 0 = no limit; when reached, FastSpawn returns null.
		public int Capacity;

		readonly List<GameObject> cache = new List<GameObject>();
		readonly List<Delayed> delayed = new List<Delayed>();
		int total;

		public int Total { get { return total; } }

		public int Cached { get { return cache.Count; } }

		public static GameObject Spawn(GameObject prefab)
		{
			return Spawn(prefab, Vector3.zero, Quaternion.identity, null);
		}

		public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
		{
			if (prefab == null)
			{
				Debug.LogError("Attempting to spawn a null prefab");
				return null;
			}
			LeanPool pool = null;
			foreach (var p in AllPools)
				if (p != null && p.Prefab == prefab)
					pool = p;
			if (pool == null)
			{
				pool = new GameObject(prefab.name + " Pool").AddComponent<LeanPool>();
				pool.Prefab = prefab;
			}
			return pool.FastSpawn(position, rotation, parent);
		}

		// A clone no pool knows of is destroyed.
		public static void Despawn(GameObject clone, float delay = 0f)
		{
			if (clone == null)
				return;
			LeanPool pool;
			if (AllLinks.TryGetValue(clone, out pool) && pool != null)
				pool.FastDespawn(clone, delay);
			else
				Destroy(clone, delay);
		}

		public GameObject FastSpawn(Vector3 position, Quaternion rotation, Transform parent = null)
		{
			if (Prefab == null)
			{
				Debug.LogError("Attempting to spawn from an empty pool");
				return null;
			}
			GameObject clone = null;
			while (cache.Count > 0 && clone == null)
			{
				clone = cache[cache.Count - 1];
				cache.RemoveAt(cache.Count - 1);
			}
			if (clone != null)
			{
				clone.transform.SetParent(parent, false);
				clone.transform.position = position;
				clone.transform.rotation = rotation;
				clone.SetActive(true);
			}
			else
			{
				if (Capacity > 0 && total >= Capacity)
					return null;
				clone = NewClone(position, rotation, parent);
			}
			// This stub always notifies through SendMessage on the clone alone, whereas Lean Pool
			// lets each pool choose how clones are told of spawning.
			clone.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
			return clone;
		}

		// Sends OnDespawn, deactivates the clone and keeps it under the pool for reuse; a delay waits on the frame loop.
		public void FastDespawn(GameObject clone, float delay = 0f)
		{
			if (clone == null)
				return;
			if (delay > 0f)
			{
				if (!delayed.Exists(d => d.Clone == clone))
					delayed.Add(new Delayed { Clone = clone, Life = delay });
				return;
			}
			delayed.RemoveAll(d => d.Clone == clone);
			if (cache.Contains(clone))
				return;
			clone.SendMessage("OnDespawn", SendMessageOptions.DontRequireReceiver);
			clone.SetActive(false);
			clone.transform.SetParent(transform, false);
			cache.Add(clone);
		}

		protected virtual void OnEnable()
		{
			AllPools.Add(this);
		}

		protected virtual void OnDisable()
		{
			AllPools.Remove(this);
		}

		protected virtual void Awake()
		{
			UpdatePreload();
		}

		// Fields set right after AddComponent are seen here, before the first frame.
		protected virtual void Start()
		{
			UpdatePreload();
		}

		protected virtual void Update()
		{
			for (int i = delayed.Count - 1; i >= 0; i--)
			{
				if (i >= delayed.Count)
					continue;
				var d = delayed[i];
				d.Life -= Time.deltaTime;
				if (d.Life <= 0f)
				{
					delayed.Remove(d);
					FastDespawn(d.Clone, 0f);
				}
			}
		}

		protected virtual void OnDestroy()
		{
			foreach (var clone in new List<GameObject>(AllLinks.Keys))
				if (ReferenceEquals(AllLinks[clone], this))
					AllLinks.Remove(clone);
		}

		void UpdatePreload()
		{
			if (Prefab == null)
				return;
			while (total < Preload)
			{
				var clone = NewClone(Vector3.zero, Quaternion.identity, transform);
				clone.SetActive(false);
				cache.Add(clone);
			}
		}

		GameObject NewClone(Vector3 position, Quaternion rotation, Transform parent)
		{
			total++;
			var clone = Instantiate(Prefab, position, rotation, parent);
			clone.name = Prefab.name + " " + total;
			AllLinks[clone] = this;
			return clone;
		}
	}
}

// Stand-in for the game's pool library (PoolManager / SpawnPool): each pool clones its one prefab and reuses despawned clones.
using System.Collections.Generic;
using UnityEngine;

public class SpawnPool : MonoBehaviour
{
	public GameObject prefab;
	public int m_PreloadAmount;
	protected List<GameObject> m_Active = new List<GameObject>();
	protected List<GameObject> m_Despawned = new List<GameObject>();
	protected List<GameObject> m_DelayedObjs = new List<GameObject>();
	protected List<float> m_DelayedTimes = new List<float>();

	public int ActiveCount
	{
		get
		{
			m_Active.RemoveAll(go => go == null);
			return m_Active.Count;
		}
	}

	void Awake()
	{
		PoolManager.Pools.Add(this);
	}

	void Start()
	{
		while (m_Active.Count + m_Despawned.Count < m_PreloadAmount)
		{
			GameObject go = Create();
			go.SetActiveRecursively(false);
			m_Despawned.Add(go);
		}
	}

	void Update()
	{
		for (int i = m_DelayedObjs.Count - 1; i >= 0; --i)
		{
			if (Time.time >= m_DelayedTimes[i])
			{
				GameObject go = m_DelayedObjs[i];
				m_DelayedObjs.RemoveAt(i);
				m_DelayedTimes.RemoveAt(i);
				Despawn(go);
			}
		}
	}

	// no prefab set: the pool's first child is the prefab (kept inactive)
	protected GameObject Create()
	{
		if (prefab == null && transform.childCount > 0)
		{
			prefab = transform.GetChild(0).gameObject;
			prefab.SetActiveRecursively(false);
		}
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.transform.parent = transform;
		return go;
	}

	public GameObject Spawn()
	{
		GameObject go = null;
		while (go == null && m_Despawned.Count > 0)
		{
			go = m_Despawned[m_Despawned.Count - 1];
			m_Despawned.RemoveAt(m_Despawned.Count - 1);
		}
		if (go == null)
		{
			go = Create();
		}
		go.transform.parent = transform;
		go.SetActiveRecursively(true);
		m_Active.Add(go);
		return go;
	}

	public T Spawn<T>() where T : Component
	{
		GameObject go = Spawn();
		T pComp = go.GetComponent<T>();
		return pComp != null ? pComp : go.GetComponentInChildren<T>();
	}

	public void Despawn(GameObject go)
	{
		int i = m_DelayedObjs.IndexOf(go);
		if (i >= 0)
		{
			m_DelayedObjs.RemoveAt(i);
			m_DelayedTimes.RemoveAt(i);
		}
		if (go != null && m_Active.Remove(go))
		{
			go.SetActiveRecursively(false);
			m_Despawned.Add(go);
		}
	}

	public void Despawn(GameObject go, float fDelay)
	{
		m_DelayedObjs.Add(go);
		m_DelayedTimes.Add(Time.time + fDelay);
	}

	public void DespawnAll()
	{
		foreach (GameObject go in m_Active.ToArray())
		{
			Despawn(go);
		}
		m_Active.Clear();
	}

	// every clone despawned and back under the pool
	public void Reset()
	{
		DespawnAll();
		foreach (GameObject go in m_Despawned)
		{
			ResetParent(go);
		}
	}

	// destroys every clone
	public void Clear()
	{
		m_Active.AddRange(m_Despawned);
		foreach (GameObject go in m_Active)
		{
			if (go != null)
			{
				Destroy(go);
			}
		}
		m_Active.Clear();
		m_Despawned.Clear();
		m_DelayedObjs.Clear();
		m_DelayedTimes.Clear();
	}

	public void ClearExcess()
	{
		ClearExcess(true);
	}

	// destroys the despawned clones, keeping m_PreloadAmount of them if bKeepPreloaded
	public void ClearExcess(bool bKeepPreloaded)
	{
		m_Despawned.RemoveAll(go => go == null);
		int iKeep = bKeepPreloaded ? System.Math.Max(0, m_PreloadAmount - ActiveCount) : 0;
		while (m_Despawned.Count > iKeep)
		{
			Destroy(m_Despawned[m_Despawned.Count - 1]);
			m_Despawned.RemoveAt(m_Despawned.Count - 1);
		}
	}

	public void ResetParent(GameObject go)
	{
		if (go != null)
		{
			go.transform.parent = transform;
		}
	}
}

// PoolManager.Pools: the pools by their object's name
public class SpawnPoolsDict
{
	protected Dictionary<string, SpawnPool> m_Pools = new Dictionary<string, SpawnPool>();

	internal void Add(SpawnPool pool)
	{
		m_Pools[pool.gameObject.name] = pool;
	}

	public SpawnPool this[string poolName]
	{
		get
		{
			SpawnPool pool;
			if (!TryGetValue(poolName, out pool))
			{
				throw new KeyNotFoundException("No pool named " + poolName);
			}
			return pool;
		}
	}

	public bool TryGetValue(string poolName, out SpawnPool pool)
	{
		if (!m_Pools.TryGetValue(poolName, out pool) || pool == null)
		{
			pool = null;
			return false;
		}
		return true;
	}

	public SpawnPool GetPool(string poolName)
	{
		SpawnPool pool;
		TryGetValue(poolName, out pool);
		return pool;
	}

	public T GetPool<T>(string poolName) where T : SpawnPool
	{
		return GetPool(poolName) as T;
	}
}

public static class PoolManager
{
	public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

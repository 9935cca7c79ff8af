using System.Collections.Generic;
using UnityEngine;

// 对象池：按预制体缓存实例，Spawn 取出激活，Unspawn 隐藏放回
public static class ObjectPoolManager
{
	static readonly Dictionary<GameObject, List<GameObject>> sPools = new Dictionary<GameObject, List<GameObject>>();
	static readonly Dictionary<GameObject, GameObject> sPrefabOf = new Dictionary<GameObject, GameObject>();

	static List<GameObject> GetPool(GameObject prefab)
	{
		List<GameObject> pool;
		if (!sPools.TryGetValue(prefab, out pool))
		{
			pool = new List<GameObject>();
			sPools.Add(prefab, pool);
		}
		return pool;
	}

	static GameObject Create(GameObject prefab, List<GameObject> pool)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		pool.Add(go);
		sPrefabOf[go] = prefab;
		return go;
	}

	// 预先创建 count 个隐藏的实例
	public static void New(GameObject prefab, int count)
	{
		if (prefab == null)
			return;
		List<GameObject> pool = GetPool(prefab);
		for (int i = 0; i < count; ++i)
		{
			Create(prefab, pool).SetActive(false);
		}
	}

	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		List<GameObject> pool = GetPool(prefab);
		GameObject go = null;
		for (int i = pool.Count - 1; i >= 0; --i)
		{
			if (pool[i] == null)
			{
				pool.RemoveAt(i);	// 已被销毁
				continue;
			}
			if (!pool[i].activeSelf)
			{
				go = pool[i];
				break;
			}
		}
		if (go == null)
		{
			go = Create(prefab, pool);
		}
		go.transform.position = position;
		go.transform.rotation = rotation;
		go.SetActive(true);
		return go;
	}

	public static void Unspawn(GameObject go)
	{
		if (go == null)
			return;
		if (sPrefabOf.ContainsKey(go))
		{
			go.SetActive(false);
		}
		else
		{
			Object.Destroy(go);
		}
	}

	public static void ClearAll()
	{
		foreach (List<GameObject> pool in sPools.Values)
		{
			foreach (GameObject go in pool)
			{
				if (go != null)
					Object.Destroy(go);
			}
		}
		sPools.Clear();
		sPrefabOf.Clear();
	}
}

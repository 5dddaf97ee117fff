using System.Collections.Generic;
using UnityEngine;

/*
Reuses copies of prefabs: Destroy deactivates a copy into its prefab's pool, Instantiate takes one back out
(re-activated, so its OnEnable runs again) before it makes a new one.
*/
public static class Pool
{
	static Dictionary<Transform, List<GameObject>> pools = new Dictionary<Transform, List<GameObject>>();
	static Dictionary<GameObject, Transform> prefabOf = new Dictionary<GameObject, Transform>();

	public static Transform Instantiate(Transform prefab, Vector3 position, Quaternion rotation)
	{
		List<GameObject> pool;
		if (pools.TryGetValue(prefab, out pool))
		{
			while (pool.Count > 0)
			{
				GameObject go = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
				if (go == null)
				{
					// destroyed while pooled (a level load)
					prefabOf.Remove(go);
					continue;
				}
				go.transform.position = position;
				go.transform.rotation = rotation;
				go.SetActive(true);
				return go.transform;
			}
		}
		Transform t = (Transform)Object.Instantiate(prefab, position, rotation);
		prefabOf[t.gameObject] = prefab;
		return t;
	}

	public static void Destroy(GameObject go, Transform prefab)
	{
		go.SetActive(false);
		prefabOf[go] = prefab;
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new List<GameObject>();
			pools[prefab] = pool;
		}
		if (!pool.Contains(go))
		{
			pool.Add(go);
		}
	}

	public static void Destroy(GameObject go)
	{
		Transform prefab;
		if (prefabOf.TryGetValue(go, out prefab))
		{
			Destroy(go, prefab);
		}
		else
		{
			Object.Destroy(go);
		}
	}
}

/*
 * One pool of Spawner: cacheSize inactive copies of prefab, made by Initialize, handed out one by one
 * by GetNextObjectInCache (a free one, or the oldest when all are in use).
 */
using UnityEngine;

[System.Serializable]
public class ObjectCache
{
	public GameObject prefab;
	public int cacheSize = 10;

	public virtual void Initialize()
	{
	}

	public virtual GameObject GetNextObjectInCache()
	{
		return null;
	}
}

/*
 * One pool of Spawner: cacheSize inactive copies of prefab, made by Initialize, handed out one by one
 * by GetNextObjectInCache (a free one, or the oldest when all are in use). A copy that was destroyed
 * outside the pool is replaced by a new one.
 */
using UnityEngine;

[System.Serializable]
public class ObjectCache
{
	public GameObject prefab;
	public int cacheSize = 10;

	private GameObject[] objects;
	private int cacheIndex = 0;							//the copy handed out longest ago

	public virtual void Initialize()
	{
		objects = new GameObject[cacheSize];
		for (int i = 0; i < cacheSize; i++)
		{
			objects[i] = NewObject();
		}
	}

	public virtual GameObject GetNextObjectInCache()
	{
		int index = cacheIndex;
		for (int i = 0; i < cacheSize; i++)
		{
			int next = (cacheIndex + i) % cacheSize;
			if (objects[next] == null)
			{
				objects[next] = NewObject();
			}
			if (!objects[next].activeSelf)
			{
				index = next;
				break;
			}
		}
		//all in use: the oldest is taken back, so it is enabled afresh when Spawner hands it out
		GameObject obj = objects[index];
		obj.SetActive(false);
		objects[index] = objects[cacheIndex];
		objects[cacheIndex] = obj;
		cacheIndex = (cacheIndex + 1) % cacheSize;
		return obj;
	}

	private GameObject NewObject()
	{
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		obj.SetActive(false);
		return obj;
	}
}

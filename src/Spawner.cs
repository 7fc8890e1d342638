/*
 * Hands out prefab instances, reusing objects from ObjectCache pools when a cache matches the
 * prefab and instantiating a new copy otherwise. Awake registers the single static instance,
 * initializes every cache and sizes the hashtable to the sum of the cache sizes, so it must run
 * before Spawn or Destroy for pooling to work. Spawn marks each pooled object true in the
 * hashtable. Destroy deactivates any key it finds there and marks it false, and it destroys
 * everything else normally.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Spawner : MonoBehaviour
{
    [NonSerialized]
    public static Spawner spawner = null;
    public ObjectCache[] caches;
    // This tracks every cached object handed out by Spawner.Spawn(),
    // mapped to whether it is currently in use.
    public Hashtable activeCachedObjects;

    public void Awake()
    {
        spawner = this;
        int containerSize = 0;
        for (int i = 0; i < caches.Length; i++)
        {
            caches[i].Initialize();
            containerSize += caches[i].cacheSize;
        }
        activeCachedObjects = new Hashtable(containerSize);
    }

    /**
     * Creates an instance of this prefab as part of this caching system.
     * Cached objects in this spawner are assumed to already be set up correctly.
     */
    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        ObjectCache cache = null;
        if (spawner)
        {
            for (int i = 0; i < spawner.caches.Length; i++)
            {
                if (spawner.caches[i].prefab == prefab)
                    cache = spawner.caches[i];
            }
        }

        if (cache == null)
        {
            return Instantiate(prefab, position, rotation) as GameObject;
        }
        else
        {
            GameObject go = cache.GetNextObjectInCache();

            go.transform.position = position;
            go.transform.rotation = rotation;
            go.SetActive(true);

            // Keys stay in the table after despawning, so later Destroy calls still recognize the
            // object as pooled.
            spawner.activeCachedObjects[go] = true;
            return go;
        }
    }

    /**
     * Deletes this spawned object, or marks it as unused if it's a cached object.
     */
    public static void Destroy(GameObject objectToDestroy)
    {
        // Make sure object is in the hashtable.
        if (spawner && spawner.activeCachedObjects.ContainsKey(objectToDestroy))
        {
            objectToDestroy.SetActive(false);
            spawner.activeCachedObjects[objectToDestroy] = false;
        }
        else
        {
            UnityEngine.Object.Destroy(objectToDestroy);
        }
    }
}

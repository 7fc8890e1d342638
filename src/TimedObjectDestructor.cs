/*
 * Removes its object timeOut seconds after it becomes enabled, and can first spawn an effect with
 * a random rotation around the vertical axis. Removal goes through Spawner, so pooled objects are
 * deactivated rather than destroyed, and OnDisable cancels the pending call so a reused object
 * starts a fresh timer.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Timed Object Destructor")]
public class TimedObjectDestructor : MonoBehaviour
{
    public float timeOut;
    public bool detachChildren;
    public bool isProjector;
    public GameObject effect;
    public Transform effectOrigin;

    public TimedObjectDestructor()
    {
        timeOut = 60.0f;
    }

    public void OnEnable()
    {
        Invoke("DestroyNow", timeOut);
    }

    public void Start()
    {
        CancelInvoke("DestroyNow");
        Invoke("DestroyNow", timeOut);
    }

    public void OnDisable()
    {
        CancelInvoke();
    }

    public void DestroyNow()
    {
        if (effect != null && effectOrigin != null)
        {
            Spawner.Spawn(effect, effectOrigin.position,
                Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), Vector3.up));
        }
        if (detachChildren)
        {
            transform.DetachChildren();
        }
        if (isProjector)
        {
            GameStatus.projectors--;
        }
        Spawner.Destroy(gameObject);
    }
}

/// <summary>
/// Spawns one blood pool under a ragdoll body once that body has come to rest. It then grows the
/// pool's projector toward finalSize while the body stays still. Update watches the rigidbody's
/// speed and starts Drop. Drop waits, then raycasts down and spawns the pool. From that point the
/// shared flags used and moved control growth: any movement after the pool spawns stops further
/// growth for good.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Misc/Blood Pool")]
public class BloodPool : UnityEngine.MonoBehaviour
{
    public BloodPool() {
        delay = 2;
        bleedingTime = 10;
        finalSize = 1;
        raycastDistance = 50;
    }

    public UnityEngine.Transform bloodPoolPrefab;
    public UnityEngine.Rigidbody bloodPoolOrigin;
    public float delay;
    public float bleedingTime;
    public float finalSize;
    public float raycastDistance;
    public UnityEngine.LayerMask raycastLayerMask;
    UnityEngine.Projector projector;
    bool used;
    bool moved;
    float bVelocity;

    public virtual void Update()
    {
        if (bloodPoolOrigin != null)
        {
            // Speeds at or below 0.14 count as resting. Above that, control falls through to the
            // moved check below.
            if (bloodPoolOrigin.velocity.magnitude <= 0.14f)
            {
                if (!used)
                {
                    // A new Drop coroutine starts on every resting frame until one of them sets
                    // used. The used check after the delay in Drop lets only the first to finish
                    // spawn a pool.
                    StartCoroutine(Drop());
                }
                else if ((projector != null) && !moved)
                {
                    // SmoothDamp with bleedingTime as its smoothing time eases the projector size
                    // toward finalSize. bVelocity carries the damping state from frame to frame.
                    projector.orthographicSize = UnityEngine.Mathf.SmoothDamp(projector.orthographicSize, finalSize, ref bVelocity, bleedingTime);
                }
                return;
            }
        }
        // This point is reached when the origin is moving or missing. Once a pool exists, growth
        // then stops for good.
        if (used)
        {
            moved = true;
        }
    }

    public virtual System.Collections.IEnumerator Drop()
    {
        UnityEngine.Vector3 dropPosition;
        UnityEngine.Quaternion dropRotation;
        UnityEngine.Transform droppedPool;
        UnityEngine.RaycastHit hit;

        yield return new UnityEngine.WaitForSeconds(delay);
        // Drop also gives up when projectors are turned off globally, and no pool is spawned in
        // that case.
        if (used || (!GameStatus.projectorsAllowed))
        {
            yield break;
        }
        dropPosition = bloodPoolOrigin.gameObject.transform.position;
        // The fallback rotation points the projector straight down. It is used when nothing is hit
        // within raycastDistance.
        dropRotation = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.forward, -UnityEngine.Vector3.up);
        droppedPool = null;
        if (UnityEngine.Physics.Raycast(dropPosition, -UnityEngine.Vector3.up, out hit, raycastDistance, raycastLayerMask.value))
        {
            // On a hit, the projector faces into the surface along the reversed normal, so sloped
            // ground gets a matching pool.
            UnityEngine.Quaternion rotation = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.forward, -hit.normal);
            droppedPool = Spawner.Spawn(bloodPoolPrefab.gameObject, hit.point, rotation).GetComponent<UnityEngine.Transform>();
        }
        else
        {
            droppedPool = Spawner.Spawn(bloodPoolPrefab.gameObject, dropPosition, dropRotation).GetComponent<UnityEngine.Transform>();
        }
        // A random spin around the projection axis keeps repeated pools from looking identical.
        droppedPool.Rotate(UnityEngine.Vector3.forward, UnityEngine.Random.Range(0, 360));
        projector = droppedPool.gameObject.GetComponentInChildren<UnityEngine.Projector>();
        // A shared counter of spawned projectors is incremented once for each pool placed.
        GameStatus.projectors++;
        used = true;
    }
}

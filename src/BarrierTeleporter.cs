/// <summary>
/// When the character controller hits a tagged object that has no rigidbody, the character is moved
/// over and through it. The controller stays disabled for one second, and EnableController turns it
/// back on.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Misc/Barrier Teleporter")]
public class BarrierTeleporter : UnityEngine.MonoBehaviour
{
    public BarrierTeleporter() {
        barrierTag = "Barrier";
        teleportDistance = 1.5f;
        teleportHeight = 1.5f;
    }

    public string barrierTag;
    public float teleportDistance;
    public float teleportHeight;
    UnityEngine.CharacterController c;

    public virtual void OnControllerColliderHit(UnityEngine.ControllerColliderHit hit)
    {
        if (hit.gameObject.CompareTag(barrierTag) && (hit.rigidbody == null))
        {
            c = this.GetComponent<UnityEngine.CharacterController>();
            // The controller is cached in c so that EnableController can reach it. Collisions and
            // the controller are both turned off here, and both stay off until the one-second
            // Invoke below runs.
            c.detectCollisions = false;
            c.enabled = false;
            // Subtracting the normal moves the character away from the side it touched. For
            // example, at the origin with a hit normal of (1,0,0) and the defaults, the new
            // position is (-1.5, 1.5, 0).
            this.transform.position = this.transform.position + (UnityEngine.Vector3.up * teleportHeight) - (hit.normal * teleportDistance);
            Invoke("EnableController", 1);
        }
    }

    public virtual void EnableController()
    {
        c.enabled = true;
        c.detectCollisions = true;
    }
}

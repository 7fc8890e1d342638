/// <summary>
/// Destroys through Spawner any collider tagged tagToDestroy that enters this object's trigger. A
/// rigidbody is required, and it is made kinematic by default.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Misc/Destroy On Trigger Enter by Tag")]
[UnityEngine.RequireComponent(typeof(UnityEngine.Rigidbody))]
public class DestroyOnTriggerEnterByTag : UnityEngine.MonoBehaviour
{
    public DestroyOnTriggerEnterByTag() {
        tagToDestroy = "Thing";
    }

    public string tagToDestroy;

    public virtual void OnTriggerEnter(UnityEngine.Collider col)
    {
        if (col.CompareTag(tagToDestroy))
        {
            Spawner.Destroy(col.gameObject);
        }
    }

    /// <summary>
    /// Reset runs when the component is added or reset in the editor. Making the rigidbody
    /// kinematic keeps it out of physics simulation while it still takes part in trigger events.
    /// </summary>
    public virtual void Reset()
    {
        if (this.rigidbody != null)
        {
            this.rigidbody.isKinematic = true;
        }
    }
}

/// <summary>
/// Turns objectToDeactivate on or off depending on the current camera's distance from it. CheckLOD
/// runs every updateInterval seconds from OnEnable, and OnDisable cancels the timer. With
/// checkOnEnable set, the first check waits until a camera exists and no level is loading. Without
/// it, the object starts hidden until the first timed check.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Misc/Deactivate On Distance")]
public class DeactivateOnDistance : UnityEngine.MonoBehaviour
{
    public DeactivateOnDistance() {
        activeDistance = 100;
        updateInterval = 1;
    }

    public UnityEngine.GameObject objectToDeactivate;
    public float activeDistance;
    public float updateInterval;
    public bool checkOnEnable;

    public virtual void OnEnable()
    {
        if(checkOnEnable) {
            StartCoroutine(CheckOnEnable());
        }
        else { 
            // The object is hidden right away, so it stays off until the first CheckLOD call
            // decides.
            objectToDeactivate.SetActive(false);
        }
        // The random first delay, between 0 and updateInterval, spreads the checks of many
        // instances across frames.
        InvokeRepeating("CheckLOD", UnityEngine.Random.Range(0, updateInterval), updateInterval);
    }

    public virtual System.Collections.IEnumerator CheckOnEnable()
    {
        // Yielding a bool makes Unity wait one frame, so each loop polls once per frame until its
        // condition clears.
        while (LevelStatus.currCamera == null)
        {
            yield return LevelStatus.currCamera != null;
        }
        while (UnityEngine.Application.isLoadingLevel)
        {
            yield return !UnityEngine.Application.isLoadingLevel;
        }
        CheckLOD();
    }

    public virtual void CheckLOD()
    {
        float dist;

        // If the target is gone, this component disables itself, and its OnDisable then cancels
        // the repeating check.
        if (objectToDeactivate == null)
        {
            this.enabled = false;
            return;
        }
        if (LevelStatus.currCamera == null)
        {
            return;
        }
        dist = UnityEngine.Vector3.Distance(objectToDeactivate.transform.position, LevelStatus.currCamera.position);
        // The comparison is strict. With activeDistance 100, a distance of 99.9 keeps the object
        // active and a distance of exactly 100 turns it off.
        objectToDeactivate.SetActive(dist < activeDistance);
    }

    public virtual void OnDisable()
    {
        CancelInvoke();
    }

    public virtual void OnDrawGizmosSelected()
    {
        if (objectToDeactivate != null)
        {
            UnityEngine.Gizmos.color = UnityEngine.Color.yellow;
            UnityEngine.Gizmos.DrawWireSphere(objectToDeactivate.transform.position, activeDistance);
        }
    }
}

/// <summary>
/// Swings a left and a right door around their local z axes, in opposite directions, by
/// rotateAngle. RotateDoors animates one door over rotateTime and plays the open or close sound.
/// Opening is driven by the Player entering and leaving the trigger when useTrigger is set, by
/// calls to OpenDoors, CloseDoors or Detonate, or at Start in endless mode. The starting rotations
/// are captured in Start, so the doors must not be opened before Start runs.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Misc/Doors")]
public class Doors : UnityEngine.MonoBehaviour
{
    public Doors() {
        rotateAngle = 120;
        rotateTime = 1;
        origRotL = UnityEngine.Vector3.zero;
        origRotR = UnityEngine.Vector3.zero;
        closed = true;
    }

    public UnityEngine.Transform doorL;
    public UnityEngine.Transform doorR;
    public float rotateAngle;
    public float rotateTime;
    public UnityEngine.AudioClip openSound;
    public UnityEngine.AudioClip closeSound;
    public bool useTrigger;
    public bool openInEndlessMode;
    UnityEngine.Vector3 origRotL;
    UnityEngine.Vector3 origRotR;
    bool closed;

    public virtual void Start()
    {
        if (doorL != null)
        {
            origRotL = doorL.localEulerAngles;
        }
        if (doorR != null)
        {
            origRotR = doorR.localEulerAngles;
        }
        // The original angles are recorded first, so opening here swings the doors relative to
        // their placed rotation.
        if (openInEndlessMode && LevelStatus.gameStatus.endless)
        {
            OpenDoors();
        }
    }

    public virtual void OnTriggerEnter(UnityEngine.Collider col)
    {
        if (!useTrigger)
        {
            return;
        }
        if (col.GetComponent<Player>() != null)
        {
            OpenDoors();
        }
    }

    public virtual void OnTriggerExit(UnityEngine.Collider col)
    {
        if (!useTrigger)
        {
            return;
        }
        if (col.GetComponent<Player>() != null)
        {
            CloseDoors();
        }
    }

    public virtual void OpenDoors()
    {
        // Without the trigger, a call to open is ignored unless the doors are closed. With the
        // trigger, each call restarts the swing.
        if (!useTrigger && !closed)
        {
            return;
        }
        // Stopping every running swing first means only the new coroutines move the doors, even
        // when the doors are reversed halfway through.
        StopAllCoroutines();
        if (doorL != null)
        {
            // The left door turns by +rotateAngle and the right door by -rotateAngle, so the two
            // swing apart.
            StartCoroutine(RotateDoors(doorL, origRotL.z + rotateAngle));
        }
        if (doorR != null)
        {
            StartCoroutine(RotateDoors(doorR, origRotR.z - rotateAngle));
        }
    }

    public virtual void CloseDoors()
    {
        if (!useTrigger && closed)
        {
            return;
        }
        StopAllCoroutines();
        if (doorL != null)
        {
            StartCoroutine(RotateDoors(doorL, origRotL.z));
        }
        if (doorR != null)
        {
            StartCoroutine(RotateDoors(doorR, origRotR.z));
        }
    }

    public virtual System.Collections.IEnumerator RotateDoors(UnityEngine.Transform t, float goalValue)
    {
        float startTime;
        float startValue;

        startTime = UnityEngine.Time.time;
        // Starting from the current angle lets a reversed swing continue from where the door
        // stands instead of jumping.
        startValue = t.localEulerAngles.z;
        if (this.audio)
        {
            // The closed flag changes only after a swing ends, so while it is still true the doors
            // are opening and the open sound is chosen.
            this.audio.clip = (closed ? openSound : closeSound);
            this.audio.Play();
        }
        while (UnityEngine.Time.time < (startTime + rotateTime))
        {
            // InverseLerp maps elapsed time to 0..1, and LerpAngle takes the shorter way around.
            // With rotateTime 1, at 0.5 s the door is halfway between startValue and goalValue.
            // Only z changes; x and y are kept from the original rotation.
            t.localEulerAngles = new UnityEngine.Vector3((t == doorL ? origRotL.x : origRotR.x), (t == doorL ? origRotL.y : origRotR.y), UnityEngine.Mathf.LerpAngle(startValue, goalValue, UnityEngine.Mathf.InverseLerp(startTime, startTime + rotateTime, UnityEngine.Time.time)));
            yield return null;
        }
        // The final angle is set exactly, because the last loop frame usually stops short of
        // goalValue.
        t.localEulerAngles = new UnityEngine.Vector3((t == doorL ? origRotL.x : origRotR.x), (t == doorL ? origRotL.y : origRotR.y), goalValue);
        // Each door writes closed when it finishes, so whichever door ends last decides the flag.
        closed = (t == doorL ? goalValue == origRotL.z : goalValue == origRotR.z);
    }

    /// <summary>
    /// Toggles the doors from their current state. Unlike OpenDoors and CloseDoors, it neither
    /// checks useTrigger nor stops running swings.
    /// </summary>
    public virtual void Detonate()
    {
        if (doorL != null)
        {
            StartCoroutine(RotateDoors(doorL, (closed ? origRotL.z + rotateAngle : origRotL.z)));
        }
        if (doorR != null)
        {
            StartCoroutine(RotateDoors(doorR, (closed ? origRotR.z - rotateAngle : origRotR.z)));
        }
    }
}

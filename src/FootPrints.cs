/// <summary>
/// Plays footstep sounds chosen by the surface under the character and leaves a limited run of
/// blood or water footprints after a trigger starts them. Steps come from OnFootStrike, or, in
/// alternative mode, from LegAnimator step counters polled in Update. PrintsTrigger arms the
/// footprint counters and syncs the step counters. FootPrint spawns one print for each counted step
/// until both feet use up their count. Start must run before Update, because it finds the
/// controller, leg components and foot transforms that Update and FootPrint use.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Misc/FootPrints")]
public class FootPrints : UnityEngine.MonoBehaviour
{
    public FootPrints() {
        minRunSpeed = 2;
        numberOfFootprints = 6;
        footprintLOffset = UnityEngine.Vector3.zero;
        footprintROffset = UnityEngine.Vector3.zero;
        distance = 0.5f;
        footVol = 1;
    }

    public UnityEngine.AudioSource footAudioSource;
    public UnityEngine.AudioSource runAudioSource;
    public bool alternative;
    public UnityEngine.AudioClip[] runSounds;
    public float minRunSpeed;
    public UnityEngine.AudioClip[] dirtSteps;
    public UnityEngine.AudioClip[] concreteSteps;
    public UnityEngine.AudioClip[] woodSteps;
    public UnityEngine.AudioClip[] metalSteps;
    public UnityEngine.LayerMask soundLayers;
    public int numberOfFootprints;
    public UnityEngine.GameObject bloodFootprintL;
    public UnityEngine.GameObject bloodFootprintR;
    public UnityEngine.GameObject waterFootprintL;
    public UnityEngine.GameObject waterFootprintR;
    public UnityEngine.Vector3 footprintLOffset;
    public UnityEngine.Vector3 footprintROffset;
    public UnityEngine.LayerMask footprintLayers;
    [UnityEngine.HideInInspector]
    public bool inWater;
    [UnityEngine.HideInInspector]
    public bool underWater;
    [UnityEngine.HideInInspector]
    public UnityEngine.Transform leftFoot;
    [UnityEngine.HideInInspector]
    public UnityEngine.Transform rightFoot;
    UnityEngine.CharacterController controller;
    LegController lc;
    LegAnimator la;
    float velocityMagnitude;
    float distance;
    /// <summary>
    /// numberL and numberR count the footprints each foot has left. FootPrint stops printing once
    /// both reach zero.
    /// </summary>
    int numberL;
    int numberR;
    /// <summary>
    /// The step numbers last handled for each leg. Update compares them with LegAnimator's counters
    /// to notice a new step.
    /// </summary>
    int stepNrL;
    int stepNrR;
    bool blood;
    bool water;
    /// <summary>
    /// The last surface tag seen below the character. It is kept when a later raycast misses.
    /// </summary>
    string cTag;
    float footVol;

    public virtual void OnEnable()
    {
        if (alternative)
        {
            StartCoroutine(PrintsTrigger("sounds"));
        }
    }

    public virtual void Start()
    {
        int i;

        controller = this.GetComponent<UnityEngine.CharacterController>();
        lc = this.GetComponent<LegController>();
        la = this.GetComponent<LegAnimator>();
        if (lc != null)
        {
            // Leg 0 is taken as the left foot and leg 1 as the right; any further legs are
            // ignored.
            for (i = 0; i < UnityScript.Lang.Extensions.get_length(lc.legs); i++)
            {
                if (i == 0)
                {
                    leftFoot = lc.legs[i].ankle;
                }
                if (i == 1)
                {
                    rightFoot = lc.legs[i].ankle;
                }
            }
        }
    }

    public virtual void Update()
    {
        velocityMagnitude = controller.velocity.magnitude;
        if (la == null)
        {
            return;
        }
        for (int i = 0; i < UnityScript.Lang.Extensions.get_length(la.legs); i++)
        {
            // A step is counted only when the animator's counter is exactly one ahead of the
            // stored one. The stored counter then advances by one, so a jump of two or more in one
            // frame stops matching.
            if ((i == 0) && (stepNrL == (la.legStates[i].stepNr - 1)))
            {
                if (alternative)
                {
                    PlaySounds();
                }
                if (numberL > 0)
                {
                    FootPrint(leftFoot);
                }
                stepNrL++;
            }
            if ((i == 1) && (stepNrR == (la.legStates[i].stepNr - 1)))
            {
                if (alternative)
                {
                    PlaySounds();
                }
                if (numberR > 0)
                {
                    FootPrint(rightFoot);
                }
                stepNrR++;
            }
        }
    }

    public virtual void OnFootStrike()
    {
        if (alternative)
        {
            return;
        }
        PlaySounds();
    }

    public virtual void PlaySounds()
    {
        if (!(velocityMagnitude >= 0.01f))
        {
            return;
        }
        // The volume grows with speed. At 2 units/s it is 0.1 + 0.6 = 0.7, and from 3 units/s it
        // reaches 1. Below 0.01 units/s nothing plays.
        footVol = UnityEngine.Mathf.Clamp01(0.1f + (velocityMagnitude * 0.3f));
        if ((footAudioSource != null) && !inWater && !underWater)
        {
            footAudioSource.PlayOneShot(GetAudio(), footVol * UnityEngine.AudioListener.volume);
        }
        // The run layer plays a random runSounds clip at full listener volume once speed reaches
        // minRunSpeed. Unlike footsteps, it also plays while in shallow water.
        if ((runAudioSource != null) && (UnityScript.Lang.Extensions.get_length(runSounds) != 0) && !(velocityMagnitude < minRunSpeed) && !underWater)
        {
            runAudioSource.PlayOneShot(runSounds[UnityEngine.Random.Range(0, UnityScript.Lang.Extensions.get_length(runSounds))], UnityEngine.AudioListener.volume);
        }
    }

    public virtual UnityEngine.AudioClip GetAudio()
    {
        UnityEngine.AudioClip clip = null;
        UnityEngine.RaycastHit rh;

        // The ray starts half a unit above the character's origin, so it still finds ground when
        // the origin sits on or slightly below the surface.
        if (UnityEngine.Physics.Raycast(this.transform.position + new UnityEngine.Vector3(0, 0.5f, 0), -UnityEngine.Vector3.up, out rh, float.PositiveInfinity, soundLayers))
        {
            cTag = rh.collider.tag;
        }
        // Tags are checked in order: Metal, Wood, Concrete, Dirt. Sand and any other tag use
        // dirtSteps. If dirtSteps is empty and no listed tag matches, the clip is null.
        if ((UnityScript.Lang.Extensions.get_length(metalSteps) != 0) && (cTag == "Metal"))
        {
            clip = metalSteps[UnityEngine.Random.Range(0, UnityScript.Lang.Extensions.get_length(metalSteps))];
        }
        else if ((UnityScript.Lang.Extensions.get_length(woodSteps) != 0) && (cTag == "Wood"))
        {
            clip = woodSteps[UnityEngine.Random.Range(0, UnityScript.Lang.Extensions.get_length(woodSteps))];
        }
        else if ((UnityScript.Lang.Extensions.get_length(concreteSteps) != 0) && (cTag == "Concrete"))
        {
            clip = concreteSteps[UnityEngine.Random.Range(0, UnityScript.Lang.Extensions.get_length(concreteSteps))];
        }
        else if ((UnityScript.Lang.Extensions.get_length(dirtSteps) != 0) && (cTag == "Dirt"))
        {
            clip = dirtSteps[UnityEngine.Random.Range(0, UnityScript.Lang.Extensions.get_length(dirtSteps))];
        }
        else if ((UnityScript.Lang.Extensions.get_length(dirtSteps) != 0) && (cTag == "Sand"))
        {
            clip = dirtSteps[UnityEngine.Random.Range(0, UnityScript.Lang.Extensions.get_length(dirtSteps))];
        }
        else if (UnityScript.Lang.Extensions.get_length(dirtSteps) != 0)
        {
            clip = dirtSteps[UnityEngine.Random.Range(0, UnityScript.Lang.Extensions.get_length(dirtSteps))];
        }
        return clip;
    }

    public virtual System.Collections.IEnumerator PrintsTrigger(string com)
    {
        int i;

        // In sound mode, yielding a bool waits one frame before the step counters are synced. The
        // footprint counts are not touched, and blood and water are turned off below.
        if (com == "sounds")
        {
            yield return UnityEngine.Time.timeSinceLevelLoad > 0;
        }
        else
        {
            // For blood or water, both feet are given numberOfFootprints prints. This branch never
            // yields, so the whole call finishes when the coroutine starts.
            numberL = numberOfFootprints;
            numberR = numberL;
        }
        if (la != null)
        {
            for (i = 0; i < UnityScript.Lang.Extensions.get_length(la.legs); i++)
            {
                if (i == 0)
                {
                    // Syncing to the current counters makes the next animator step the first one
                    // counted.
                    stepNrL = la.legStates[i].stepNr;
                }
                if (i == 1)
                {
                    stepNrR = la.legStates[i].stepNr;
                }
            }
        }
        blood = (com == "blood");
        water = (com == "water");
    }

    public virtual void FootPrint(UnityEngine.Transform from)
    {
        UnityEngine.Vector3 footPos;
        UnityEngine.RaycastHit hit;
        UnityEngine.Quaternion rotation;
        UnityEngine.Vector3 footDir;
        UnityEngine.GameObject footprint = null;
        float footErr;

        // Without an active blood or water mode, the call returns before the counters change, so
        // nothing is used up.
        if (!blood && !water)
        {
            return;
        }
        // While in or under water, or when a needed prefab is missing, the step leaves no print
        // and does not use up the count.
        if (inWater || underWater || (blood && ((bloodFootprintL == null) || (bloodFootprintR == null))) || (water && ((waterFootprintL == null) || (waterFootprintR == null))))
        {
            return;
        }
        footPos = (from == leftFoot ? leftFoot.position + footprintLOffset : rightFoot.position + footprintROffset);
        // A missed ray still uses up a print below, so steps taken over gaps or ledges count
        // against numberOfFootprints.
        if (UnityEngine.Physics.Raycast(footPos, -UnityEngine.Vector3.up, out hit, distance, footprintLayers.value))
        {
            // The print is first tilted so its up axis matches the surface normal.
            rotation = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.up, hit.normal);
            if (from == leftFoot)
            {
                footDir = leftFoot.TransformDirection(UnityEngine.Vector3.up);
            }
            else
            {
                footDir = rightFoot.TransformDirection(UnityEngine.Vector3.up);
            }
            if (blood)
            {
                footprint = Spawner.Spawn((from == leftFoot ? bloodFootprintL : bloodFootprintR), hit.point, rotation);
            }
            else if (water)
            {
                footprint = Spawner.Spawn((from == leftFoot ? waterFootprintL : waterFootprintR), hit.point, rotation);
            }
            // footErr is the unsigned angle between the print's forward and the foot's up
            // direction. The dot product with the print's right vector supplies the sign, and the
            // print is then turned by 180 ∓ footErr about its own up axis so it points along the
            // foot.
            footErr = UnityEngine.Vector3.Angle(footprint.transform.forward, footDir);
            if (UnityEngine.Vector3.Dot(footprint.transform.right.normalized, footDir.normalized) < 0)
            {
                footprint.transform.Rotate(0, 180 - footErr, 0);
            }
            else
            {
                footprint.transform.Rotate(0, 180 + footErr, 0);
            }
        }
        if (from == leftFoot)
        {
            numberL--;
        }
        else
        {
            numberR--;
        }
        // Printing ends only once both feet are out of prints. For example, with 6 each, printing
        // stops after the twelfth counted step.
        if ((numberL <= 0) && (numberR <= 0))
        {
            blood = false;
            water = false;
        }
    }
}

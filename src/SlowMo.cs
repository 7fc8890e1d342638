/*
 * Eases Time.timeScale each frame toward timeMultiplier with SmoothDamp and sets every
 * AudioSource's pitch to match, so sound slows with the game. The adjusted flag gates the easing:
 * it turns on once the multiplier leaves 1, and it turns off after the scale snaps back to exactly
 * 1. The keypad plus and minus keys double or halve the multiplier, which stays between 0.125 and
 * 1.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Slow Motion")]
public class SlowMo : MonoBehaviour
{
    public float timeMultiplier;
    public float smoothTime;

    private bool adjusted;
    /// <summary>
    /// SmoothDamp reads and updates this velocity, and it must persist across frames for the easing
    /// to stay smooth.
    /// </summary>
    private float tVelocity;

    public SlowMo()
    {
        timeMultiplier = 1.0f;
        smoothTime = 0.8f;
    }

    public void Update()
    {
        if (Time.deltaTime == 0 || Time.timeScale == 0)
        {
            return;
        }

        AudioSource[] sources;
        if (adjusted)
        {
            Time.timeScale = Mathf.SmoothDamp(Time.timeScale, timeMultiplier, ref tVelocity, smoothTime);

            sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
            foreach (AudioSource src in sources)
            {
                src.pitch = Time.timeScale;
            }

            // Snap back to normal speed when close enough.
            if (Time.timeScale > 0.95f && Time.timeScale < 1.05f && timeMultiplier == 1.0f)
            {
                Time.timeScale = 1.0f;
                foreach (AudioSource src in sources)
                {
                    src.pitch = 1.0f;
                }
                adjusted = false;
            }
        }
        else if (timeMultiplier != 1.0f)
        {
            adjusted = true;
        }

        if (Input.GetKeyDown("[+]"))
        {
            timeMultiplier *= 2;
            if (timeMultiplier >= 1.0f)
            {
                timeMultiplier = 1.0f;
            }
        }

        if (Input.GetKeyDown("[-]"))
        {
            timeMultiplier /= 2;
            if (timeMultiplier <= 0.125f)
            {
                timeMultiplier = 0.125f;
            }
        }
    }
}

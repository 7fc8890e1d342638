/// <summary>
/// Turns on a light and, after a delay, fades its intensity linearly to zero, then disables it. The
/// original intensity is restored on disable, so re-enabling runs the fade again. If lights are
/// globally off, the light and this script are switched off; a missing Light removes this script.
/// </summary>
[System.Serializable]
public class FadeLight : UnityEngine.MonoBehaviour
{
    public FadeLight() {
        delay = 0.3f;
        fadeTime = 0.5f;
    }

    public float delay;
    public float fadeTime;
    UnityEngine.Light l;
    float fadeSpeed;
    float originalIntensity;
    float delayLeft;

    public virtual void OnEnable()
    {
        l = this.light;
        // When lights are globally off, the light is switched off and Update never runs, because
        // the script itself is disabled.
        if (!GameStatus.enableLights)
        {
            if (l != null)
            {
                l.enabled = false;
            }
            this.enabled = false;
            return;
        }
        if (l == null)
        {
            UnityEngine.Object.Destroy(this);
            return;
        }
        l.enabled = true;
        originalIntensity = l.intensity;
        delayLeft = delay;
        // A negative fadeTime is treated as positive. For example, intensity 2 with fadeTime 0.5
        // gives a speed of 4 per second, reaching zero 0.5 s after the 0.3 s delay. A fadeTime of
        // 0 falls back to fading over one second.
        fadeTime = UnityEngine.Mathf.Abs(fadeTime);
        if (fadeTime > 0)
        {
            fadeSpeed = originalIntensity / fadeTime;
        }
        else
        {
            fadeSpeed = originalIntensity;
        }
    }

    public virtual void OnDisable()
    {
        // Restoring the intensity lets the next OnEnable read the full value again instead of
        // zero.
        if (l != null)
        {
            l.intensity = originalIntensity;
        }
    }

    public virtual void Update()
    {
        if (delayLeft > 0)
        {
            delayLeft -= UnityEngine.Time.deltaTime;
        }
        else if (l.intensity > 0)
        {
            l.intensity = l.intensity - (fadeSpeed * UnityEngine.Time.deltaTime);
            if (l.intensity <= 0)
            {
                l.enabled = false;
            }
        }
    }
}

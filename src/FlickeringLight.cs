/// <summary>
/// Randomly flickers a light by scaling its original color each frame, and sometimes plays a sound
/// while it flickers. Start caches the light, the optional audio source, the color and the volume.
/// Update follows the global light toggle and applies EvalWave's factor.
/// </summary>
[System.Serializable]
[UnityEngine.RequireComponent(typeof(UnityEngine.Light))]
[UnityEngine.AddComponentMenu("Shooter Engine/Misc/Flickering Light")]
public class FlickeringLight : UnityEngine.MonoBehaviour
{
    public FlickeringLight() {
        amplitude = 1;
        frequency = 0.5f;
        flickeringProbability = 0.05f;
        soundProbability = 0.5f;
    }

    public float @base;
    public float amplitude;
    public float phase;
    public float frequency;
    public float flickeringProbability;
    public float soundProbability;
    public UnityEngine.AudioClip[] sounds;
    UnityEngine.Light l;
    UnityEngine.AudioSource au;
    UnityEngine.Color originalColor;
    float originalVolume;

    public virtual void Start()
    {
        l = this.light;
        au = this.audio;
        originalColor = l.color;
        if (au) originalVolume = au.volume;
    }

    public virtual void Update()
    {
        // The global light switch is re-read every frame, so toggling it takes effect right away.
        l.enabled = GameStatus.enableLights;
        l.color = originalColor * EvalWave();
    }

    public virtual float EvalWave()
    {
        float wave;

        // flickeringProbability is a per-frame chance. With the default 0.05, about one frame in
        // twenty flickers.
        if (UnityEngine.Random.value > flickeringProbability)
        {
            wave = 1;
        }
        else
        {
            // On a flicker frame a sound plays with chance soundProbability, unless a clip is
            // already playing.
            if (au && (UnityScript.Lang.Extensions.get_length(sounds) != 0) && (UnityEngine.Random.value <= soundProbability))
            {
                au.volume = originalVolume;
                if (!au.isPlaying)
                {
                    au.PlayOneShot(sounds[UnityEngine.Random.Range(0, UnityScript.Lang.Extensions.get_length(sounds))], originalVolume * UnityEngine.AudioListener.volume);
                }
            }
            else if (au && (UnityScript.Lang.Extensions.get_length(sounds) != 0))
            {
                // On flicker frames with no sound chosen, the volume is set to zero, which also
                // silences a clip already playing until the next chosen sound restores it.
                au.volume = 0;
            }
            if (GameStatus.enableLights)
            {
                float value;
                // value lies in -1..1, so the factor lies in base ± amplitude. With the defaults
                // (base 0, amplitude 1), the factor ranges from -1 to 1. With base 0.5, a value of
                // -0.4 gives 0.1.
                value = 1 - (UnityEngine.Random.value * 2);
                wave = (value * amplitude) + @base;
            }
            else
            {
                wave = 1;
            }
        }
        return wave;
    }
}

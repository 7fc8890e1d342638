/*
 * Serializable hit-reaction and death settings: clip arrays per hit direction, in light and heavy
 * sets, plus impact options.
 */
using UnityEngine;

[System.Serializable]
public class AIDamage {
    public AnimationClip[] impactFront;
    public AnimationClip[] impactBack;
    public AnimationClip[] impactLeft;
    public AnimationClip[] impactRight;

    public AnimationClip[] impactHeavyFront;
    public AnimationClip[] impactHeavyBack;
    public AnimationClip[] impactHeavyLeft;
    public AnimationClip[] impactHeavyRight;

    public bool stopOnImpact = true;
    public float impactForce = 0.02f;

    public AnimationClip[] deathFront;
    public AnimationClip[] deathBack;
    public AnimationClip[] deathLeft;
    public AnimationClip[] deathRight;

    /// <summary>
    /// Runtime state, excluded from serialization so Unity neither saves nor shows it.
    /// </summary>
    [System.NonSerialized] public bool noRepeat = false;
    [System.NonSerialized] public AnimationClip damageAnimation;
}

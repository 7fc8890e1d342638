using UnityEngine;

[System.Serializable]
public class AIDamage {
    public AnimationClip[] impactFront = new AnimationClip[0];
    public AnimationClip[] impactBack = new AnimationClip[0];
    public AnimationClip[] impactLeft = new AnimationClip[0];
    public AnimationClip[] impactRight = new AnimationClip[0];

    public AnimationClip[] impactHeavyFront = new AnimationClip[0];
    public AnimationClip[] impactHeavyBack = new AnimationClip[0];
    public AnimationClip[] impactHeavyLeft = new AnimationClip[0];
    public AnimationClip[] impactHeavyRight = new AnimationClip[0];

    public bool stopOnImpact = true;
    public float impactForce = 0.02f;

    public AnimationClip[] deathFront = new AnimationClip[0];
    public AnimationClip[] deathBack = new AnimationClip[0];
    public AnimationClip[] deathLeft = new AnimationClip[0];
    public AnimationClip[] deathRight = new AnimationClip[0];

    [System.NonSerialized] public bool noRepeat = false;
    [System.NonSerialized] public AnimationClip damageAnimation;
}

/*
 * Drives an enemy character's animation, turning and motor input from AI commands, using the
 * legacy Animation component when `a` is set and the Animator (`avatar`) otherwise. Start caches
 * sibling components and registers the damage, weapon, jump and idle clips with their layers and
 * wrap modes. Update then runs each frame: turning toward facingDirection, jump and fall tracking
 * with fall damage, random idle clips, the left-hand IK weight, and stand, walk or run clips with
 * footsteps for characters without LegAnimator locomotion. Other scripts steer through SetSpeed,
 * RotateTowards, MoveTowards and MoveBackwards. The Reloading and PlayDamageAnim coroutines hold
 * `busy` while they run, and OnEnable calls IsDead to reset the state.
 */
using System;
using UnityEngine.Internal;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AI Animation")]
public class AIAnimation : MonoBehaviour
{
    /// <summary>
    /// When false, weapon clips are not registered and locomotion always uses aiAnims[0] instead of
    /// the entry at aiWeapons.weaponIndex.
    /// </summary>
    public bool hasWeapon = true;
    public AIMovement aiMovement = new AIMovement();
    [HideInInspector]
    public Animation a = default(Animation);
    [HideInInspector]
    public Animator avatar = default(Animator);
    [HideInInspector]
    public CharacterDamage cd = default(CharacterDamage);
    [HideInInspector]
    public CharacterController controller = default(CharacterController);
    [HideInInspector]
    public float currControllerHeight = default(float);
    [HideInInspector]
    public Vector3 facingDirection = default(Vector3);
    [HideInInspector]
    public bool aim = default(bool);
    [HideInInspector]
    public bool busy = default(bool);
    [HideInInspector]
    public bool stopWaiting = default(bool);
    [HideInInspector]
    public bool crouch = default(bool);
    public AINoLocomotion aiNoLocomotion = new AINoLocomotion();
    public Transform spine = default(Transform);
    /// <summary>
    /// One entry per weapon index; Start copies each entry's upper-body clips under the names
    /// "aiming", "shoot" and "reload" followed by that index.
    /// </summary>
    public AIAnims[] aiAnims = new AIAnims[1];
    public bool useCrouchLayer = default(bool);
    public float crouchedControllerHeight = 0.9f;
    public float crouchedLookFromY = 0.8f;
    public AIDamage aiDamage = new AIDamage();
    public AIJumping aiJumping = new AIJumping();
    public AIIdle aiIdle = new AIIdle();
    public AILeftHand aiLeftHand = new AILeftHand();
    private Transform t = default(Transform);
    private CharacterMotor cm = default(CharacterMotor);
    private AIWeapons aiWeapons = default(AIWeapons);
    private LegAnimator la = default(LegAnimator);
    private ArmIK armIK = default(ArmIK);
    private Vector3 localVelocity = default(Vector3);
    private float velocityMagnitude = default(float);
    private float speedDampTime = 0.2f;
    /// <summary>
    /// Index of the last idle clip chosen, passed as a float to the Animator's "waiting" parameter.
    /// </summary>
    private float randomWaiting = default(float);
    private float crouchValue = default(float);
    /// <summary>
    /// This script's own ground flag, updated one step behind cm.grounded so that take-off and
    /// landing show up as a mismatch between the two.
    /// </summary>
    private bool grounded = true;
    private bool waiting = default(bool);
    /// <summary>
    /// Base AudioSource volume read in Start; landing and idle sounds are played relative to it.
    /// </summary>
    private float vol = default(float);
    public virtual void Start()
    {
        t = transform;
        a = animation;
        avatar = GetComponent<Animator>();
        controller = GetComponent<CharacterController>();
        cm = GetComponent<CharacterMotor>();
        cd = GetComponent<CharacterDamage>();
        aiWeapons = GetComponent<AIWeapons>();
        armIK = GetComponent<ArmIK>();
        // Without LegAnimator locomotion, Update sends FootPrint itself for these foot transforms,
        // so the footprint script is pointed at the same feet.
        if (aiNoLocomotion.hasNoLocomotion && cd.footprintsScript != null)
        {
            cd.footprintsScript.leftFoot = aiNoLocomotion.leftFoot;
            cd.footprintsScript.rightFoot = aiNoLocomotion.rightFoot;
            cd.footprintsScript.alternative = false;
        }
        currControllerHeight = controller.height;
        vol = audio.volume;
        // A directional clip set is used only if all four directions have clips; if back, left or
        // right is empty, the front array is emptied, and later code treats an empty front array
        // as "set disabled". For example, an empty impactLeft turns off light impact reactions
        // entirely.
        if (aiDamage.impactBack.Length == 0 || aiDamage.impactLeft.Length == 0 || aiDamage.impactRight.Length == 0) aiDamage.impactFront = new AnimationClip[0];
        if (aiDamage.impactHeavyBack.Length == 0 || aiDamage.impactHeavyLeft.Length == 0 || aiDamage.impactHeavyRight.Length == 0) aiDamage.impactHeavyFront = new AnimationClip[0];
        if (aiDamage.deathBack.Length == 0 || aiDamage.deathLeft.Length == 0 || aiDamage.deathRight.Length == 0) aiDamage.deathFront = new AnimationClip[0];
        int i = 0;
        if (a != null)
        {
            // Damage clips loop so they hold their pose until stopped; with no locomotion they go
            // to layer 100, above every other clip.
            if (aiDamage.impactFront.Length != 0)
            {
                SetupAnimations(aiDamage.impactFront, false);
                SetupAnimations(aiDamage.impactBack, false);
                SetupAnimations(aiDamage.impactLeft, false);
                SetupAnimations(aiDamage.impactRight, false);
            }
            if (aiDamage.impactHeavyFront.Length != 0)
            {
                SetupAnimations(aiDamage.impactHeavyFront, false);
                SetupAnimations(aiDamage.impactHeavyBack, false);
                SetupAnimations(aiDamage.impactHeavyLeft, false);
                SetupAnimations(aiDamage.impactHeavyRight, false);
            }
            if (aiDamage.deathFront.Length != 0)
            {
                SetupAnimations(aiDamage.deathFront, false);
                SetupAnimations(aiDamage.deathBack, false);
                SetupAnimations(aiDamage.deathLeft, false);
                SetupAnimations(aiDamage.deathRight, false);
            }
            if (hasWeapon)
            {
                i = 0;
                // Each weapon's clips are masked to the spine and placed on rising layers, so
                // shooting overrides aiming and reloading overrides both.
                for (; (i < aiAnims.Length); i++)
                {
                    SetupAnimation(aiAnims[i].aimingAnim, "aiming" + i, 2, spine);
                    SetupAnimation(aiAnims[i].shootAnim, "shoot" + i, 3, spine);
                    SetupAnimation(aiAnims[i].reloadAnim, "reload" + i, 4, spine);
                }
            }
        }
        // A jump clip enables the jump state machine. Starting with grounded false makes the first
        // grounded frame run the landing branch.
        if (aiJumping.jumpingAnimation != null)
        {
            if (a != null)
            {
                a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.Loop;
                if (aiNoLocomotion.hasNoLocomotion) a[aiJumping.jumpingAnimation.name].layer = 1;
            }
            aiJumping.doJumping = true;
            grounded = false;
        }
        if (aiIdle.idleAnimations.Length != 0)
        {
            if (a != null)
            {
                i = 0;
                for (; (i < aiIdle.idleAnimations.Length); i++)
                {
                    if (aiIdle.idleAnimations[i] != null)
                    {
                        // With idleAnimSpine set, idle clips are copied as "idleAnimation" plus
                        // the index and masked to that bone, and Update looks them up by that
                        // name. Otherwise they are used as they are.
                        if (aiIdle.idleAnimSpine != null) SetupAnimation(aiIdle.idleAnimations[i], "idleAnimation" + i, 2, aiIdle.idleAnimSpine);
                        else if (aiNoLocomotion.hasNoLocomotion) a[aiIdle.idleAnimations[i].name].layer = 1;
                    }
                }
            }
            aiIdle.doWaiting = true;
        }
        if (a != null)
        {
            // Clips start only when this script plays them; without no-locomotion, LegAnimator is
            // started and drives the legs.
            a.playAutomatically = false;
            if (aiNoLocomotion.hasNoLocomotion)
            {
                i = 0;
                for (; (i < aiAnims.Length); i++)
                {
                    if (aiAnims[i].noLocomotionStand != null) a[aiAnims[i].noLocomotionStand.name].wrapMode = WrapMode.ClampForever;
                    if (aiAnims[i].noLocomotionWalk != null) a[aiAnims[i].noLocomotionWalk.name].wrapMode = WrapMode.ClampForever;
                    if (aiAnims[i].noLocomotionRun != null) a[aiAnims[i].noLocomotionRun.name].wrapMode = WrapMode.ClampForever;
                }
            }
            else
            {
                la = GetComponent<LegAnimator>();
                la.startAutomatically = true;
            }
        }
    }

    /// <summary>
    /// Null clips are skipped, so no state exists under newName; Reloading checks for this before
    /// using "reload" plus the index.
    /// </summary>
    public virtual void SetupAnimation(AnimationClip animationClip, string newName, int animLayer, Transform animSpine)
    {
        if (animationClip != null)
        {
            a.AddClip(animationClip, newName);
            if (animSpine != null) a[newName].AddMixingTransform(animSpine);
            a[newName].wrapMode = WrapMode.ClampForever;
            a[newName].layer = animLayer;
        }
    }

    /// <summary>
    /// Changes states that already exist under each clip's own name, so the clips must already be
    /// on the Animation component.
    /// </summary>
    public virtual void SetupAnimations(AnimationClip[] damageAnimations, bool additive)
    {
        foreach (AnimationClip clip in damageAnimations)
        {
            a[clip.name].wrapMode = WrapMode.Loop;
            if (additive) a[clip.name].blendMode = AnimationBlendMode.Additive;
            if (aiNoLocomotion.hasNoLocomotion) a[clip.name].layer = 100;
        }
    }

    public virtual void OnEnable()
    {
        // OnEnable runs before Start on the first enable, so IsDead's null checks on cm, a and
        // avatar decide what it can touch then.
        IsDead();
    }

    public virtual void Update()
    {
        UpdateFacingDirection();
        // Actual speed, used to cancel idle and to pick the stand clip; walk and run are chosen by
        // the motor's max speed instead.
        velocityMagnitude = controller.velocity.magnitude;
        if (aiJumping.doJumping)
        {
            // The motor's jump request is consumed here by resetting it, so each jump starts the
            // clip once; startingHeight records the take-off height.
            if (cm.inputJump)
            {
                cm.inputJump = false;
                grounded = false;
                aiJumping.jump = true;
                aiJumping.startingHeight = t.position.y;
                if (a != null)
                {
                    a.CrossFade(aiJumping.jumpingAnimation.name, 0.1f);
                    a[aiJumping.jumpingAnimation.name].time = aiJumping.jumpTimeStart;
                    a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.Loop;
                }
                else avatar.SetBool("jump", true);
            }
            else if (grounded && !cm.grounded)
            {
                // Walking off an edge: height tracking starts, but the jump clip waits until
                // fallingTimer passes fallTimeThreshold.
                aiJumping.startingHeight = t.position.y;
                grounded = false;
            }
            else if (!grounded && cm.grounded)
            {
                // Sound and fall damage apply only to falls that lasted past the threshold. Height
                // is measured from the highest point reached. For example, with injuredHeight 5
                // and deadHeight 10, a 7 m drop deals 50 and a 12 m drop deals 150.
                if (aiJumping.fallingTimer > aiJumping.fallTimeThreshold)
                {
                    if (aiJumping.landingSound != null && !cd.inWater && !cd.underWater) audio.PlayOneShot(aiJumping.landingSound, vol * AudioListener.volume);
                    if (aiJumping.fallingDamage && !cd.underWater)
                    {
                        if (Mathf.Abs(aiJumping.startingHeight - t.position.y) >= aiJumping.deadHeight) BroadcastMessage("ApplyDamage", new DamageInfo(150, Vector3.zero, DamageType.Fall, false));
                        else if (Mathf.Abs(aiJumping.startingHeight - t.position.y) >= aiJumping.injuredHeight) BroadcastMessage("ApplyDamage", new DamageInfo(50, controller.velocity, DamageType.Fall, false));
                    }
                }
                // Reduces to "jump or long fall": locomotion is restored only if the jump clip was
                // actually shown.
                if (aiJumping.jump || !aiJumping.jump && aiJumping.fallingTimer > aiJumping.fallTimeThreshold)
                {
                    if (a != null)
                    {
                        if (!aiNoLocomotion.hasNoLocomotion)
                        {
                            if (!hasWeapon) a.CrossFade(aiAnims[0].locomotionAnim, 0.1f);
                            else a.CrossFade(aiAnims[aiWeapons.weaponIndex].locomotionAnim, 0.1f);
                        }
                        else a.Stop(aiJumping.jumpingAnimation.name);
                    }
                    else avatar.SetBool("jump", false);
                }
                aiJumping.fallingTimer = 0;
                aiJumping.jump = false;
                grounded = true;
            }
            else if (!grounded && aiJumping.fallingTimer < aiJumping.fallTimeThreshold)
            {
                // Short drops that land before the threshold never show the jump clip; an unforced
                // fall crossfades to it at the moment the timer crosses.
                aiJumping.fallingTimer += Time.deltaTime;
                if (aiJumping.fallingTimer >= aiJumping.fallTimeThreshold && !aiJumping.jump)
                {
                    if (a != null)
                    {
                        a.CrossFade(aiJumping.jumpingAnimation.name, 0.2f);
                        a[aiJumping.jumpingAnimation.name].time = aiJumping.jumpTimeStart;
                        a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.Loop;
                    }
                    else avatar.SetBool("jump", true);
                }
            }
            else if (!grounded)
            {
                // After the threshold, startingHeight follows the peak, so fall height counts from
                // the apex of a jump.
                if (t.position.y > aiJumping.startingHeight) aiJumping.startingHeight = t.position.y;
            }
        }
        int rand = 0;
        if (aiIdle.doWaiting)
        {
            // StopIdle also restarts idleTimer, so in the check below an idle clip can start only
            // after idleTimeThreshold seconds of standing still.
            if (velocityMagnitude > 0.01f || !grounded || stopWaiting || crouch) StopIdle();
            // Starts a new idle clip once the stillness threshold passes, or when the current one
            // ends. Legacy mode compares state time to clip length; Animator mode uses
            // idleLengthTimer.
            if (((!waiting && Time.time > aiIdle.idleTimer + aiIdle.idleTimeThreshold) || (waiting && (a != null ? a[aiIdle.waitingAnimation.name].time >= aiIdle.waitingAnimation.length : Time.time >= aiIdle.idleLengthTimer))))
            {
                // The integer Range excludes its upper bound, so rand runs from 0 to Length - 1.
                rand = UnityEngine.Random.Range(0, aiIdle.idleAnimations.Length);
                randomWaiting = rand;
                if (a != null && aiIdle.idleAnimSpine != null) aiIdle.waitingAnimation = a["idleAnimation" + rand].clip;
                else aiIdle.waitingAnimation = aiIdle.idleAnimations[rand];
                if (a != null)
                {
                    a[aiIdle.waitingAnimation.name].time = 0;
                    a[aiIdle.waitingAnimation.name].wrapMode = WrapMode.Loop;
                    a.CrossFade(aiIdle.waitingAnimation.name, 0.3f);
                }
                else
                {
                    aiIdle.idleLengthTimer = Time.time + aiIdle.waitingAnimation.length;
                    avatar.SetBool("idle", true);
                }
                // Idle sounds are matched to clips by index; a shorter sound array or a null entry
                // stops the audio instead.
                if (aiIdle.idleSounds.Length > rand && aiIdle.idleSounds[rand] != null)
                {
                    audio.clip = aiIdle.idleSounds[rand];
                    audio.volume = vol;
                    audio.Play();
                }
                else audio.Stop();
                waiting = true;
            }
        }
        // The hand snaps only when an aim weapon exists and either alwaysSnapHandToWeapon is on
        // and the character is not busy, or it is aiming. It must also be grounded and not idling,
        // or airborne with includingJump, or idling with includingIdle.
        if ((armIK != null && armIK.arms[0].aimWeapon != null) && (aiLeftHand.alwaysSnapHandToWeapon ? !busy : aim))
        {
            if (((grounded ? !waiting : aiLeftHand.includingJump) || (aiLeftHand.includingIdle && waiting)))
            {
                armIK.arms[0].adjustment = 1;
            }
            else
            {
                if (armIK != null) armIK.arms[0].adjustment = 0;
            }
        }
        else
        {
            if (armIK != null) armIK.arms[0].adjustment = 0;
        }
        // Locomotion without LegAnimator: stand at or below minMovementSpeed, otherwise walk or
        // run depending on whether the motor's max forward speed is above walkSpeed.
        if (aiNoLocomotion.hasNoLocomotion)
        {
            localVelocity = t.InverseTransformDirection(controller.velocity);
            if (velocityMagnitude <= aiMovement.minMovementSpeed)
            {
                if (a != null) a.CrossFade(aiAnims[aiWeapons.weaponIndex].noLocomotionStand.name, 0.3f);
                else
                {
                    avatar.speed = 1f;
                    avatar.SetFloat("speed", 0);
                }
            }
            else if (cm.movement.maxForwardSpeed <= aiMovement.walkSpeed)
            {
                if (a != null)
                {
                    a.CrossFade(aiAnims[aiWeapons.weaponIndex].noLocomotionWalk.name, 0.3f);
                    // Playback rate follows actual speed, clamped to 0.5–2. For example, 1.5 m/s
                    // against walkSpeed 3 gives 0.5. A negative local z velocity gives a negative
                    // rate, so the clip plays in reverse when backing up.
                    a[aiAnims[aiWeapons.weaponIndex].noLocomotionWalk.name].speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.walkSpeed, 0.5f, 2) * Mathf.Sign(localVelocity.z);
                }
                else
                {
                    avatar.speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.walkSpeed, 0.5f, 2);
                    avatar.SetFloat("speed", 0.5f);
                }
                if (grounded)
                {
                    if (!(Time.time <= aiNoLocomotion.footstepTimer))
                    {
                        // Feet alternate through swapFoot; with no left foot assigned, the right
                        // foot is used every step.
                        if (aiNoLocomotion.leftFoot != null && aiNoLocomotion.swapFoot)
                        {
                            BroadcastMessage("FootPrint", aiNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
                            aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
                        }
                        else if (aiNoLocomotion.rightFoot != null)
                        {
                            BroadcastMessage("FootPrint", aiNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
                            aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
                        }
                        BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
                        // The next footstep comes after half a cycle at the current rate: a 1 s
                        // clip at rate 0.5 gives 0.5 × 1 / 0.5 = 1 s.
                        if (a != null) aiNoLocomotion.footstepTimer = Time.time + 0.5f * a[aiAnims[aiWeapons.weaponIndex].noLocomotionWalk.name].length / Mathf.Abs(a[aiAnims[aiWeapons.weaponIndex].noLocomotionWalk.name].speed);
                        else aiNoLocomotion.footstepTimer = Time.time + 0.5f * aiAnims[aiWeapons.weaponIndex].noLocomotionWalk.length / Mathf.Abs(avatar.speed);
                    }
                }
            }
            else if (cm.movement.maxForwardSpeed > aiMovement.walkSpeed)
            {
                if (a != null)
                {
                    a.CrossFade(aiAnims[aiWeapons.weaponIndex].noLocomotionRun.name, 0.3f);
                    // Same scaling as the walk clip, against runSpeed instead.
                    a[aiAnims[aiWeapons.weaponIndex].noLocomotionRun.name].speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.runSpeed, 0.5f, 2) * Mathf.Sign(localVelocity.z);
                }
                else
                {
                    avatar.speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.runSpeed, 0.5f, 2);
                    avatar.SetFloat("speed", 1f);
                }
                if (grounded)
                {
                    if (!(Time.time <= aiNoLocomotion.footstepTimer))
                    {
                        if (aiNoLocomotion.leftFoot != null && aiNoLocomotion.swapFoot)
                        {
                            BroadcastMessage("FootPrint", aiNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
                            aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
                        }
                        else if (aiNoLocomotion.rightFoot != null)
                        {
                            BroadcastMessage("FootPrint", aiNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
                            aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
                        }
                        BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
                        // Same half-cycle footstep timing, using the run clip.
                        if (a != null) aiNoLocomotion.footstepTimer = Time.time + 0.5f * a[aiAnims[aiWeapons.weaponIndex].noLocomotionRun.name].length / Mathf.Abs(a[aiAnims[aiWeapons.weaponIndex].noLocomotionRun.name].speed);
                        else aiNoLocomotion.footstepTimer = Time.time + 0.5f * aiAnims[aiWeapons.weaponIndex].noLocomotionRun.length / Mathf.Abs(avatar.speed);
                    }
                }
            }
        }
        if (a == null)
        {
            if (hasWeapon)
            {
                if (aiNoLocomotion.hasNoLocomotion) avatar.SetFloat("backwards", localVelocity.z >= 0 ? 0 : 1f);
                // 0 when not aiming, 0.5 when aiming, and 1 when the current universal weapon
                // reports shooting.
                avatar.SetFloat("fire", (!aim ? 0 : (aiWeapons.universalWeapons[aiWeapons.weaponIndex] != null && aiWeapons.universalWeapons[aiWeapons.weaponIndex].shoot ? 1f : 0.5f)));
            }
            avatar.SetFloat("waiting", randomWaiting, speedDampTime, Time.deltaTime);
            if (useCrouchLayer)
            {
                // SmoothStep with a step of 20 × deltaTime moves the weight toward 0 or 1 within a
                // few frames; Animator layer 1 receives it.
                crouchValue = Mathf.SmoothStep(crouchValue, (!crouch ? 0 : 1f), 20f * Time.deltaTime);
                avatar.SetLayerWeight(1, crouchValue);
            }
        }
    }

    public virtual void UpdateFacingDirection()
    {
        // No turning while control is off or a damage reaction is in progress.
        if (!cm.canControl || aiDamage.noRepeat) return;
        if (facingDirection.sqrMagnitude > 0.01f)
        {
            // In the air, turning is slowed by the air-to-ground acceleration ratio. For example,
            // a max of 180°/s with accelerations 2 and 20 gives 18°/s.
            float rotationSpeed = (!cm.grounded ? aiMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration : aiMovement.maxRotationSpeed);
            Vector3 tempFacingDirection = ConstantSlerp(t.forward, facingDirection, rotationSpeed * Time.deltaTime);
            // Flattening onto the character's up plane keeps it upright when the target has a
            // vertical component.
            tempFacingDirection = ProjectOntoPlane(tempFacingDirection, t.up);
            t.rotation = Quaternion.LookRotation(tempFacingDirection, t.up);
        }
    }

    public virtual Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
    {
        // Subtracts the part of v along normal, leaving the component that lies in the plane.
        return (v - Vector3.Project(v, normal));
    }

    public virtual Vector3 ConstantSlerp(Vector3 from, Vector3 to, float angle)
    {
        // The step is a fraction of the remaining angle, so each call turns by at most `angle`
        // degrees. With 90° remaining and an angle of 9, value is 0.1, so it turns 9°. A larger
        // angle is clamped to 1 and lands exactly on the target.
        float value = Mathf.Min(1, angle / Vector3.Angle(from, to));
        return Vector3.Slerp(from, to, value);
    }

    public virtual void StopIdle()
    {
        // Clips and sound are stopped only if an idle was playing, but the idle timer restarts on
        // every call.
        if (waiting)
        {
            if (a != null)
            {
                // Masked or layered idle clips sit above locomotion, so stopping them is enough. A
                // full-body idle has to crossfade back to locomotion, and only when grounded.
                if (aiIdle.idleAnimSpine != null || aiNoLocomotion.hasNoLocomotion) a.Stop(aiIdle.waitingAnimation.name);
                else if (grounded && !hasWeapon) a.CrossFade(aiAnims[0].locomotionAnim, 0.3f);
                else if (grounded && hasWeapon) a.CrossFade(aiAnims[aiWeapons.weaponIndex].locomotionAnim, 0.3f);
            }
            else avatar.SetBool("idle", false);
            if (aiIdle.idleSounds.Length != 0) audio.Stop();
        }
        aiIdle.idleTimer = Time.time;
        waiting = false;
    }

    public virtual void SetSpeed(float speed)
    {
        if (cm == null) return;
        // At or below the minimum, only the input is cleared, so maxForwardSpeed keeps its earlier
        // value.
        if (speed <= aiMovement.minMovementSpeed) cm.inputMoveDirection = Vector3.zero;
        else cm.movement.maxForwardSpeed = ((cd.waterScript != null && cd.waterScript.waterDepth > aiMovement.depthToReduceSpeed) || cd.underWater) ? speed * aiMovement.waterMultiplier : speed;
    }

    public virtual void RotateTowards(Vector3 direction)
    {
        facingDirection = direction;
        // Shorter vectors are kept as they are, so a direction shorter than 0.1 leaves the
        // character not turning.
        if (facingDirection.magnitude > 1) facingDirection = facingDirection.normalized;
    }

    public virtual void MoveTowards(Vector3 direction)
    {
        if (aiDamage.noRepeat) return;
        facingDirection = direction;
        if (facingDirection.magnitude > 1) facingDirection = facingDirection.normalized;
        // Speed is cut by how closely the character faces the target: 60° off gives cos 0.5, half
        // speed, and facing away gives 0, which drops below the minimum and stops it. This
        // multiplies the current max speed, so SetSpeed must set it again before each call.
        if (aiMovement.minMovementSpeed > 0)
        {
            Vector3 forward = t.TransformDirection(Vector3.forward);
            float alignment = Vector3.Dot(forward, direction.normalized);
            alignment = Mathf.Clamp01(alignment);
            cm.movement.maxForwardSpeed = cm.movement.maxForwardSpeed * alignment;
        }
        Vector3 directionVector = Vector3.forward;
        if (directionVector.magnitude > 1) directionVector = directionVector.normalized;
        // The character always moves along its own forward axis; direction only sets facing, so it
        // walks forward while turning toward the target.
        if (cm.movement.maxForwardSpeed >= aiMovement.minMovementSpeed) cm.inputMoveDirection = t.TransformDirection(directionVector);
        else cm.inputMoveDirection = Vector3.zero;
    }

    public virtual void MoveBackwards(Vector3 direction)
    {
        if (aiDamage.noRepeat) return;
        Vector3 v = -Vector3.forward;
        if (v.magnitude > 1) v = v.normalized;
        // Backs up along the local backward axis without touching facingDirection, so turning
        // toward the last target continues.
        cm.inputMoveDirection = t.TransformDirection(v);
    }

    public virtual IEnumerator Reloading(float reloadTime)
    {
        busy = true;
        if (a != null)
        {
            // Legacy mode plays the clip only if one was registered for this weapon; the Animator
            // bool is cleared after the same wait.
            if (a["reload" + aiWeapons.weaponIndex] != null) a.CrossFade("reload" + aiWeapons.weaponIndex, 0.3f);
        }
        else avatar.SetBool("reload", true);
        yield return new WaitForSeconds(reloadTime);
        if (a != null)
        {
            if (a["reload" + aiWeapons.weaponIndex] != null) a.Stop("reload" + aiWeapons.weaponIndex);
        }
        else avatar.SetBool("reload", false);
        busy = false;
    }

    public virtual IEnumerator PlayDamageAnim(DamageInfo damageInfo)
    {
        // Proceeds only if a needed clip set exists: impact sets while alive, death set when hit
        // points are at or below zero. Hits during a live reaction are ignored while noRepeat is
        // set, but a lethal hit always gets through.
        if (cd != null && ((cd.hitPoints <= 0 || !aiDamage.noRepeat) && ((cd.hitPoints > 0 ? aiDamage.impactFront.Length != 0 || aiDamage.impactHeavyFront.Length != 0 : aiDamage.deathFront.Length != 0))))
        {
            // Heavy clips are used for heavy damage when that set exists, or for any hit when only
            // the heavy set exists.
            var heavydmg = damageInfo.heavyDamage && aiDamage.impactHeavyFront.Length != 0 || (aiDamage.impactFront.Length == 0 && aiDamage.impactHeavyFront.Length != 0);
            aiDamage.noRepeat = true;
            busy = true;
            StopIdle();
            Vector3 localDir = -damageInfo.direction;
            localDir.y = 0;
            localDir = localDir.normalized;
            // Pushes the controller along the damage direction by impactForce.
            controller.Move((controller.velocity * Time.deltaTime) - (localDir * aiDamage.impactForce));
            localDir = t.InverseTransformDirection(localDir);
            if (cd.hitPoints <= 0 || aiDamage.stopOnImpact) cm.canControl = false;
            // The reversed damage direction, taken in local space, picks the set: a dominant z
            // picks front (z > 0) or back, otherwise left (x < 0) or right. The Animator's
            // "damage" value is 0 to 3 in that order.
            if (Mathf.Abs(localDir.z) >= Mathf.Abs(localDir.x))
            {
                if (localDir.z > 0)
                {
                    if (a == null) avatar.SetFloat("damage", 0);
                    if (cd.hitPoints > 0) aiDamage.damageAnimation = (!heavydmg ? aiDamage.impactFront[UnityEngine.Random.Range(0, aiDamage.impactFront.Length)] : aiDamage.impactHeavyFront[UnityEngine.Random.Range(0, aiDamage.impactHeavyFront.Length)]);
                    else if (aiDamage.deathFront.Length != 0) aiDamage.damageAnimation = aiDamage.deathFront[UnityEngine.Random.Range(0, aiDamage.deathFront.Length)];
                }
                else
                {
                    if (a == null) avatar.SetFloat("damage", 1f);
                    if (cd.hitPoints > 0) aiDamage.damageAnimation = (!heavydmg ? aiDamage.impactBack[UnityEngine.Random.Range(0, aiDamage.impactBack.Length)] : aiDamage.impactHeavyBack[UnityEngine.Random.Range(0, aiDamage.impactHeavyBack.Length)]);
                    else if (aiDamage.deathFront.Length != 0) aiDamage.damageAnimation = aiDamage.deathBack[UnityEngine.Random.Range(0, aiDamage.deathBack.Length)];
                }
            }
            else
            {
                if (localDir.x < 0)
                {
                    if (a == null) avatar.SetFloat("damage", 2f);
                    if (cd.hitPoints > 0) aiDamage.damageAnimation = (!heavydmg ? aiDamage.impactLeft[UnityEngine.Random.Range(0, aiDamage.impactLeft.Length)] : aiDamage.impactHeavyLeft[UnityEngine.Random.Range(0, aiDamage.impactHeavyLeft.Length)]);
                    else if (aiDamage.deathFront.Length != 0) aiDamage.damageAnimation = aiDamage.deathLeft[UnityEngine.Random.Range(0, aiDamage.deathLeft.Length)];
                }
                else
                {
                    if (a == null) avatar.SetFloat("damage", 3f);
                    if (cd.hitPoints > 0) aiDamage.damageAnimation = (!heavydmg ? aiDamage.impactRight[UnityEngine.Random.Range(0, aiDamage.impactRight.Length)] : aiDamage.impactHeavyRight[UnityEngine.Random.Range(0, aiDamage.impactHeavyRight.Length)]);
                    else if (aiDamage.deathFront.Length != 0) aiDamage.damageAnimation = aiDamage.deathRight[UnityEngine.Random.Range(0, aiDamage.deathRight.Length)];
                }
            }
            // Only a lethal hit hands its clip length to CharacterDamage as deathTime; a
            // survivable hit sends 0.
            cd.deathTime = (cd.hitPoints <= 0 ? aiDamage.damageAnimation.length : 0);
            if (a != null)
            {
                AnimationState dmgAnim = a[aiDamage.damageAnimation.name];
                dmgAnim.time = 0;
                dmgAnim.wrapMode = WrapMode.Loop;
                a.CrossFade(aiDamage.damageAnimation.name, 0.1f);
            }
            else
            {
                if (cd.hitPoints <= 0) avatar.SetBool("death", true);
                else avatar.SetTrigger(!heavydmg ? "medDamageTrigger" : "heavyDamageTrigger");
            }
            // Recovery runs only if the character survived. After death, busy, noRepeat and
            // disabled control stay as they are until IsDead runs.
            yield return new WaitForSeconds(aiDamage.damageAnimation.length);
            if (cd.hitPoints > 0)
            {
                if (a != null)
                {
                    if (aiNoLocomotion.hasNoLocomotion) a.Stop(aiDamage.damageAnimation.name);
                    else if (grounded)
                    {
                        if (!hasWeapon) a.CrossFade(aiAnims[0].locomotionAnim, 0.1f);
                        else a.CrossFade(aiAnims[aiWeapons.weaponIndex].locomotionAnim, 0.1f);
                    }
                }
                if (aiDamage.stopOnImpact) cm.canControl = true;
                busy = false;
                aiDamage.noRepeat = false;
            }
        }
    }

    public virtual void IsDead()
    {
        // Puts the character back into an alive, idle-ready state: flags cleared, control enabled,
        // weapon clips and the last damage clip stopped, and locomotion restarted.
        aim = false;
        busy = false;
        crouch = false;
        aiDamage.noRepeat = false;
        // With jumping enabled, the next grounded frame runs the landing branch and restores
        // locomotion, as it does after Start.
        if (aiJumping.doJumping) grounded = false;
        StopIdle();
        if (cm != null)
        {
            cm.canControl = true;
            // Tells child components to refresh weapon state after control returns.
            BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
        }
        if (a != null)
        {
            if (hasWeapon)
            {
                a.Stop("aiming" + aiWeapons.weaponIndex);
                a.Stop("shoot" + aiWeapons.weaponIndex);
                a.Stop("reload" + aiWeapons.weaponIndex);
            }
            if (aiDamage.damageAnimation != null) a.Stop(aiDamage.damageAnimation.name);
            if (!aiNoLocomotion.hasNoLocomotion)
            {
                if (!hasWeapon) a.Play(aiAnims[0].locomotionAnim);
                else a.Play(aiAnims[aiWeapons.weaponIndex].locomotionAnim);
            }
        }
        else if (avatar != null)
        {
            avatar.SetBool("jump", false);
            avatar.SetBool("death", false);
        }
    }
}

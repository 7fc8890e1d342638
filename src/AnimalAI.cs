/*
 * Drives a non-player creature with coroutines that act as states. Patrol walks a waypoint route
 * and hands control to Idle, StopAttack (which flees), AttackPlayer, GoTogether (which follows the
 * player) and SearchPlayer, and it resumes when each of them exits. These states only set a facing
 * direction and a speed cap on the CharacterMotor through SetSpeed, FindPath and MoveTowards.
 * Update turns the motor's state into jump, landing, idle, walk and run animation on either a
 * legacy Animation or an Animator. Shared flags such as danger, wasDetected, wasReceived, busy,
 * attack and playing coordinate the coroutines, the damage reactions and the sounds. OnEnable
 * resets per-life state through IsDead and restarts the patrol one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Shooter Engine/Enemy/Animal AI")]
public class AnimalAI : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Speed settings read by SetSpeed, MoveTowards, UpdateFacingDirection and the clip selection
    /// in Update: walkSpeed, runSpeed, minMovementSpeed, the water slowdown and maxRotationSpeed.
    /// </summary>
    public AIMovement animalMovement = new AIMovement();
    /// <summary>
    /// Name of the legacy Animation state restored after jumps, idles, attacks and damage when the
    /// creature uses a LegAnimator rather than fixed walk and run clips.
    /// </summary>
    public string locomotionAnim = "locomotion";
    /// <summary>
    /// When hasNoLocomotion is set, Update plays the standing, walk and run clips itself and sends
    /// footprint messages, instead of relying on a LegAnimator.
    /// </summary>
    public AnimalNoLocomotion animalNoLocomotion = new AnimalNoLocomotion();
    public bool useAttackAnim;
    public AnimationClip[] attackAnim;
    public Transform attackAnimSpine;
    /// <summary>
    /// stopWhenAttack makes the creature turn in place inside jumpRange instead of pressing
    /// forward; jumpWhenAttack makes each attack request a motor jump.
    /// </summary>
    public bool stopWhenAttack, jumpWhenAttack = true;
    public AnimalJumping animalJumping = new AnimalJumping();
    public float sightRange = 40;
    public bool receiveEnemies;
    /// <summary>
    /// fleeProbability is clamped to 0–1 and is rolled each time a target is engaged; minFleeTime
    /// is the base flight duration in seconds.
    /// </summary>
    public float fleeProbability, minFleeTime = 15;
    /// <summary>
    /// Distances are in world units and attackAngle is in degrees. Attacks happen only inside
    /// jumpRange and only while the target lies within attackAngle of the forward axis.
    /// </summary>
    public float attackRange = 20, attackAngle = 10, jumpRange = 2.5f;
    public float retreatProbability;
    public bool retreatBackwards = true;
    /// <summary>
    /// retreatDistance also sets how long a retreat lasts, as retreatDistance / runSpeed. The
    /// search times bound how long a lost target is hunted.
    /// </summary>
    public float retreatDistance = 3, searchTimeMin = 30, searchTimeMax = 60;
    public string waypointsGroupName = "Shared";
    public float pickNextWaypointDistance = 2;
    public Transform lookFrom;
    /// <summary>
    /// Used both as the mask for the sight line-cast and as the layer filter for finding allies in
    /// SendEnemy.
    /// </summary>
    public LayerMask lookFromLayerMask = -1;
    public AIIdle animalIdle = new AIIdle();
    public AIDamage animalDamage = new AIDamage();

    public AudioClip[] walkSounds;
    public AudioClip[] runSounds;
    public AudioClip[] panicSound;
    /// <summary>
    /// Each interval below rearms its timer at the interval times a random factor between 0.75 and
    /// 1.25, so 6 seconds gives 4.5 to 7.5 seconds.
    /// </summary>
    public float panicInterval = 6;
    public float panicRepathInterval = 1;
    public AudioClip[] barkSound;
    public float barkInterval = 3;
    public AudioClip[] growlSound;
    public float growlInterval = 6;
    public AudioClip[] attackSound;
    public float attackInterval = 1;

    public LayerMask gridProjectionMask;
    /// <summary>
    /// None moves straight at the goal, Internal steers with a NavMeshAgent, and AStar passes the
    /// goal on through the TargetPosition message.
    /// </summary>
    public AnimalPathType usePathfinding = AnimalPathType.None;
    public float internalRepathRate = 0.5f;

    /// <summary>
    /// Flags shared with the coroutines and other components: danger forces fleeing, busy is set
    /// while a damage reaction plays, and attack drives the Animator fire parameter.
    /// </summary>
    [HideInInspector]
    public bool wasDetected, playerDetected, attack, danger, busy;
    /// <summary>
    /// Desired flat heading, set by RotateTowards and MoveTowards and applied gradually by
    /// UpdateFacingDirection.
    /// </summary>
    [HideInInspector]
    public Vector3 facingDirection;

    private AnimationClip attackAnimation;
    private Transform t;
    private Animation a;
    private Animator avatar;
    private Transform target, player, dangerEnemy;
    private CharacterController controller;
    private CharacterMotor cm;
    private CharacterDamage cd;
    private NavMeshAgent agent;
    private HeadLookController headLookControl;
    private LegAnimator la;
    private AutoWayPoint curWayPoint;
    private Vector3 initialPosition, currentWaypoint, localVelocity;
    private float velocityMagnitude, speedDampTime = 0.2f;
    private float randomJumping, randomAttack, randomWaiting, patrolPauseTime = 10, intuitiveSearchTime = 4;
    /// <summary>
    /// Starting at -1 lets the first repath, panic, bark, growl or attack happen at once, because
    /// Time.time is already greater.
    /// </summary>
    private float internalRepathTimer = -1, panicTimer = -1, panicRepathTimer = -1, barkTimer = -1, growlTimer = -1, attackTimer = -1;
    /// <summary>
    /// playing is true while a one-shot or idle sound is playing, and it blocks new barks, growls,
    /// panics and attack sounds from overlapping.
    /// </summary>
    private bool wasReceived, friendly, playing;
    /// <summary>
    /// grounded is this class's own landing record; Update compares it with the motor's grounded
    /// flag to detect take-off and touchdown.
    /// </summary>
    private bool grounded = true, waiting, reached;
    /// <summary>
    /// Kept so IsDead can restore the tag after a death has switched it to Flesh.
    /// </summary>
    private string lookFromTag = "Enemy";
    private float vol;
    #endregion

    #region Start, OnEnable and OnDisable
    /// <summary>
    /// Caches components and prepares the legacy animation states, and assumes that lookFrom, cd
    /// and an AudioSource exist. Each optional feature is switched on only when its clips are
    /// assigned: jumping needs jumpAnim and idling needs idleAnimations.
    /// </summary>
    public virtual void Start()
    {
        t = transform;
        initialPosition = t.position;
        // The side is read from the lookFrom tag. With neither tag, friendly keeps its default of
        // false and FindClosest looks for the player and Friend-tagged objects.
        if (lookFrom.CompareTag("Enemy"))
            friendly = false;
        else if (lookFrom.CompareTag("Friend"))
            friendly = true;
        lookFromTag = lookFrom.tag;

        a = GetComponentInChildren<Animation>();
        avatar = GetComponentInChildren<Animator>();
        player = LevelStatus.playerObject.transform;
        controller = GetComponent<CharacterController>();
        cm = GetComponent<CharacterMotor>();
        cd = GetComponent<CharacterDamage>();
        agent = GetComponent<NavMeshAgent>();
        // The agent only plans the route. Movement goes through the CharacterController and the
        // motor, and FindPath reads agent.steeringTarget each frame.
        if (agent != null)
        {
            // Don't update position automatically
            agent.updatePosition = false;
            agent.updateRotation = false;
        }
        headLookControl = GetComponent<HeadLookController>();
        // Without a LegAnimator, the footprint script takes its feet from this component, and
        // Update sends the FootPrint messages itself.
        if (animalNoLocomotion.hasNoLocomotion && cd.footprintsScript != null)
        {
            cd.footprintsScript.leftFoot = animalNoLocomotion.leftFoot;
            cd.footprintsScript.rightFoot = animalNoLocomotion.rightFoot;
            cd.footprintsScript.alternative = false;
        }
        audio.loop = false;
        // The base volume is read once here, and every later sound is scaled from it.
        vol = audio.volume;

        if (a != null && attackAnim.Length > 0 && useAttackAnim)
        {
            foreach (AnimationClip attackClip in attackAnim)
            {
                // Each attack clip is copied under an UpperBody name so it can play on layer 2,
                // masked to the spine when one is given. It then blends over movement instead of
                // replacing it.
                a.AddClip(a[attackClip.name].clip, attackClip.name + "UpperBody");
                if (attackAnimSpine != null)
                    a[attackClip.name + "UpperBody"].AddMixingTransform(attackAnimSpine);
                a[attackClip.name + "UpperBody"].wrapMode = WrapMode.Once;
                if (attackAnimSpine != null || animalNoLocomotion.hasNoLocomotion)
                    a[attackClip.name + "UpperBody"].layer = 2;
            }
        }

        if (animalJumping.jumpAnim.Length > 0)
        {
            if (a != null)
            {
                foreach (AnimationClip jumpClip in animalJumping.jumpAnim)
                {
                    // ClampForever holds the last jump frame until Update detects landing and
                    // stops the clip or crossfades away from it.
                    a[jumpClip.name].wrapMode = WrapMode.ClampForever;
                    if (animalNoLocomotion.hasNoLocomotion)
                        a[jumpClip.name].layer = 1;
                }
            }
            animalJumping.doJumping = true;
            // Starting ungrounded makes Update run its landing branch as soon as the motor reports
            // ground; with fallingTimer at zero this only settles the state.
            grounded = false;
        }

        if (animalIdle.idleAnimations.Length > 0)
        {
            if (a != null)
            {
                for (int i = 0; i < animalIdle.idleAnimations.Length; i++)
                    if (animalIdle.idleAnimations[i] != null)
                        if (animalIdle.idleAnimSpine != null)
                        {
                            // With an idle spine, the idle clips are copied as idleAnimation0,
                            // idleAnimation1 and so on, masked, and put on layer 2. Update looks
                            // them up by these names.
                            a.AddClip(animalIdle.idleAnimations[i], "idleAnimation" + i);
                            a["idleAnimation" + i].AddMixingTransform(animalIdle.idleAnimSpine);
                            a["idleAnimation" + i].layer = 2;
                        }
                        else if (animalNoLocomotion.hasNoLocomotion)
                            a[animalIdle.idleAnimations[i].name].layer = 1;
            }
            animalIdle.doWaiting = true;
        }

        // The Front array doubles as the switch for its whole set. If any of the back, left or
        // right arrays is empty, the set is disabled, so later code checks only the Front length
        // before indexing all four directions.
        if (animalDamage.impactBack.Length == 0 || animalDamage.impactLeft.Length == 0 || animalDamage.impactRight.Length == 0)
            animalDamage.impactFront = new AnimationClip[0];
        if (animalDamage.impactHeavyBack.Length == 0 || animalDamage.impactHeavyLeft.Length == 0 || animalDamage.impactHeavyRight.Length == 0)
            animalDamage.impactHeavyFront = new AnimationClip[0];
        if (animalDamage.deathBack.Length == 0 || animalDamage.deathLeft.Length == 0 || animalDamage.deathRight.Length == 0)
            animalDamage.deathFront = new AnimationClip[0];

        if (a != null)
        {
            if (animalDamage.impactFront.Length > 0)
            {
                SetupAnimations(animalDamage.impactFront, false);
                SetupAnimations(animalDamage.impactBack, false);
                SetupAnimations(animalDamage.impactLeft, false);
                SetupAnimations(animalDamage.impactRight, false);
            }
            if (animalDamage.impactHeavyFront.Length > 0)
            {
                SetupAnimations(animalDamage.impactHeavyFront, false);
                SetupAnimations(animalDamage.impactHeavyBack, false);
                SetupAnimations(animalDamage.impactHeavyLeft, false);
                SetupAnimations(animalDamage.impactHeavyRight, false);
            }
            if (animalDamage.deathFront.Length > 0)
            {
                SetupAnimations(animalDamage.deathFront, false);
                SetupAnimations(animalDamage.deathBack, false);
                SetupAnimations(animalDamage.deathLeft, false);
                SetupAnimations(animalDamage.deathRight, false);
            }

            // With automatic play off, nothing starts until Update or IsDead picks a clip.
            a.playAutomatically = false;
            if (animalNoLocomotion.hasNoLocomotion)
            {
                if (animalNoLocomotion.standingAnim != null)
                    a[animalNoLocomotion.standingAnim.name].wrapMode = WrapMode.Loop;
                if (animalNoLocomotion.walkAnim != null)
                    a[animalNoLocomotion.walkAnim.name].wrapMode = WrapMode.Loop;
                if (animalNoLocomotion.runAnim != null)
                    a[animalNoLocomotion.runAnim.name].wrapMode = WrapMode.Loop;
            }
            else
            {
                // The leg-animation path requires a LegAnimator on this object and starts it
                // automatically.
                la = GetComponent<LegAnimator>();
                la.startAutomatically = true;
            }
        }
    }

    /// <summary>
    /// Makes damage clips hold their last frame until PlayDamageAnim or IsDead stops them. Layer
    /// 100 puts them above every other layer when fixed locomotion clips are in use.
    /// </summary>
    public virtual void SetupAnimations(AnimationClip[] damageAnimations, bool additive)
    {
        foreach (AnimationClip damageClip in damageAnimations)
        {
            a[damageClip.name].wrapMode = WrapMode.ClampForever;
            if (additive)
                a[damageClip.name].blendMode = AnimationBlendMode.Additive;
            if (animalNoLocomotion.hasNoLocomotion)
                a[damageClip.name].layer = 100;
        }
    }

    /// <summary>
    /// Runs on every enable and clears the previous life's flags before restarting behaviour. On
    /// the first enable Start has not run yet, so IsDead finds a, avatar and cm null and skips the
    /// parts that need them.
    /// </summary>
    public virtual void OnEnable()
    {
        IsDead();
        StartCoroutine(FindPlayer());
    }

    public virtual void OnDisable()
    {
        wasDetected = false;
    }

    public virtual IEnumerator FindPlayer()
    {
        // Yielding a value that is not a yield instruction only waits one frame, so Patrol and the
        // step sounds begin on the next frame.
        yield return Time.timeSinceLevelLoad > 0;
        StartCoroutine(Patrol());
        StartCoroutine(PlayStepSounds());
    }

    /// <summary>
    /// Each frame it turns the body toward facingDirection, runs the jump and fall state machine,
    /// picks idle animations, and then drives the fixed locomotion clips or the Animator
    /// parameters.
    /// </summary>
    public virtual void Update()
    {
        UpdateFacingDirection();
        velocityMagnitude = controller.velocity.magnitude;

        if (usePathfinding == AnimalPathType.AStar)
            Debug.DrawLine(t.position, currentWaypoint, Color.blue);
        if (target != null && target.gameObject.activeInHierarchy)
        {
            Debug.DrawLine(t.position, target.position, Color.red);
            Debug.DrawRay(target.position, Vector3.up * 10, Color.red);
        }

        // Only one branch runs per frame, in this priority: a requested jump, walking off a ledge,
        // landing, counting fall time, then tracking the highest point reached.
        if (animalJumping.doJumping)
            if (cm.inputJump)
            {
                // Consumes the jump request that Shoot sets, so the jump clip starts once per
                // jump.
                cm.inputJump = false;
                grounded = false;
                animalJumping.jump = true;
                // startingHeight is raised while airborne to the highest point reached, so fall
                // damage is measured from the apex.
                animalJumping.startingHeight = t.position.y;
                int i = Random.Range(0, animalJumping.jumpAnim.Length);
                if (a != null)
                {
                    animalJumping.jumpingAnimation = animalJumping.jumpAnim[i];
                    a.CrossFade(animalJumping.jumpingAnimation.name, 0.1f);
                    a[animalJumping.jumpingAnimation.name].time = animalJumping.jumpTimeStart;
                    a[animalJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
                }
                else
                {
                    randomJumping = i;
                    avatar.SetBool("jump", true);
                }
            }
            else if (grounded && !cm.grounded)
            {
                animalJumping.startingHeight = t.position.y;
                grounded = false;
            }
            else if (!grounded && cm.grounded)
            {
                // Only falls longer than fallTimeThreshold play the landing sound or deal damage,
                // so small drops and bumps are ignored.
                if (animalJumping.fallingTimer > animalJumping.fallTimeThreshold)
                {
                    if (animalJumping.landingSound != null && !cd.inWater && !cd.underWater)
                        audio.PlayOneShot(animalJumping.landingSound, vol * AudioListener.volume);
                    // The drop height picks the damage: at least deadHeight applies 150, otherwise
                    // at least injuredHeight applies 50 together with the landing velocity. Being
                    // underwater suppresses both.
                    if (animalJumping.fallingDamage && !cd.underWater)
                        if (Mathf.Abs(animalJumping.startingHeight - t.position.y) >= animalJumping.deadHeight)
                            BroadcastMessage("ApplyDamage", new DamageInfo(150, Vector3.zero, DamageType.Fall, false));
                        else if (Mathf.Abs(animalJumping.startingHeight - t.position.y) >= animalJumping.injuredHeight)
                            BroadcastMessage("ApplyDamage", new DamageInfo(50, controller.velocity, DamageType.Fall, false));
                }
                // The jump pose is left after a real jump or a long fall. A short fall never
                // started a jump clip, so there is nothing to undo.
                if (animalJumping.jump || (!animalJumping.jump && animalJumping.fallingTimer > animalJumping.fallTimeThreshold))
                    if (a != null)
                        if (!animalNoLocomotion.hasNoLocomotion)
                            a.CrossFade(locomotionAnim, 0.1f);
                        else
                            a.Stop(animalJumping.jumpingAnimation.name);
                    else
                        avatar.SetBool("jump", false);
                animalJumping.fallingTimer = 0;
                animalJumping.jump = false;
                grounded = true;
            }
            else if (!grounded && animalJumping.fallingTimer < animalJumping.fallTimeThreshold)
            {
                // Once a fall without a jump outlasts the threshold, a random jump clip is played
                // as the falling pose.
                animalJumping.fallingTimer += Time.deltaTime;
                if (animalJumping.fallingTimer >= animalJumping.fallTimeThreshold && !animalJumping.jump)
                {
                    int i = Random.Range(0, animalJumping.jumpAnim.Length);
                    if (a != null)
                    {
                        animalJumping.jumpingAnimation = animalJumping.jumpAnim[i];
                        a.CrossFade(animalJumping.jumpingAnimation.name, 0.2f);
                        a[animalJumping.jumpingAnimation.name].time = animalJumping.jumpTimeStart;
                        a[animalJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
                    }
                    else
                    {
                        randomJumping = i;
                        avatar.SetBool("jump", true);
                    }
                }
            }
            else if (!grounded)
                if (t.position.y > animalJumping.startingHeight)
                    animalJumping.startingHeight = t.position.y;

        if (animalIdle.doWaiting)
        {
            // Any movement, time in the air, detection, received target or danger cancels idling,
            // and through StopIdle restarts the stillness timer.
            if (velocityMagnitude > .01f || !grounded || wasDetected || wasReceived || danger)
                StopIdle();

            // Starts an idle after idleTimeThreshold seconds of stillness, or chains the next idle
            // when the current one ends. The legacy path checks the clip's time, and the Animator
            // path checks a stored end time.
            if (!waiting && Time.time > animalIdle.idleTimer + animalIdle.idleTimeThreshold ||
                waiting && (a != null ? a[animalIdle.waitingAnimation.name].time >= animalIdle.waitingAnimation.length : Time.time >= animalIdle.idleLengthTimer))
            {
                int i = Random.Range(0, animalIdle.idleAnimations.Length);
                randomWaiting = i;
                if (a != null && animalIdle.idleAnimSpine != null)
                    animalIdle.waitingAnimation = a["idleAnimation" + i].clip;
                else
                    animalIdle.waitingAnimation = animalIdle.idleAnimations[i];
                if (a != null)
                {
                    a[animalIdle.waitingAnimation.name].time = 0;
                    a[animalIdle.waitingAnimation.name].wrapMode = WrapMode.ClampForever;
                    a.CrossFade(animalIdle.waitingAnimation.name, 0.3f);
                }
                else
                {
                    animalIdle.idleLengthTimer = Time.time + animalIdle.waitingAnimation.length;
                    avatar.SetBool("idle", true);
                }

                // Idle sounds are paired with idle clips by index. A missing entry stops any idle
                // sound still playing.
                if (animalIdle.idleSounds.Length > i && animalIdle.idleSounds[i] != null)
                {
                    audio.clip = animalIdle.idleSounds[i];
                    audio.volume = vol;
                    audio.Play();
                    playing = true;
                }
                else
                {
                    audio.Stop();
                    playing = false;
                }
                waiting = true;
            }
        }

        if (animalNoLocomotion.hasNoLocomotion)
        {
            // The sign of the local forward velocity lets the walk and run clips play backwards
            // while the creature reverses, as during Retreat.
            localVelocity = t.InverseTransformDirection(controller.velocity);
            // Clip choice: standing at or below minMovementSpeed, walking when the motor's speed
            // cap is at or below walkSpeed, running when it is above.
            if (velocityMagnitude <= animalMovement.minMovementSpeed)
                if (a != null)
                    a.CrossFade(animalNoLocomotion.standingAnim.name, 0.3f);
                else
                {
                    avatar.speed = 1;
                    avatar.SetFloat("speed", 0);
                }
            else if (cm.movement.maxForwardSpeed <= animalMovement.walkSpeed)
            {
                if (a != null)
                {
                    a.CrossFade(animalNoLocomotion.walkAnim.name, 0.3f);
                    // Playback rate follows the actual speed. With walkSpeed 2 and a velocity of 3
                    // the ratio is 1.5, clamped into 0.5–2, then multiplied by speedMultiplier and
                    // the direction sign.
                    a[animalNoLocomotion.walkAnim.name].speed = animalNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / animalMovement.walkSpeed, 0.5f, 2) * Mathf.Sign(localVelocity.z);
                }
                else
                {
                    avatar.speed = animalNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / animalMovement.walkSpeed, 0.5f, 2);
                    avatar.SetFloat("speed", 0.5f);
                }

                if (grounded && Time.time > animalNoLocomotion.footstepTimer)
                {
                    // Footprints alternate through swapFoot. If leftFoot is unset, every print
                    // uses the right foot.
                    if (animalNoLocomotion.leftFoot != null && animalNoLocomotion.swapFoot)
                    {
                        BroadcastMessage("FootPrint", animalNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
                        animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
                    }
                    else if (animalNoLocomotion.rightFoot != null)
                    {
                        BroadcastMessage("FootPrint", animalNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
                        animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
                    }
                    BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
                    // The next step comes after half a clip cycle, giving two steps per loop: a 1
                    // second clip at speed 2 steps every 0.25 seconds.
                    if (a != null)
                        animalNoLocomotion.footstepTimer = Time.time + 0.5f * a[animalNoLocomotion.walkAnim.name].length / Mathf.Abs(a[animalNoLocomotion.walkAnim.name].speed);
                    else
                        animalNoLocomotion.footstepTimer = Time.time + 0.5f * animalNoLocomotion.walkAnim.length / Mathf.Abs(avatar.speed);
                }
            }
            else if (cm.movement.maxForwardSpeed > animalMovement.walkSpeed)
            {
                if (a != null)
                {
                    a.CrossFade(animalNoLocomotion.runAnim.name, 0.3f);
                    // Same as walking, but the rate is measured against runSpeed.
                    a[animalNoLocomotion.runAnim.name].speed = animalNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / animalMovement.runSpeed, 0.5f, 2) * Mathf.Sign(localVelocity.z);
                }
                else
                {
                    avatar.speed = animalNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / animalMovement.runSpeed, 0.5f, 2);
                    avatar.SetFloat("speed", 1);
                }

                if (grounded && Time.time > animalNoLocomotion.footstepTimer)
                {
                    if (animalNoLocomotion.leftFoot != null && animalNoLocomotion.swapFoot)
                    {
                        BroadcastMessage("FootPrint", animalNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
                        animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
                    }
                    else if (animalNoLocomotion.rightFoot != null)
                    {
                        BroadcastMessage("FootPrint", animalNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
                        animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
                    }
                    BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
                    if (a != null)
                        animalNoLocomotion.footstepTimer = Time.time + 0.5f * a[animalNoLocomotion.runAnim.name].length / Mathf.Abs(a[animalNoLocomotion.runAnim.name].speed);
                    else
                        animalNoLocomotion.footstepTimer = Time.time + 0.5f * animalNoLocomotion.runAnim.length / Mathf.Abs(avatar.speed);
                }
            }
        }

        // Animator-driven creatures read their state from these parameters every frame. waiting is
        // damped over speedDampTime so idle variants blend.
        if (a == null)
        {
            if (animalNoLocomotion.hasNoLocomotion)
                avatar.SetFloat("backwards", localVelocity.z >= 0 ? 0 : 1);
            avatar.SetFloat("jumping", randomJumping);
            avatar.SetFloat("firing", randomAttack);
            avatar.SetFloat("fire", !attack ? 0 : 1);
            avatar.SetFloat("waiting", randomWaiting, speedDampTime, Time.deltaTime);
        }
    }
    #endregion

    #region Other Functions
    /// <summary>
    /// Sets the motor's forward speed cap, which MoveTowards then scales by alignment. Speeds at or
    /// below minMovementSpeed zero the move input instead and leave the cap unchanged. In water
    /// deeper than depthToReduceSpeed, or underwater, the cap is multiplied by waterMultiplier.
    /// </summary>
    public virtual void SetSpeed(float speed)
    {
        if (cm == null)
            return;
        if (speed <= animalMovement.minMovementSpeed)
            cm.inputMoveDirection = Vector3.zero;
        else
            cm.movement.maxForwardSpeed = (cd.waterScript != null && cd.waterScript.waterDepth > animalMovement.depthToReduceSpeed) || cd.underWater ?
            speed * animalMovement.waterMultiplier : speed;
    }

    /// <summary>
    /// Moves one frame's worth toward the destination in the chosen path mode. Callers set the
    /// speed with SetSpeed first, because MoveTowards multiplies whatever cap is already there.
    /// </summary>
    public virtual void FindPath(Vector3 destination)
    {
        if (!enabled)
            return;

        if (usePathfinding == AnimalPathType.Internal)
        {
            // The destination is re-sent at most once per jittered interval; with
            // internalRepathRate 0.5 that is every 0.375 to 0.625 seconds.
            if (Time.time > internalRepathTimer)
            {
                agent.destination = destination;
                internalRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * internalRepathRate;
            }
            foreach (Vector3 corner in agent.path.corners)
                Debug.DrawRay(corner, Vector3.up * 2, Color.yellow);
            MoveTowards(agent.steeringTarget);
        }
        else if (usePathfinding == AnimalPathType.AStar)
        {
            // AStar mode only passes the goal on. The creature heads for currentWaypoint, which
            // changes only when CurrentWaypoint is called or IsDead resets it.
            SendMessage("TargetPosition", destination, SendMessageOptions.DontRequireReceiver);
            MoveTowards(currentWaypoint);
        }
        else
            MoveTowards(destination);
    }

    public virtual void CurrentWaypoint(Vector3 position)
    {
        currentWaypoint = position;
    }

    /// <summary>
    /// Snaps to the waypoint in waypointsGroupName nearest the creature and then advances from it,
    /// so the creature heads away rather than back to that point.
    /// </summary>
    public virtual void NextWaypoint()
    {
        curWayPoint = AutoWayPoint.FindClosest(t.position, waypointsGroupName);
        if (curWayPoint != null)
            curWayPoint = PickNextWaypoint(curWayPoint);
    }

    /// <summary>
    /// A loop that never ends by itself. Each pass picks a behaviour, waits for that coroutine to
    /// finish, and then continues along the patrol route.
    /// </summary>
    public virtual IEnumerator Patrol()
    {
        curWayPoint = AutoWayPoint.FindClosest(t.position, waypointsGroupName);
        for (;;)
        {
            // A lost or disabled target also clears detection, so the checks below start fresh.
            if (target == null || !target.gameObject.activeInHierarchy)
            {
                wasDetected = false;
                wasReceived = false;
            }
            if (FindClosest() != null)
                target = FindClosest().transform;
            // The order sets the priority: danger always flees, then a seen or received target is
            // engaged, then a friendly creature follows the player.
            if (danger)
                yield return StartCoroutine("StopAttack");
            else if (CanSeeTarget(target, sightRange) || wasReceived)
            {
                if (barkSound.Length > 0 && Time.time > barkTimer && !playing)
                {
                    StartCoroutine(PlaySounds(barkSound[Random.Range(0, barkSound.Length)], vol));
                    barkTimer = Time.time + Random.Range(0.75f, 1.25f) * barkInterval;
                    // Allies are alerted only when a bark plays, so alerts are limited by
                    // barkInterval.
                    SendEnemy();
                }
                wasDetected = true;
                // Rolled on each engagement: with fleeProbability 0.3, about three encounters in
                // ten end in flight.
                if (Random.value <= Mathf.Clamp01(fleeProbability))
                    yield return StartCoroutine("StopAttack");
                else
                    yield return StartCoroutine("AttackPlayer");
            }

            else
            {
                if (friendly && !wasReceived)
                    if (playerDetected || CanSeeTarget(player, sightRange))
                    {
                        playerDetected = true;
                        yield return StartCoroutine("GoTogether");
                    }
            }

            SetHeadLookEffect(target, 0, 0, 3);
            Vector3 gotoPoint = new Vector3();
            // With no waypoint in the group, the creature walks back to where it started.
            if (curWayPoint == null)
                gotoPoint = initialPosition;
            else
            {
                gotoPoint = curWayPoint.transform.position;
                patrolPauseTime = curWayPoint.pauseTime;
            }
            // On arrival the next waypoint is picked before idling, so after the pause the walk
            // resumes toward it.
            if (Vector3.Distance(gotoPoint, t.position) < pickNextWaypointDistance)
            {
                if (curWayPoint != null)
                    curWayPoint = PickNextWaypoint(curWayPoint);
                yield return StartCoroutine("Idle");
            }
            SetSpeed(animalMovement.walkSpeed);
            FindPath(gotoPoint);
            yield return 0;
        }
    }

    /// <summary>
    /// Stands still for the waypoint's pause time, varied by up to 25% either way. It ends early on
    /// danger, on a received target or when a target is visible.
    /// </summary>
    public virtual IEnumerator Idle()
    {
        wasDetected = false;
        float timeout = Random.Range(0.75f, 1.25f) * patrolPauseTime;
        while (timeout > 0)
        {
            if (FindClosest() != null)
                target = FindClosest().transform;
            if (danger || wasReceived || CanSeeTarget(target, sightRange))
                break;
            SetHeadLookEffect(target, 0, 0, 3);
            SetSpeed(0);

            timeout -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Ends an idle pose and its sound if one is playing, and always resets idleTimer so the
    /// stillness countdown restarts. Update calls it every frame while the creature moves.
    /// </summary>
    public virtual void StopIdle()
    {
        if (waiting)
        {
            if (a != null)
            {
                if (animalIdle.idleAnimSpine != null || animalNoLocomotion.hasNoLocomotion)
                    a.Stop(animalIdle.waitingAnimation.name);
                else if (grounded)
                    a.CrossFade(locomotionAnim, 0.3f);
            }
            else
                avatar.SetBool("idle", false);
            if (animalIdle.idleSounds.Length > 0)
            {
                audio.Stop();
                playing = false;
            }
        }
        animalIdle.idleTimer = Time.time;
        waiting = false;
    }

    /// <summary>
    /// A flight loop despite its name. It runs from dangerEnemy along waypoints chosen to lead
    /// away, plays panic sounds, and ends only after the flee time passes with the target out of
    /// sight or with danger set.
    /// </summary>
    public virtual IEnumerator StopAttack()
    {
        // Recording the threat makes PickNextWaypoint choose, among all waypoints, the one most
        // directly away from it.
        dangerEnemy = target;
        if (curWayPoint != null)
            curWayPoint = PickNextWaypoint(curWayPoint);
        float fleeTimer = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;
        for (;;)
        {
            if (FindClosest() != null)
                target = FindClosest().transform;
            if (!cd.underWater && panicSound.Length > 0 && Time.time > panicTimer && !playing)
            {
                StartCoroutine(PlaySounds(panicSound[Random.Range(0, panicSound.Length)], vol));
                panicTimer = Time.time + Random.Range(0.75f, 1.25f) * panicInterval;
            }
            if (Time.time > fleeTimer)
            {
                // If the target is still visible, the flight is extended by another randomized
                // minFleeTime.
                if (CanSeeTarget(target, sightRange) && !danger)
                {
                    fleeTimer = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;
                }
                else
                {
                    // Clearing danger and dangerEnemy before re-picking sends PickNextWaypoint
                    // back to following connections ahead of the creature.
                    danger = false;
                    wasDetected = false;
                    wasReceived = false;
                    dangerEnemy = null;
                    curWayPoint = AutoWayPoint.FindClosest(t.position, waypointsGroupName);
                    if (curWayPoint != null)
                        curWayPoint = PickNextWaypoint(curWayPoint);
                    break;
                }
            }
            SetHeadLookEffect(target, 0, 0, 3);

            // Repaths away from the threat on the panic interval, when a new target appears
            // outside danger mode, or on reaching the current waypoint.
            if (Time.time > panicRepathTimer || (!danger && dangerEnemy != target) || (curWayPoint != null && Vector3.Distance(curWayPoint.transform.position, t.position) < pickNextWaypointDistance))
            {
                dangerEnemy = target;
                if (curWayPoint != null)
                    curWayPoint = PickNextWaypoint(curWayPoint);
                panicRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * panicRepathInterval;
            }
            if (curWayPoint != null)
            {
                SetSpeed(animalMovement.runSpeed);
                FindPath(curWayPoint.transform.position);
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Friendly creatures follow the player here until the player is lost or beyond sightRange,
    /// danger arises, a target comes within attackRange, or a target is received.
    /// </summary>
    public virtual IEnumerator GoTogether()
    {
        reached = false;
        for (;;)
        {
            if (player == null || !player.gameObject.activeInHierarchy || danger)
            {
                playerDetected = false;
                break;
            }
            if (FindClosest() != null)
                target = FindClosest().transform;
            if (CanSeeTarget(target, attackRange) || wasReceived)
                break;

            float distance = Vector3.Distance(t.position, player.position);
            if (distance > sightRange)
            {
                playerDetected = false;
                break;
            }
            SetHeadLookEffect(player, 0, 1, 3);
            SetSpeed(distance <= attackRange ? animalMovement.walkSpeed : animalMovement.runSpeed);

            if (CanSeeTarget(player, sightRange))
            {
                Vector3 forward = t.TransformDirection(Vector3.forward);
                Vector3 targetDirection = player.position - t.position;
                targetDirection.y = 0;
                float angle = Vector3.Angle(targetDirection, forward);

                // Hysteresis: the creature stops inside 5 units and does not follow again until
                // the player is beyond 15. At 10 units a creature that has arrived stays put,
                // while one still approaching keeps walking.
                if (distance < 5)
                {
                    reached = true;
                    SetSpeed(0);
                }
                if (!reached ? distance > 5 : distance > 15)
                {
                    FindPath(player.position);
                    if (distance > 15)
                        reached = false;
                }
            }
            else
            {
                // With the player out of sight, it searches toward the player's live position and
                // then resumes following.
                yield return StartCoroutine("SearchPlayer", player);
                reached = false;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// True only for an active target within distanceToTarget whose transform is what the line-cast
    /// from lookFrom hits first; any other hit counts as blocked.
    /// </summary>
    public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
    {
        if (target == null || !target.gameObject.activeInHierarchy || Vector3.Distance(t.position, target.position) > distanceToTarget)
            return false;
        RaycastHit hit;
        return Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value) && hit.transform == target;
    }

    /// <summary>
    /// Patrol, Idle, AttackPlayer and GoTogether check this flag and hand over to StopAttack.
    /// </summary>
    public virtual void Danger()
    {
        danger = true;
    }

    /// <summary>
    /// Shares the current target with same-side creatures within sightRange (Enemy tags for hostile
    /// creatures, Friend tags for friendly ones). It skips this creature's own lookFrom and
    /// messages each collider's root.
    /// </summary>
    public virtual void SendEnemy()
    {
        Collider[] cols = Physics.OverlapSphere(t.position, sightRange, lookFromLayerMask);
        foreach (Collider col in cols)
            if (col.CompareTag(!friendly ? "Enemy" : "Friend"))
                if (col.transform != lookFrom)
                    col.transform.root.SendMessage("SetEnemy", target, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// After a one second delay, adopts the shared enemy only if receiveEnemies is on and there is
    /// no live target. wasReceived then lets Patrol engage without line of sight.
    /// </summary>
    public virtual IEnumerator SetEnemy(Transform enemy)
    {
        yield return new WaitForSeconds(1);
        if (receiveEnemies && enemy != null)
            if (target == null || !target.gameObject.activeInHierarchy)
            {
                target = enemy;
                wasReceived = true;
            }
    }

    /// <summary>
    /// One attack, skipped entirely while busy: sets attack, plays a sound, optionally asks the
    /// motor to jump, and plays an upper-body attack clip while the head stays on the target.
    /// </summary>
    public virtual IEnumerator Shoot()
    {
        if (!busy)
        {
            attack = true;

            if (attackSound.Length > 0 && !playing)
                StartCoroutine(PlaySounds(attackSound[Random.Range(0, attackSound.Length)], vol));
            if (jumpWhenAttack)
            {
                // On the upsidedown motor the jump height scales with target distance: 4 units
                // with extraHeight 0.5 gives a baseHeight of 2.
                if (cm.upsidedown)
                    cm.jumping.baseHeight = Vector3.Distance(t.position, target.position) * cm.jumping.extraHeight;
                cm.inputJump = true;
            }

            if (attackAnim.Length > 0 && useAttackAnim)
            {
                int i = Random.Range(0, attackAnim.Length);
                randomAttack = i;
                attackAnimation = attackAnim[i];
                if (a != null)
                    a.CrossFade(attackAnimation.name + "UpperBody", 0.2f);
                float attackTimer = attackAnimation.length;
                // A damage reaction sets busy, which cuts the attack clip short.
                while (attackTimer > 0)
                {
                    if (busy)
                    {
                        if (a != null)
                            a.Stop(attackAnimation.name + "UpperBody");
                        else
                            attack = false;
                        yield break;
                    }
                    else
                        SetHeadLookEffect(target, 1, 0, 3);
                    attackTimer -= Time.deltaTime;
                    yield return null;
                }
                if (a != null && !animalNoLocomotion.hasNoLocomotion && cd.hitPoints > 0)
                    a.CrossFade(locomotionAnim, 0.1f);
                // With jumpWhenAttack, attack stays true until AttackPlayer finds the target
                // beyond jumpRange.
                if (!jumpWhenAttack)
                    attack = false;
            }
            else if (!jumpWhenAttack)
                attack = false;
        }
    }

    /// <summary>
    /// Chase loop: walks toward a target beyond attackRange, runs within it, and attacks inside
    /// jumpRange when facing it. It exits on danger, a lost target, a target beyond sightRange that
    /// was not received, a failed search, or a backwards retreat.
    /// </summary>
    public virtual IEnumerator AttackPlayer()
    {
        bool stop = false;
        for (;;)
        {
            if (danger || target == null || !target.gameObject.activeInHierarchy)
                break;
            if (FindClosest() != null)
                target = FindClosest().transform;
            float distanceToTarget;
            // On the upsidedown motor the height difference is ignored, so a target overhead still
            // counts as close.
            if (cm.upsidedown)
            {
                Vector3 targetAltitude = target.position;
                targetAltitude.y = t.position.y;
                distanceToTarget = Vector3.Distance(t.position, targetAltitude);
            }
            else
                distanceToTarget = Vector3.Distance(t.position, target.position);
            if (!(distanceToTarget <= sightRange) && !wasReceived)
                break;

            if (CanSeeTarget(target, sightRange))
            {
                if (barkSound.Length > 0 && Time.time > barkTimer && !playing)
                {
                    StartCoroutine(PlaySounds(barkSound[Random.Range(0, barkSound.Length)], vol));
                    barkTimer = Time.time + Random.Range(0.75f, 1.25f) * barkInterval;
                }
                wasDetected = true;

                Vector3 forward = t.TransformDirection(Vector3.forward);
                Vector3 targetDirection = target.position - t.position;
                targetDirection.y = 0;
                float angle = Vector3.Angle(targetDirection, forward);

                if (distanceToTarget > attackRange)
                {
                    SetSpeed(animalMovement.walkSpeed);
                    if (growlSound.Length > 0 && Time.time > growlTimer && !playing)
                    {
                        StartCoroutine(PlaySounds(growlSound[Random.Range(0, growlSound.Length)], vol));
                        growlTimer = Time.time + Random.Range(0.75f, 1.25f) * growlInterval;
                    }
                }
                else
                    SetSpeed(animalMovement.runSpeed);

                // Outside jumpRange the retreat latch resets, so each new approach gets one fresh
                // retreat roll.
                if (distanceToTarget > jumpRange)
                {
                    stop = false;
                    if (jumpWhenAttack)
                        attack = false;

                    SetHeadLookEffect(target, 0, 1, 3);
                    FindPath(target.position);
                }
                else
                {
                    SetHeadLookEffect(target, 0, 1, 3);
                    if (stopWhenAttack)
                        RotateTowards(target.position);
                    else
                        MoveTowards(target.position);

                    // Attacks only while the flat angle to the target is below attackAngle, at
                    // most once per randomized attackInterval. SendEnemy after each attack keeps
                    // allies informed.
                    if (angle < attackAngle)
                    {
                        if (Time.time > attackTimer)
                        {
                            yield return StartCoroutine("Shoot");

                            SendEnemy();
                            attackTimer = Time.time + Random.Range(0.75f, 1.25f) * attackInterval;
                        }
                    }
                    else if (!stop)
                    {
                        stop = true;
                        if (Random.value <= Mathf.Clamp01(retreatProbability))
                        {
                            // The retreat point is retreatDistance minus the current distance
                            // further from the target: with retreatDistance 3 at distance 2, it
                            // lies 1 unit further away.
                            Vector3 position = t.position - targetDirection.normalized * (retreatDistance - distanceToTarget);
                            yield return StartCoroutine("Retreat", position);
                            if (retreatBackwards)
                            {
                                wasReceived = false;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // With the target out of sight, the creature hunts its position and gives up if
                // the target is still unseen afterwards.
                wasReceived = false;
                yield return StartCoroutine("SearchPlayer", target);
                if (!CanSeeTarget(target, sightRange))
                    break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Retreats for retreatDistance / runSpeed seconds, for example 3 / 6 = 0.5 s. It either
    /// reverses without turning or paths to the point.
    /// </summary>
    public virtual IEnumerator Retreat(Vector3 position)
    {
        float timeout = retreatDistance / animalMovement.runSpeed;
        while (timeout > 0)
        {
            SetHeadLookEffect(target, 0, 1, 3);
            SetSpeed(animalMovement.runSpeed);
            if (retreatBackwards)
                MoveBackwards(position);
            else
                FindPath(position);

            timeout -= Time.deltaTime;
            yield return null;
        }
    }

    public virtual IEnumerator SearchPlayer(Transform @object)
    {
        float searchTime = @object == target ? Random.Range(searchTimeMin, searchTimeMax) : Random.Range(60, 120);
        // For roughly the first intuitiveSearchTime seconds the target's live position is
        // followed, and then it freezes. With searchTime 40 and a factor of 1, tracking stops once
        // 36 seconds remain.
        float goForward = searchTime - Random.Range(0.8f, 1.25f) * intuitiveSearchTime;
        Vector3 lastSeenPosition = new Vector3();
        while (searchTime > 0)
        {
            if (@object == null || !@object.gameObject.activeInHierarchy || danger)
                break;
            if (friendly && @object == player && (CanSeeTarget(player, sightRange) || Vector3.Distance(t.position, player.position) > sightRange))
                break;
            if (FindClosest() != null)
                target = FindClosest().transform;
            if (CanSeeTarget(target, sightRange))
                break;

            if (@object == target)
            {
                if (searchTime > goForward)
                    lastSeenPosition = target.position;
            }
            else
                lastSeenPosition = player.position;

            SetHeadLookEffect(@object, 0, 1, 3);
            if (@object == target && barkSound.Length > 0 && Time.time > barkTimer && !attack && !playing)
            {
                StartCoroutine(PlaySounds(barkSound[Random.Range(0, barkSound.Length)], vol));
                barkTimer = Time.time + Random.Range(0.75f, 1.25f) * barkInterval;
            }
            SetSpeed(animalMovement.runSpeed);
            FindPath(lastSeenPosition);
            searchTime -= Time.deltaTime;
            yield return 0;
        }
    }

    /// <summary>
    /// Loops forever, playing walk or run clips while grounded and moving faster than 0.3. A speed
    /// cap above walkSpeed picks the run clips.
    /// </summary>
    public virtual IEnumerator PlayStepSounds()
    {
        for(;;)
        {
            if (controller.isGrounded && velocityMagnitude > 0.3f && (walkSounds.Length > 0 || runSounds.Length > 0))
            {
                if (walkSounds.Length > 0 && !(cm.movement.maxForwardSpeed > animalMovement.walkSpeed))
                    audio.clip = walkSounds[Random.Range(0, walkSounds.Length)];
                if (runSounds.Length > 0 && !(cm.movement.maxForwardSpeed <= animalMovement.walkSpeed))
                    audio.clip = runSounds[Random.Range(0, runSounds.Length)];
                audio.volume = vol * 0.5f;
                audio.Play();
                // Starts at a random point in the first half of the clip and waits only for the
                // rest: a 0.8 s clip started at 0.3 s waits 0.5 s.
                float randomStart = Random.Range(0, audio.clip.length * 0.5f);
                audio.time = randomStart;
                yield return new WaitForSeconds(audio.clip.length - randomStart);
            }
            else
                yield return null;
        }
    }

    /// <summary>
    /// Plays a one-shot and keeps playing true for the clip's length so other sound triggers wait.
    /// Dead creatures stay silent.
    /// </summary>
    public virtual IEnumerator PlaySounds(AudioClip sound, float soundVolume)
    {
        if (sound == null || cd.isDead)
            yield break;
        playing = true;
        audio.PlayOneShot(sound, soundVolume * AudioListener.volume);
        yield return new WaitForSeconds(sound.length);
        playing = false;
    }

    /// <summary>
    /// Casts straight down onto gridProjectionMask within gridProjectionDist and returns the hit
    /// point, or returns target unchanged when nothing is hit.
    /// </summary>
    public virtual Vector3 GridProjection(Vector3 target, float gridProjectionDist)
    {
        RaycastHit hit;
        if (Physics.Raycast(target, -Vector3.up, out hit, gridProjectionDist, gridProjectionMask.value))
        {
            Debug.DrawRay(target, -Vector3.up * hit.distance, Color.cyan);
            return hit.point;
        }
        return target;
    }
    #endregion

    #region Locomotion
    /// <summary>
    /// Moves each head-look segment's weight toward aimed for aiming segments and notAimed for the
    /// rest, at speed times deltaTime per frame. A rate of 3 at 60 fps closes about 5% of the gap
    /// each frame.
    /// </summary>
    public virtual void SetHeadLookEffect(Transform targetTransform, float aimed, float notAimed, float speed)
    {
        if (headLookControl == null)
            return;
        headLookControl.targetTransform = targetTransform;
        for (int i = 0; i < headLookControl.segments.Length; i++)
            headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, !headLookControl.segments[i].useForAiming ? notAimed : aimed, Time.deltaTime * speed);
    }

    /// <summary>
    /// Stops movement and sets only the facing, which UpdateFacingDirection applies. Vectors longer
    /// than one are normalized.
    /// </summary>
    public virtual void RotateTowards(Vector3 position)
    {
        SetSpeed(0);
        Vector3 direction = position - t.position;
        direction.y = 0;
        Debug.DrawRay(t.position, direction * direction.magnitude, Color.magenta);
        facingDirection = direction;
        if (facingDirection.magnitude > 1)
            facingDirection = facingDirection.normalized;
    }

    /// <summary>
    /// Faces the position and drives along the creature's own forward axis. noRepeat, which is set
    /// during damage reactions, freezes it.
    /// </summary>
    public virtual void MoveTowards(Vector3 position)
    {
        if (animalDamage.noRepeat)
            return;
        Vector3 direction = position - t.position;
        direction.y = 0;
        Debug.DrawRay(t.position, direction * direction.magnitude, Color.green);
        facingDirection = direction;
        if (facingDirection.magnitude > 1)
            facingDirection = facingDirection.normalized;

        // Scales the speed cap by how well the creature already faces the goal: 60 degrees off
        // gives 0.5, and 90 or more gives 0, so it turns in place first. The scaling compounds on
        // repeated calls unless SetSpeed has reset the cap.
        if (animalMovement.minMovementSpeed > 0)
        {
            Vector3 forward = t.TransformDirection(Vector3.forward);
            float alignment = Vector3.Dot(forward, direction.normalized);
            alignment = Mathf.Clamp01(alignment);
            cm.movement.maxForwardSpeed *= alignment;
        }

        Vector3 directionVector = Vector3.forward;
        if (directionVector.magnitude > 1)
            directionVector = directionVector.normalized;
        // A scaled cap below minMovementSpeed stops the input entirely.
        if (cm.movement.maxForwardSpeed < animalMovement.minMovementSpeed)
            cm.inputMoveDirection = Vector3.zero;
        else
            cm.inputMoveDirection = t.TransformDirection(directionVector);
    }

    /// <summary>
    /// Drives along the local backward axis without touching facingDirection, so the creature
    /// reverses while keeping its current heading.
    /// </summary>
    public virtual void MoveBackwards(Vector3 position)
    {
        if (animalDamage.noRepeat)
            return;
        Vector3 direction = position - t.position;
        direction.y = 0;
        Vector3 directionVector = -Vector3.forward;
        if (directionVector.magnitude > 1)
            directionVector = directionVector.normalized;
        cm.inputMoveDirection = t.TransformDirection(directionVector);
    }

    /// <summary>
    /// Turns the body toward facingDirection at a capped rate. It is skipped while the motor cannot
    /// be controlled, during damage reactions, and for near-zero facing vectors.
    /// </summary>
    public virtual void UpdateFacingDirection()
    {
        if (!cm.canControl || animalDamage.noRepeat)
            return;

        if (facingDirection.sqrMagnitude > 0.01f)
        {
            // In the air the turn rate shrinks by the ratio of air to ground acceleration: 360
            // degrees per second with a ratio of 0.25 gives 90.
            float maxRotationSpeed = !cm.grounded ? animalMovement.maxRotationSpeed * cm.movement.maxAirAcceleration /
                cm.movement.maxGroundAcceleration : animalMovement.maxRotationSpeed;
            Vector3 newForward = ConstantSlerp(t.forward, facingDirection, maxRotationSpeed * Time.deltaTime);
            // Projecting onto the plane of t.up keeps the body upright relative to its current up
            // axis.
            newForward = ProjectOntoPlane(newForward, t.up);
            t.rotation = Quaternion.LookRotation(newForward, t.up);
        }
    }
    public virtual Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
    {
        return v - Vector3.Project(v, normal);
    }

    /// <summary>
    /// Turns from toward to by at most angle degrees. A 3.6 degree step toward a direction 90
    /// degrees away uses f = 0.04, and any gap smaller than the step closes fully.
    /// </summary>
    public virtual Vector3 ConstantSlerp(Vector3 from, Vector3 to, float angle)
    {
        float f = Mathf.Min(1, angle / Vector3.Angle(from, to));
        return Vector3.Slerp(from, to, f);
    }
    #endregion

    #region Utility
    /// <summary>
    /// Scores waypoints by the dot product of the unit direction to each one with dir and returns
    /// the highest scorer other than the current waypoint. If none qualifies, the current waypoint
    /// is returned.
    /// </summary>
    public virtual AutoWayPoint PickNextWaypoint(AutoWayPoint currentWaypoint)
    {
        // Fleeing uses the direction away from dangerEnemy, and patrolling uses the creature's
        // forward, so patrols prefer to keep going ahead.
        Vector3 dir = dangerEnemy != null ? t.position - dangerEnemy.position : t.TransformDirection(Vector3.forward);
        AutoWayPoint nextWayPt = currentWaypoint;
        float max = -10;
        Vector3 toWaypoint;
        float d;
        // While fleeing, every registered waypoint is considered, not just the connected ones, so
        // the creature can break away from its route.
        if (dangerEnemy != null)
            foreach (AutoWayPoint waypoint in AutoWayPoint.waypoints)
            {
                if (waypoint == null)
                    continue;
                toWaypoint = (waypoint.transform.position - t.position).normalized;
                d = Vector3.Dot(toWaypoint, dir);
                if (d > max && waypoint != currentWaypoint)
                {
                    max = d;
                    nextWayPt = waypoint;
                }
            }
        else
            foreach (AutoWayPoint waypoint in currentWaypoint.connected)
            {
                if (waypoint == null)
                    continue;
                toWaypoint = (waypoint.transform.position - t.position).normalized;
                d = Vector3.Dot(toWaypoint, dir);
                if (d > max && waypoint != currentWaypoint)
                {
                    max = d;
                    nextWayPt = waypoint;
                }
            }
        return nextWayPt;
    }

    /// <summary>
    /// Returns the nearest visible opponent, or null. Hostile creatures consider the player and
    /// Friend-tagged objects, and friendly ones consider Enemy-tagged objects. Distance is compared
    /// squared, and visibility uses CanSeeTarget with sightRange.
    /// </summary>
    public virtual GameObject FindClosest()
    {
        List<GameObject> candidates = new List<GameObject>();
        if (!friendly)
        {
            if (LevelStatus.playerObject != null)
                candidates.Add(LevelStatus.playerObject);
            GameObject[] allies = GameObject.FindGameObjectsWithTag("Friend");
            foreach (GameObject ally in allies)
                candidates.Add(ally);
        }
        else
        {
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (GameObject enemy in enemies)
                candidates.Add(enemy);
        }
        GameObject closest = null;
        float distance = Mathf.Infinity;
        Vector3 position = t.position;
        foreach (GameObject go in candidates)
        {
            Vector3 diff = go.transform.position - position;
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance && CanSeeTarget(go.transform, sightRange))
            {
                closest = go;
                distance = curDistance;
            }
        }
        return closest;
    }

    /// <summary>
    /// Plays a directional hit or death reaction. It is skipped without a CharacterDamage, while a
    /// living creature is already reacting, or when the needed clip set is empty.
    /// </summary>
    public virtual IEnumerator PlayDamageAnim(DamageInfo damageInfo)
    {
        if (cd == null || cd.hitPoints > 0 && animalDamage.noRepeat ||
            (cd.hitPoints > 0 ? animalDamage.impactFront.Length == 0 && animalDamage.impactHeavyFront.Length == 0 : animalDamage.deathFront.Length == 0))
            yield break;

        // Heavy clips are used for heavy damage when they exist, and for all damage when only the
        // heavy set exists.
        bool heavyImpact = damageInfo.heavyDamage && animalDamage.impactHeavyFront.Length > 0 || animalDamage.impactFront.Length == 0 && animalDamage.impactHeavyFront.Length > 0;
        // noRepeat blocks further reactions and all steering, and busy cuts attacks short.
        animalDamage.noRepeat = true;
        busy = true;
        StopIdle();
        Vector3 hitDirection = -damageInfo.direction;
        hitDirection.y = 0;
        hitDirection = hitDirection.normalized;
        // Shoves the creature along the flattened damage direction by impactForce, on top of its
        // current velocity.
        controller.Move(controller.velocity * Time.deltaTime - hitDirection * animalDamage.impactForce);
        hitDirection = t.InverseTransformDirection(hitDirection);
        if (cd.hitPoints <= 0 || animalDamage.stopOnImpact)
            cm.canControl = false;
        if (cd.isDead)
            lookFrom.tag = "Flesh";

        // The larger local axis of the reversed damage direction picks the set: positive z is
        // front, negative z is back, then negative x is left and anything else is right. The
        // Animator gets the same choice as damage 0 to 3.
        if (Mathf.Abs(hitDirection.z) >= Mathf.Abs(hitDirection.x))
            if (hitDirection.z > 0)
            {
                if (a == null)
                    avatar.SetFloat("damage", 0);
                if (cd.hitPoints > 0)
                    animalDamage.damageAnimation = !heavyImpact ? animalDamage.impactFront[Random.Range(0, animalDamage.impactFront.Length)] :
                        animalDamage.impactHeavyFront[Random.Range(0, animalDamage.impactHeavyFront.Length)];
                else if (animalDamage.deathFront.Length > 0)
                    animalDamage.damageAnimation = animalDamage.deathFront[Random.Range(0, animalDamage.deathFront.Length)];
            }
            else
            {
                if (a == null)
                    avatar.SetFloat("damage", 1);
                if (cd.hitPoints > 0)
                    animalDamage.damageAnimation = !heavyImpact ? animalDamage.impactBack[Random.Range(0, animalDamage.impactBack.Length)] :
                        animalDamage.impactHeavyBack[Random.Range(0, animalDamage.impactHeavyBack.Length)];
                else if (animalDamage.deathFront.Length > 0)
                    animalDamage.damageAnimation = animalDamage.deathBack[Random.Range(0, animalDamage.deathBack.Length)];
            }
        else if (hitDirection.x < 0)
        {
            if (a == null)
                avatar.SetFloat("damage", 2);
            if (cd.hitPoints > 0)
                animalDamage.damageAnimation = !heavyImpact ? animalDamage.impactLeft[Random.Range(0, animalDamage.impactLeft.Length)] :
                    animalDamage.impactHeavyLeft[Random.Range(0, animalDamage.impactHeavyLeft.Length)];
            else if (animalDamage.deathFront.Length > 0)
                animalDamage.damageAnimation = animalDamage.deathLeft[Random.Range(0, animalDamage.deathLeft.Length)];
        }
        else
        {
            if (a == null)
                avatar.SetFloat("damage", 3);
            if (cd.hitPoints > 0)
                animalDamage.damageAnimation = !heavyImpact ? animalDamage.impactRight[Random.Range(0, animalDamage.impactRight.Length)] :
                    animalDamage.impactHeavyRight[Random.Range(0, animalDamage.impactHeavyRight.Length)];
            else if (animalDamage.deathFront.Length > 0)
                animalDamage.damageAnimation = animalDamage.deathRight[Random.Range(0, animalDamage.deathRight.Length)];
        }

        // deathTime receives the death clip's length and stays 0 for hits that do not kill.
        cd.deathTime = cd.hitPoints <= 0 ? animalDamage.damageAnimation.length : 0;
        if (a != null)
        {
            AnimationState currentDamageState = a[animalDamage.damageAnimation.name];
            currentDamageState.time = 0;
            currentDamageState.wrapMode = WrapMode.ClampForever;
            a.CrossFade(animalDamage.damageAnimation.name, 0.1f);
        }
        else if (cd.hitPoints > 0)
            avatar.SetTrigger(!heavyImpact ? "medDamageTrigger" : "heavyDamageTrigger");
        else
            avatar.SetBool("death", true);

        yield return new WaitForSeconds(animalDamage.damageAnimation.length);

        // Only survivors restore locomotion, control and the flags. A dead creature keeps its pose
        // and flags until IsDead runs on the next enable.
        if (cd.hitPoints > 0)
        {
            if (a != null)
                if (animalNoLocomotion.hasNoLocomotion)
                    a.Stop(animalDamage.damageAnimation.name);
                else if (grounded)
                    a.CrossFade(locomotionAnim, 0.1f);
            if (animalDamage.stopOnImpact)
                cm.canControl = true;
            busy = false;
            animalDamage.noRepeat = false;
        }
    }

    /// <summary>
    /// Resets per-life state: clears flags, restores the lookFrom tag after death, stops the attack
    /// and damage clips, and returns to locomotion or clears the Animator's jump and death flags.
    /// </summary>
    public virtual void IsDead()
    {
        currentWaypoint = transform.position;
        playerDetected = false;
        busy = false;
        attack = false;
        danger = false;
        playing = false;
        animalDamage.noRepeat = false;

        if (lookFrom.CompareTag("Flesh"))
            lookFrom.tag = lookFromTag;
        // Jumping creatures start ungrounded so that Update resynchronizes with the motor on the
        // next frame.
        if (animalJumping.doJumping)
            grounded = false;
        StopIdle();
        if (cm != null)
            cm.canControl = true;

        if (a != null)
        {
            if (attackAnimation != null)
                a.Stop(attackAnimation.name + "UpperBody");
            if (animalDamage.damageAnimation != null)
                a.Stop(animalDamage.damageAnimation.name);
            if (a != null && !animalNoLocomotion.hasNoLocomotion)
                a.Play(locomotionAnim);
        }
        else if (avatar != null)
        {
            avatar.SetBool("jump", false);
            avatar.SetBool("death", false);
        }
    }
    #endregion
}

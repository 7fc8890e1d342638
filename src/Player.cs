/*
 * Drives a first- or third-person player: Awake gathers the player's components and scene
 * singletons, Update tracks water state, health regeneration, drowning, hunger and inventory
 * input, and LateUpdate redraws the HUD from the resulting values. Damage enters through
 * ApplyDamage, which splits it between armor and hit points, plays pain sounds, and then either
 * starts Die or the muffled-hearing effect in DamageAudioFX. Die hides the player, spawns a dead
 * body, moves the player to the current respawn point, and later restores it or starts the
 * game-over screen. Weapons are addressed by index into the weapons array, and SwitchWeapons pairs
 * tie a primary and a secondary index together. Health, oxygen, food and the shared sound cooldown
 * live in playerHealth and gotHitTimer, which all these paths read and write.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Player")]
public class Player : MonoBehaviour
{
    /// <summary>
    /// Holds hit points, armor, oxygen, food, lives, sounds and death settings, shared by the
    /// damage, regeneration, inventory and HUD code.
    /// </summary>
    public PlayerHealth playerHealth = new PlayerHealth();
    public PlayerGUI playerGUI = new PlayerGUI();

    /// <summary>
    /// Indexed by weapon slot; currentWeapon, SwitchWeapons indices and Drop all use these indices.
    /// </summary>
    public Weapons[] weapons = new Weapons[1];
    public int currentWeapon = 1;
    public int maxCarriedWeapons = 10;
    public AudioClip weaponChangeSound;

    /// <summary>
    /// Each entry is one item slot with a type, a count (amount) and per-unit points spent by
    /// UpdateInventory.
    /// </summary>
    public Inventory[] inventory = new Inventory[0];
    public int currentInventory = 0;
    public int maxCarriedHealthBags = 2;
    public int maxCarriedFood = 4;
    /// <summary>
    /// Component type name looked up by string on every camera under camTransform in Awake;
    /// matching components are switched on while drugs are active.
    /// </summary>
    public string drugsCameraEffect = "MotionBlur";

    /// <summary>
    /// The three hasKey flags only seed the amount of the matching key slots in Awake (1 when true,
    /// 0 when false).
    /// </summary>
    public bool hasFirstKey = false;
    public bool firstKeyUsed = false;
    public bool hasSecondKey = false;
    public bool secondKeyUsed = false;
    public bool hasThirdKey = false;
    public bool thirdKeyUsed = false;

    [System.NonSerialized]
    public GameStatus gameStatus;
    [System.NonSerialized]
    public LevelStatus levelStateMachine;
    [System.NonSerialized]
    public CharacterMotor cm;
    [System.NonSerialized]
    public FPSCamera fpsCam;
    [System.NonSerialized]
    public TPSCamera tpsCam;
    [System.NonSerialized]
    public FPSAnimation fpsAnim;
    [System.NonSerialized]
    public TPSAnimation tpsAnim;
    [System.NonSerialized]
    public PlayerWeapons playerWeapons;
    [System.NonSerialized]
    public SwitchWeapons[] switchWeapons;
    [System.NonSerialized]
    public WaterInteractions waterScript;
    [System.NonSerialized]
    public FootPrints footprintsScript;
    [System.NonSerialized]
    public SlowMo timeScaler;
    [System.NonSerialized]
    public Transform camTransform;
    [System.NonSerialized]
    public bool inWater = false;
    [System.NonSerialized]
    public bool underWater = false;
    [System.NonSerialized]
    public bool flashlight = false;
    [System.NonSerialized]
    public bool primary = true;
    [System.NonSerialized]
    public bool action = false;
    [System.NonSerialized]
    public bool isDead = false;
    /// <summary>
    /// Seconds Die waits after playing a damage animation before hiding the player.
    /// </summary>
    [System.NonSerialized]
    public float deathTime = 0.0f;
    [System.NonSerialized]
    public bool hidePlayer = false;
    /// <summary>
    /// Set only through Path().
    /// </summary>
    [System.NonSerialized]
    public Vector3[] path;

    private Transform t;
    private Collider col;
    private CharacterController controller;
    private AudioSource[] aus;
    /// <summary>
    /// Behaviours cached when the player is hidden, so the same set is re-enabled on show.
    /// </summary>
    private Behaviour[] coms;
    /// <summary>
    /// Camera effects found in Awake, kept disabled except during UseDrugs.
    /// </summary>
    private List<MonoBehaviour> drugsEffects = new List<MonoBehaviour>();
    /// <summary>
    /// Time after which the next pain or gasp sound may play; ApplyDamage and UnderwaterDamage
    /// share it so the sounds never overlap.
    /// </summary>
    private float gotHitTimer = -1.0f;
    /// <summary>
    /// Latches for the joystick axes so that holding a stick past 0.5 steps the inventory once;
    /// they reset only when the axis returns to exactly 0.
    /// </summary>
    private bool joystickAxe5 = false;
    private bool joystickAxe6 = false;
    private bool inventoryShown = false;
    /// <summary>
    /// Request flags set by NextInventory, PreviousInventory and UseInventory and consumed by the
    /// next UpdateInventory.
    /// </summary>
    private bool nextInventory = false;
    private bool previousInventory = false;
    private bool useInventory = false;
    /// <summary>
    /// The player's audio volume captured in Awake; sound calls divide by it to cancel the source's
    /// own volume.
    /// </summary>
    private float vol;

    public virtual void Awake()
    {
        t = transform;
        col = GetComponent<Collider>();
        controller = GetComponent<CharacterController>();
        cm = GetComponent<CharacterMotor>();
        fpsCam = GetComponentInChildren<FPSCamera>();
        tpsCam = GetComponentInChildren<TPSCamera>();
        fpsAnim = GetComponent<FPSAnimation>();
        tpsAnim = GetComponent<TPSAnimation>();
        gameStatus = FindObjectOfType(typeof(GameStatus)) as GameStatus;
        levelStateMachine = FindObjectOfType(typeof(LevelStatus)) as LevelStatus;
        timeScaler = (SlowMo)FindObjectOfType(typeof(SlowMo));

        playerWeapons = GetComponentInChildren<PlayerWeapons>();
        switchWeapons = GetComponentsInChildren<SwitchWeapons>();
        waterScript = GetComponentInChildren<WaterInteractions>();
        footprintsScript = GetComponentInChildren<FootPrints>();
        // Prefers the first-person camera; without either camera this line throws.
        camTransform = (fpsCam != null) ? fpsCam.transform : tpsCam.transform;

        aus = GetComponentsInChildren<AudioSource>(true);
        Camera[] cams = camTransform.GetComponentsInChildren<Camera>(true);
        foreach (Camera cam in cams)
        {
            // Each matching effect is disabled at once so it only shows during UseDrugs.
            MonoBehaviour effect = cam.GetComponent(drugsCameraEffect) as MonoBehaviour;
            if (effect != null)
            {
                drugsEffects.Add(effect);
                effect.enabled = false;
            }
        }

        if (gameStatus == null) Debug.Log("GameStatus script not found!");
        if (levelStateMachine == null) Debug.Log("LevelStatus script not found!");
        // With a single weapon slot the weapon is auto-selected on pickup; this writes the static
        // flag and the scene instance's copy.
        if (maxCarriedWeapons == 1) { GameStatus.autoselectWeapon = true; gameStatus.autoselectWeapons = GameStatus.autoselectWeapon; }
        // Keeps the dead body's lifetime equal to the respawn delay, so the body disappears when
        // the player comes back.
        if (playerHealth.deadReplacement != null && playerHealth.deadReplacement.GetComponent<TimedObjectDestructor>() != null)
            playerHealth.deadReplacement.GetComponent<TimedObjectDestructor>().timeOut = playerHealth.deadTime;

        vol = audio.volume;
        // The damage sound source is parented to the camera and ignores listener volume, so it
        // stays audible while DamageAudioFX turns AudioListener.volume down.
        if (playerHealth.damageFX != null && playerHealth.explosionFX != null)
        {
            playerHealth.damageFXgo = new GameObject("DamageFX");
            playerHealth.damageFXgo.transform.parent = camTransform;
            playerHealth.damageFXgo.transform.localPosition = Vector3.zero;
            playerHealth.damageFXau = playerHealth.damageFXgo.AddComponent<AudioSource>();
            playerHealth.damageFXau.ignoreListenerVolume = true;
            playerHealth.damageFXau.volume = vol;
            playerHealth.damageFXau.playOnAwake = false;
            playerHealth.damageFXau.loop = true;
        }

        foreach (Inventory inv in inventory)
        {
            // Records the full points of one unit, used to refill points when a unit is used up.
            inv.maxPoints = inv.points;
            if (inv.inventoryType == PickupType.FirstKey) inv.amount = (hasFirstKey == false) ? 0 : 1;
            if (inv.inventoryType == PickupType.SecondKey) inv.amount = (hasSecondKey == false) ? 0 : 1;
            if (inv.inventoryType == PickupType.ThirdKey) inv.amount = (hasThirdKey == false) ? 0 : 1;
        }

        // Slot selection is deferred one frame by the coroutine so it runs after all Awake calls.
        if (inventory.Length > 0) StartCoroutine(SelectInventory());
        // Marks the starting weapon's pair as owned and activates its object.
        ActivateWeapon(currentWeapon, true, true);
    }

    public virtual void Start()
    {
        // Sets the scope inset to the texture's native size, derives its aspect, then stretches it
        // to 110% of the screen height at that aspect, centred on its anchor; for a 512x256
        // texture the aspect is 2 and on a 1080 screen it becomes 2376x1188.
        if (playerGUI.scopeGUI != null)
        {
            if (playerGUI.scopeGUI.texture != null)
            {
                Rect scopeInset = playerGUI.scopeGUI.pixelInset;
                scopeInset.width = playerGUI.scopeGUI.texture.width;
                playerGUI.scopeGUI.pixelInset = scopeInset;
                scopeInset = playerGUI.scopeGUI.pixelInset;
                scopeInset.height = playerGUI.scopeGUI.texture.height;
                playerGUI.scopeGUI.pixelInset = scopeInset;
            }
            playerGUI.scopeAspect = playerGUI.scopeGUI.pixelInset.width / playerGUI.scopeGUI.pixelInset.height;
            playerGUI.scopePosition = playerGUI.scopeGUI.transform.position;
            playerGUI.scopeGUI.pixelInset = new Rect(-playerGUI.scopeGUI.pixelInset.width * 0.5f, -playerGUI.scopeGUI.pixelInset.height * 0.5f, Screen.height * playerGUI.scopeAspect * 1.1f, Screen.height * 1.1f);
        }

        // Full bar widths are stored once; UpdateGUI scales them by the current fractions.
        if (playerGUI.healthGUI != null) playerGUI.healthGUIWidth = playerGUI.healthGUI.pixelInset.width;
        if (playerGUI.oxigenGUI != null) { playerGUI.oxigenFadeGUI = playerGUI.oxigenGUI.GetComponent<FadeGUITexture>(); playerGUI.oxigenGUIWidth = playerGUI.oxigenGUI.pixelInset.width; }
        if (playerGUI.foodGUI != null) { playerGUI.foodFadeGUI = playerGUI.foodGUI.GetComponent<FadeGUITexture>(); playerGUI.foodGUIWidth = playerGUI.foodGUI.pixelInset.width; }
        if (playerGUI.armorGUI != null) playerGUI.armorGUIWidth = playerGUI.armorGUI.pixelInset.width;
    }

    public virtual void Update()
    {
        // WaterInteractions provides water state when water effects are enabled; otherwise the
        // level's underwater script is compared with the controller.
        if (waterScript != null && GameStatus.enableWaterEffects)
        {
            inWater = waterScript.inWater;
            underWater = waterScript.underWater;
        }
        else if (LevelStatus.underwaterScript != null)
        {
            // inWater uses the feet position, underWater the top of the capsule: at y=0 with
            // height 2 and centre.y 0 the top is at 1, so a water level of 1.5 means both are
            // true.
            inWater = t.position.y < LevelStatus.underwaterScript.waterLevel;
            underWater = (t.position.y + controller.height * 0.5f + controller.center.y) < LevelStatus.underwaterScript.waterLevel;
        }

        if (footprintsScript != null)
        {
            footprintsScript.inWater = inWater;
            footprintsScript.underWater = underWater;
        }

        // UnderwaterDamage handles both health regeneration and oxygen, so it runs when either
        // option is on.
        if (playerHealth.regenerateHealth || playerHealth.underwaterDamage)
            UnderwaterDamage();

        if (playerHealth.hungerDamage)
            HungerDamage();

        if (inventory.Length > 0) UpdateInventory();
    }

    public virtual void LateUpdate()
    {
        UpdateGUI();
    }

    /// <summary>
    /// Yielding a plain value waits one frame in a Unity coroutine before the first stocked slot is
    /// selected.
    /// </summary>
    public virtual IEnumerator SelectInventory()
    {
        yield return (Time.timeSinceLevelLoad > 0);
        SelectNextInventory();
    }

    /// <summary>
    /// If the current slot is empty the found slot becomes current, so the HUD shows the new item;
    /// an out-of-range index is ignored.
    /// </summary>
    public virtual void FoundItem(int index, int numFound)
    {
        if (inventory.Length > index)
        {
            if (inventory[currentInventory].amount <= 0) currentInventory = index;
            inventory[index].amount += numFound;
            GameStatus.itemsFound = GameStatus.itemsFound + numFound;
            InfoText(inventory[index].inventoryName + " found");
            SendMessage("GetItem", SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void LevelCompleted()
    {
        StartCoroutine(levelStateMachine.LevelCompleted());
    }

    /// <summary>
    /// Plays only when the player's source is idle, so a pain sound already playing is not cut off.
    /// </summary>
    public virtual void WeaponChanged()
    {
        if (weaponChangeSound != null && !audio.isPlaying)
        {
            audio.clip = weaponChangeSound;
            audio.volume = vol;
            audio.Play();
        }
    }

    public virtual void Path(Vector3[] p)
    {
        path = p;
    }

    /// <summary>
    /// Ignored once hit points reach 0 or the player is dead, so a corpse cannot take further hits.
    /// </summary>
    public virtual void ApplyDamage(DamageInfo damageInfo)
    {
        if (playerHealth.hitPoints <= 0 || isDead) return;

        // Armor absorbs a share by type: 65% of a strike, 80% of a bullet, 50% of an explosion,
        // none for other types. It is reduced even without armor and clamped to 0 below.
        playerHealth.armor -= (damageInfo.damageType == DamageType.Strike) ? damageInfo.damage * 0.65f :
                              (damageInfo.damageType == DamageType.Bullet) ? damageInfo.damage * 0.8f :
                              (damageInfo.damageType == DamageType.Explosion) ? damageInfo.damage * 0.5f : 0.0f;

        // Armor driven to 0 or below is lost in this same hit, so the hit points below take the
        // full damage: 100 bullet damage against 50 armor drops armor to -30, removes it and costs
        // 100 hit points.
        if (playerHealth.hasArmor && playerHealth.armor <= 0)
        {
            playerHealth.hasArmor = false;
            if (playerHealth.armorObject != null) playerHealth.armorObject.SetActive(false);
        }

        // With armor left, hit points take the remaining share (35%, 20%, 50%) or full damage for
        // other types; 20 bullet damage against 50 armor leaves 34 armor and costs 4 hit points.
        playerHealth.hitPoints -= (playerHealth.hasArmor && playerHealth.armor >= 0) ? ((damageInfo.damageType == DamageType.Strike) ? damageInfo.damage * 0.35f :
                                                                                       (damageInfo.damageType == DamageType.Bullet) ? damageInfo.damage * 0.2f :
                                                                                       (damageInfo.damageType == DamageType.Explosion) ? damageInfo.damage * 0.5f : damageInfo.damage) : damageInfo.damage;

        playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0, playerHealth.maximumHitPoints);
        playerHealth.armor = Mathf.Clamp(playerHealth.armor, 0, playerHealth.maxArmor);

        // A hit is heavy when health ends below 20% of maximum or the hit alone exceeds 20%; with
        // a maximum of 100, a 25-point hit is heavy even at full health.
        if (playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.2f || damageInfo.damage > playerHealth.maximumHitPoints * 0.2f)
        {
            damageInfo.heavyDamage = true;
            if (playerHealth.painBig != null && Time.time > gotHitTimer)
            {
                // Volume 1/vol times the listener volume cancels the source's volume; the cooldown
                // is set to 2 to 3 clip lengths.
                audio.PlayOneShot(playerHealth.painBig, 1.0f / vol * AudioListener.volume);
                gotHitTimer = Time.time + Random.Range(playerHealth.painBig.length * 2, playerHealth.painBig.length * 3);
            }
        }
        else
        {
            damageInfo.heavyDamage = false;
            if (playerHealth.painLittle != null && Time.time > gotHitTimer)
            {
                audio.PlayOneShot(playerHealth.painLittle, 1.0f / vol * AudioListener.volume);
                gotHitTimer = Time.time + Random.Range(playerHealth.painLittle.length * 2, playerHealth.painLittle.length * 3);
            }
        }

        // Die runs as a coroutine because it waits for the death animation and the respawn delay.
        if (playerHealth.hitPoints <= 0) StartCoroutine(Die(damageInfo));
        else
        {
            if (damageInfo.direction != Vector3.zero) SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
            // The hearing effect also starts when the remaining hit points are under twice this
            // hit; 30 left after a 20-point hit gives 1.5, which starts it.
            if (playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.2f || damageInfo.damage > playerHealth.maximumHitPoints * 0.2f || !(playerHealth.hitPoints / damageInfo.damage >= 2))
                StartCoroutine(DamageAudioFX(damageInfo));
        }
    }

    /// <summary>
    /// Called every frame from Update; Time.deltaTime makes all rates per second.
    /// </summary>
    public virtual void UnderwaterDamage()
    {
        if (playerHealth.hitPoints <= 0 || isDead) return;

        // Regenerates only while neither oxygen nor food has run out (or their damage is
        // disabled); otherwise the drowning branch may apply.
        if (playerHealth.regenerateHealth && (playerHealth.oxigenAmount > 0 || !playerHealth.underwaterDamage) && (playerHealth.foodAmount > 0 || !playerHealth.hungerDamage))
        {
            playerHealth.hitPoints += Time.deltaTime * playerHealth.regeneratingSpeed;
            playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0, playerHealth.maximumHitPoints);
        }
        else
        {
            // Drowning costs hit points at the oxygen rate and only once oxygen is fully used up
            // under water.
            if (playerHealth.underwaterDamage && underWater && playerHealth.oxigenAmount <= 0)
            {
                playerHealth.hitPoints -= Time.deltaTime * playerHealth.oxigenSpeed;
                playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0, playerHealth.maximumHitPoints);

                if (playerHealth.gaspBig != null && playerHealth.gaspLittle != null && Time.time > gotHitTimer)
                {
                    // Below 20% health the big gasp plays with a 2–3 length cooldown, otherwise
                    // the little gasp with a longer 4–6 length cooldown.
                    if (playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.2f)
                    {
                        audio.PlayOneShot(playerHealth.gaspBig, 1.0f / vol * AudioListener.volume);
                        gotHitTimer = Time.time + Random.Range(playerHealth.gaspBig.length * 2, playerHealth.gaspBig.length * 3);
                    }
                    else
                    {
                        audio.PlayOneShot(playerHealth.gaspLittle, 1.0f / vol * AudioListener.volume);
                        gotHitTimer = Time.time + Random.Range(playerHealth.gaspLittle.length * 4, playerHealth.gaspLittle.length * 6);
                    }
                }

                // Drowning death uses the Water damage type with no direction, so Die skips the
                // damage animation.
                if (playerHealth.hitPoints <= 0) StartCoroutine(Die(new DamageInfo(0, Vector3.zero, DamageType.Water, true)));
            }
        }

        // currAmount mirrors oxygen while diving and stays at the last value after surfacing.
        if (underWater && playerHealth.underwaterDamage && playerHealth.oxigenAmount > 0)
        {
            playerHealth.oxigenAmount -= Time.deltaTime * playerHealth.oxigenSpeed;
            playerHealth.oxigenAmount = Mathf.Clamp(playerHealth.oxigenAmount, 0, playerHealth.maxOxigenAmount);
            playerHealth.currAmount = playerHealth.oxigenAmount;
        }
        else if (!underWater && playerHealth.underwaterDamage)
        {
            // currAmount equals oxygen only on the first frame after surfacing, before refilling
            // starts, so the breath sound plays once, and only if oxygen fell below 90%.
            if (playerHealth.breathSound != null && playerHealth.currAmount == playerHealth.oxigenAmount && playerHealth.oxigenAmount < playerHealth.maxOxigenAmount * 0.9f)
                audio.PlayOneShot(playerHealth.breathSound, 1.0f / vol * AudioListener.volume);
            // Oxygen refills at a fixed 40 per second out of water.
            playerHealth.oxigenAmount += Time.deltaTime * 40.0f;
            playerHealth.oxigenAmount = Mathf.Clamp(playerHealth.oxigenAmount, 0, playerHealth.maxOxigenAmount);
        }
    }

    public virtual void HungerDamage()
    {
        if (playerHealth.hitPoints <= 0 || isDead) return;

        // Once food is gone, hit points change at twice the food rate, with the same sign as
        // foodSpeed; reaching 0 dies with the Fall type and the current velocity.
        if (playerHealth.hungerDamage && playerHealth.foodAmount <= 0)
        {
            playerHealth.hitPoints += Time.deltaTime * playerHealth.foodSpeed * 2;
            playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0, playerHealth.maximumHitPoints);
            if (playerHealth.hitPoints <= 0) StartCoroutine(Die(new DamageInfo(0, controller.velocity, DamageType.Fall, true)));
        }

        // Food changes by foodSpeed per second and is clamped between 0 and its maximum.
        if (playerHealth.hungerDamage && playerHealth.foodAmount > 0)
        {
            playerHealth.foodAmount += Time.deltaTime * playerHealth.foodSpeed;
            playerHealth.foodAmount = Mathf.Clamp(playerHealth.foodAmount, 0, playerHealth.maxFoodAmount);
        }
    }

    /// <summary>
    /// Without both damage clips no effect is played and the listener volume is left unchanged.
    /// </summary>
    public virtual IEnumerator DamageAudioFX(DamageInfo damageInfo)
    {
        if (playerHealth.damageFX == null || playerHealth.explosionFX == null) yield break;

        playerHealth.explosion = (damageInfo.damageType == DamageType.Explosion);

        // The short delay lets the hit sound itself play before the hearing is muffled.
        yield return new WaitForSeconds(0.2f);

        // Listener volume drops to 0 and the damage loop starts at the player's volume scaled by
        // the game's listener volume.
        playerHealth.currListenerVolume = 0;
        playerHealth.currFXVolume = vol * GameStatus.listenerVolume;
        while (true)
        {
            // Recovery starts when regeneration is off, health is back above 30%, or the player is
            // dead; while regenerating below 30% both volumes stay where they are.
            if ((playerHealth.regenerateHealth && (playerHealth.hitPoints > playerHealth.maximumHitPoints * 0.3f || playerHealth.hitPoints <= 0 || isDead)) || !playerHealth.regenerateHealth)
            {
                // Listener volume rises and the damage loop fades a little each frame, so recovery
                // takes many seconds.
                playerHealth.currListenerVolume = Mathf.Lerp(playerHealth.currListenerVolume, GameStatus.listenerVolume, Time.deltaTime * 0.1f);
                playerHealth.currFXVolume = Mathf.Lerp(playerHealth.currFXVolume, 0, Time.deltaTime * 0.12f);

                // Ends at 95% of the target listener volume or on death, restoring the volume
                // exactly and stopping the loop.
                if (playerHealth.currListenerVolume > GameStatus.listenerVolume * 0.95f || playerHealth.hitPoints <= 0 || isDead)
                {
                    AudioListener.volume = GameStatus.listenerVolume;
                    playerHealth.damageFXau.volume = 0;
                    playerHealth.damageFXau.Stop();
                    PlayerSpeech.playing = false;
                    yield break;
                }
            }

            // When the game starts in third person the listener keeps full volume and the damage
            // loop is silent.
            AudioListener.volume = (tpsCam != null) ? (tpsCam.startThirdPerson == true) ? GameStatus.listenerVolume : playerHealth.currListenerVolume : playerHealth.currListenerVolume;
            playerHealth.damageFXau.volume = (tpsCam != null) ? (tpsCam.startThirdPerson == true) ? 0 : playerHealth.currFXVolume : playerHealth.currFXVolume;
            playerHealth.damageFXau.clip = (playerHealth.explosion == false) ? playerHealth.damageFX : playerHealth.explosionFX;
            // Play is not called while time is frozen, so the loop does not start during a pause.
            if (Time.timeScale != 0 && !playerHealth.damageFXau.isPlaying) playerHealth.damageFXau.Play();
            PlayerSpeech.playing = true;

            yield return null;
        }
    }

    public virtual IEnumerator Die(DamageInfo damageInfo)
    {
        // Several killing paths can start Die; the flag makes only the first one run.
        if (isDead) yield break;
        isDead = true;
        playerHealth.lives--;
        GameStatus.playerDeaths++;
        // The death sound is skipped under water; the clip is picked at random with a small pitch
        // spread.
        if (playerHealth.dieSound.Length != 0 && !underWater) LevelStatus.PlayAudioClip(playerHealth.dieSound[Random.Range(0, playerHealth.dieSound.Length)], 1.0f, 0.95f, 1.05f, t.position);
        InfoText("You are dead");

        // Explosions and directionless deaths skip the damage animation and the deathTime wait.
        if (damageInfo.damageType != DamageType.Explosion && damageInfo.direction != Vector3.zero)
        {
            SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
            yield return new WaitForSeconds(deathTime);
        }

        // Hiding before spawning the body prevents the live model and the dead body showing
        // together.
        HidePlayer(true);

        if (controller != null) controller.detectCollisions = false;

        if (playerHealth.deadReplacement)
        {
            Transform deadBody = null;

            // In first person the body is lifted by deadOffsetY and told to use its
            // non-first-person view; in third person it copies the player's pose bone by bone.
            if (fpsAnim != null)
            {
                deadBody = Spawner.Spawn(playerHealth.deadReplacement.gameObject, t.position + Vector3.up * playerHealth.deadOffsetY, t.rotation).GetComponent<Transform>();
                deadBody.BroadcastMessage("SwitchView", false, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                deadBody = Spawner.Spawn(playerHealth.deadReplacement.gameObject, t.position, t.rotation).GetComponent<Transform>();
                deadBody.BroadcastMessage("SwitchView", tpsCam.startThirdPerson, SendMessageOptions.DontRequireReceiver);
                CopyTransformsRecurse(t, deadBody);
            }

            deadBody.BroadcastMessage("SelectWeapon", currentWeapon, SendMessageOptions.DontRequireReceiver);
            // The view moves to the dead body's camera until respawn.
            levelStateMachine.ChangeCamera(deadBody.GetComponentInChildren<TPSCamera>().transform);
            // The armor child is found by path from the body's root, so it must carry the same
            // name as the player's armor object.
            GameObject armorObj = (playerHealth.armorObject != null) ? GameObject.Find(deadBody.name + "/" + playerHealth.armorObject.name) : null;
            if (armorObj != null) armorObj.SetActive(playerHealth.hasArmor);
            // On the last life the body's timed destructor is removed so it stays in the scene.
            if (playerHealth.lives <= 0 && deadBody.GetComponent<TimedObjectDestructor>() != null) Destroy(deadBody.GetComponent<TimedObjectDestructor>());
        }

        LevelStatus.pauseMenu.HideGUI(true);
        if (playerHealth.deathSlowsTime) timeScaler.timeMultiplier = 0.25f;
        // The player is moved to the respawn point while hidden, taking only its yaw; the current
        // pitch and roll are kept.
        t.position = Respawn.currentRespawn.transform.position;
        Quaternion rot = t.rotation;
        Vector3 eul = rot.eulerAngles;
        eul.y = Respawn.currentRespawn.transform.rotation.eulerAngles.y;
        rot.eulerAngles = eul;
        t.rotation = rot;

        if (playerHealth.lives <= 0)
        {
            StartCoroutine(LevelStatus.pauseMenu.GameOver());
        }
        else
        {
            // Waits the same deadTime that Awake gave the body's destructor before restoring.
            yield return new WaitForSeconds(playerHealth.deadTime);

            HidePlayer(false);
            LevelStatus.pauseMenu.HideGUI(false);
            if (playerHealth.deathSlowsTime) timeScaler.timeMultiplier = 1.0f;
            if (controller != null) controller.detectCollisions = true;

            InfoText("One life used");
            // Health, oxygen and food are refilled, then children are told the player is alive
            // again and the current weapon is reselected.
            playerHealth.hitPoints = playerHealth.maximumHitPoints;
            playerHealth.oxigenAmount = playerHealth.maxOxigenAmount;
            playerHealth.foodAmount = playerHealth.maxFoodAmount;
            BroadcastMessage("IsDead");
            BroadcastMessage("SelectCurrentWeapon", currentWeapon);
            levelStateMachine.ChangeCamera(camTransform);
            StartCoroutine(Respawn.currentRespawn.FireEffect());
            // The flag is cleared last, so damage stays ignored until the restore is complete.
            isDead = false;
        }
    }

    public virtual void UpdateGUI()
    {
        // Nothing is updated while time is paused or frozen.
        if (Time.deltaTime == 0 || Time.timeScale == 0) return;

        // The scope shows only for a weapon in scope with a scope texture, while the GUI is
        // visible and the player is alive.
        if (playerGUI.scopeGUI != null && weapons[currentWeapon].weapon != null && weapons[currentWeapon].weapon.scopeTexture != null && weapons[currentWeapon].weapon.inScope && !LevelStatus.pauseMenu.hideGUI && !isDead)
        {
            playerGUI.scopeGUI.enabled = true;
            playerGUI.scopeGUI.texture = weapons[currentWeapon].weapon.scopeTexture;
            playerGUI.scopeGUI.pixelInset = new Rect(-playerGUI.scopeGUI.pixelInset.width * 0.5f, -playerGUI.scopeGUI.pixelInset.height * 0.5f, Screen.height * playerGUI.scopeAspect * 1.1f, Screen.height * 1.1f);
            // While shooting, the scope follows a point 0.3 ahead of the weapon sight, clamped to
            // the middle 10% of the viewport (0.45 to 0.55); otherwise it eases back to its rest
            // position.
            if ((fpsAnim != null) ? fpsAnim.shoot : tpsAnim.shoot)
            {
                Transform sightTarget = weapons[currentWeapon].weapon.sightTarget;
                Vector3 sightForward = sightTarget.TransformDirection(Vector3.forward);
                playerGUI.scopeGUI.transform.position = Camera.main.WorldToViewportPoint(sightTarget.position + sightForward * 0.3f);
                Vector3 scopePos = playerGUI.scopeGUI.transform.position;
                scopePos.x = Mathf.Clamp(scopePos.x, 0.45f, 0.55f);
                scopePos.y = Mathf.Clamp(scopePos.y, 0.45f, 0.55f);
                scopePos.z = playerGUI.scopePosition.z;
                playerGUI.scopeGUI.transform.position = scopePos;
            }
            else playerGUI.scopeGUI.transform.position = Vector3.Lerp(playerGUI.scopeGUI.transform.position, playerGUI.scopePosition, Time.deltaTime * 12.0f);
        }
        else if (playerGUI.scopeGUI != null && playerGUI.scopeGUI.enabled)
        {
            playerGUI.scopeGUI.transform.position = playerGUI.scopePosition;
            playerGUI.scopeGUI.enabled = false;
        }

        if (playerGUI.crosshairGUI != null)
        {
            playerGUI.crosshairGUI.texture = weapons[currentWeapon].crosshairTexture;
            if (!LevelStatus.pauseMenu.hideGUI && !isDead)
            {
                // With auto-aim on, the crosshair hides when the target enemy is behind the camera
                // (negative local z).
                Vector3 enemyDir = (PlayerSpeech.autoAim && PlayerSpeech.enemy != null) ? camTransform.InverseTransformPoint(PlayerSpeech.enemy.position) : Vector3.zero;
                playerGUI.crosshairGUI.enabled = (!PlayerSpeech.autoAim || enemyDir.z > 0);
            }
        }

        if (playerGUI.weaponGUI != null) playerGUI.weaponGUI.texture = weapons[currentWeapon].weaponTexture;
        // Empty slots clear the inventory texture and texts rather than showing a count of 0.
        if (playerGUI.inventoryGUI != null) playerGUI.inventoryGUI.texture = (inventory[currentInventory].amount <= 0) ? null : inventory[currentInventory].inventoryTexture;
        if (playerGUI.invNameGUI != null) playerGUI.invNameGUI.text = (inventory[currentInventory].amount <= 0) ? string.Empty : inventory[currentInventory].inventoryName;
        if (playerGUI.invAmountGUI != null) playerGUI.invAmountGUI.text = (inventory[currentInventory].amount <= 0) ? string.Empty : inventory[currentInventory].amount.ToString();
        if (playerGUI.invPointsGUI != null) playerGUI.invPointsGUI.text = (inventory[currentInventory].amount <= 0) ? string.Empty : inventory[currentInventory].points.ToString();

        // Fractions are clamped to 0–1 so bars never overflow.
        playerHealth.healthFraction = Mathf.Clamp01(playerHealth.hitPoints / playerHealth.maximumHitPoints);
        playerHealth.foodFraction = Mathf.Clamp01(playerHealth.foodAmount / playerHealth.maxFoodAmount);
        playerHealth.armorFraction = Mathf.Clamp01(playerHealth.armor / playerHealth.maxArmor);
        float oxigenFraction = Mathf.Clamp01(playerHealth.oxigenAmount / playerHealth.maxOxigenAmount);

        if (playerGUI.healthGUI != null)
        {
            Rect healthInset = playerGUI.healthGUI.pixelInset;
            // Bars shrink from the right: a width of 200 at 75 of 100 hit points sets xMax to xMin
            // + 150.
            healthInset.xMax = healthInset.xMin + playerGUI.healthGUIWidth * playerHealth.healthFraction;
            playerGUI.healthGUI.pixelInset = healthInset;
        }

        // The oxygen bar shows under water or while oxygen is still refilling, fading if a
        // FadeGUITexture exists.
        if (playerGUI.oxigenGUI != null && (underWater || playerHealth.oxigenAmount < playerHealth.maxOxigenAmount) && !LevelStatus.pauseMenu.hideGUI && !isDead)
        {
            if (playerGUI.oxigenFadeGUI != null) playerGUI.oxigenFadeGUI.Fade(true);
            else playerGUI.oxigenGUI.enabled = true;
            Rect oxigenInset = playerGUI.oxigenGUI.pixelInset;
            oxigenInset.xMax = oxigenInset.xMin + playerGUI.oxigenGUIWidth * oxigenFraction;
            playerGUI.oxigenGUI.pixelInset = oxigenInset;
        }
        else if (playerGUI.oxigenGUI != null)
        {
            if (playerGUI.oxigenFadeGUI != null) playerGUI.oxigenFadeGUI.Fade(false);
            else playerGUI.oxigenGUI.enabled = false;
        }

        if (playerGUI.foodGUI != null && playerHealth.hungerDamage && !LevelStatus.pauseMenu.hideGUI && !isDead)
        {
            if (playerGUI.foodFadeGUI != null) playerGUI.foodFadeGUI.Fade(true);
            else playerGUI.foodGUI.enabled = true;
            Rect foodInset = playerGUI.foodGUI.pixelInset;
            foodInset.xMax = foodInset.xMin + playerGUI.foodGUIWidth * playerHealth.foodFraction;
            playerGUI.foodGUI.pixelInset = foodInset;
        }
        else if (playerGUI.foodGUI != null)
        {
            if (playerGUI.foodFadeGUI != null) playerGUI.foodFadeGUI.Fade(false);
            else playerGUI.foodGUI.enabled = false;
        }

        if (playerGUI.armorGUI != null && playerHealth.hasArmor && !LevelStatus.pauseMenu.hideGUI && !isDead)
        {
            playerGUI.armorGUI.enabled = true;
            Rect armorInset = playerGUI.armorGUI.pixelInset;
            armorInset.xMax = armorInset.xMin + playerGUI.armorGUIWidth * playerHealth.armorFraction;
            playerGUI.armorGUI.pixelInset = armorInset;
        }
        else if (playerGUI.armorGUI != null) playerGUI.armorGUI.enabled = false;

        if (playerGUI.livesGUI != null) playerGUI.livesGUI.text = (playerHealth.lives <= 0) ? string.Empty : playerHealth.lives.ToString();
        if (playerGUI.burstModeGUI != null) playerGUI.burstModeGUI.text = (weapons[currentWeapon].weapon != null) ? weapons[currentWeapon].weapon.burstMode.ToString() : string.Empty;
        // Shows "*" when the loaded clip is empty but clips remain on an active weapon.
        if (playerGUI.bulletsLeftGUI != null) playerGUI.bulletsLeftGUI.text = (weapons[currentWeapon].weapon == null) ? string.Empty : (weapons[currentWeapon].weapon.bulletsLeft == 0 && weapons[currentWeapon].weapon.clips > 0 && weapons[currentWeapon].weapon.gameObject.activeInHierarchy) ? "*" : weapons[currentWeapon].weapon.GetBulletsLeft().ToString();
        if (playerGUI.clipsGUI != null) playerGUI.clipsGUI.text = (weapons[currentWeapon].weapon != null) ? weapons[currentWeapon].weapon.GetClips().ToString() : string.Empty;
        if (playerGUI.itemsGUI != null) playerGUI.itemsGUI.text = (GameStatus.itemsFound <= 0) ? string.Empty : GameStatus.itemsFound.ToString();
        if (playerGUI.enemiesGUI != null) playerGUI.enemiesGUI.text = (GameStatus.enemiesKilled <= 0) ? string.Empty : "Enemies: " + GameStatus.enemiesKilled;
        if (playerGUI.bossesGUI != null) playerGUI.bossesGUI.text = (GameStatus.bossesKilled <= 0) ? string.Empty : "Bosses: " + GameStatus.bossesKilled;
        if (playerGUI.scoreGUI != null) playerGUI.scoreGUI.text = (GameStatus.levelScore <= 0) ? string.Empty : "Money: " + GameStatus.levelScore;
    }

    public virtual void UpdateInventory()
    {
        // Next, previous and stick use only work while the inventory GUI object is active.
        inventoryShown = playerGUI.inventoryGUI != null && playerGUI.inventoryGUI.gameObject.activeSelf;

        if (inventoryShown && (!joystickAxe5 && Input.GetAxis("JoystickAxe5") > 0.5f || Input.GetButtonDown("NextItem") || nextInventory))
        {
            joystickAxe5 = true;
            nextInventory = true;
            // The flag is cleared on the first stocked slot after the current one, so it selects
            // the nearest one; if none exists the selection does not change.
            for (int i = currentInventory + 1; i < inventory.Length; i++) if (nextInventory && inventory[i].amount > 0) { currentInventory = i; nextInventory = false; }
            nextInventory = false;
        }
        else if (inventoryShown && (!joystickAxe5 && Input.GetAxis("JoystickAxe5") < -0.5f || Input.GetButtonDown("PreviousItem") || previousInventory))
        {
            joystickAxe5 = true;
            previousInventory = true;
            // Same search backwards, picking the nearest stocked slot before the current one.
            for (int i = currentInventory - 1; i >= 0; i--) if (previousInventory && inventory[i].amount > 0) { currentInventory = i; previousInventory = false; }
            previousInventory = false;
        }
        else if (joystickAxe5 && Input.GetAxis("JoystickAxe5") == 0) joystickAxe5 = false;

        // The UseInventory button works even when the inventory GUI is hidden.
        if (!isDead && ((inventoryShown && (!joystickAxe6 && Input.GetAxis("JoystickAxe6") > 0.5f || useInventory)) || Input.GetButtonDown("UseInventory")))
        {
            joystickAxe6 = true;

            if (inventory[currentInventory].inventoryType == PickupType.HealthBag)
            {
                // Requires at least one missing hit point; healing is zero while oxygen or food is
                // used up.
                if (inventory[currentInventory].amount > 0 && playerHealth.hitPoints < playerHealth.maximumHitPoints - 1)
                {
                    int healthAmount = (playerHealth.oxigenAmount > 0 && playerHealth.foodAmount > 0) ? inventory[currentInventory].points : 0;
                    // Healing is capped at the missing health: at 70 of 100 with 50 points it
                    // heals 30 and leaves 20 points in the unit.
                    healthAmount = Mathf.Min(healthAmount, Mathf.RoundToInt(playerHealth.maximumHitPoints - playerHealth.hitPoints));
                    InfoText("Health + " + healthAmount);
                    // The GetHealth message is sent only for big heals: at least half the health
                    // missing and at least 10% restored.
                    if (playerHealth.maximumHitPoints - playerHealth.hitPoints >= playerHealth.maximumHitPoints * 0.5f && healthAmount >= playerHealth.maximumHitPoints * 0.1f)
                        SendMessage("GetHealth", SendMessageOptions.DontRequireReceiver);
                    playerHealth.hitPoints += healthAmount;
                    playerHealth.hitPoints = Mathf.Min(playerHealth.hitPoints, playerHealth.maximumHitPoints);
                    inventory[currentInventory].points = inventory[currentInventory].points - healthAmount;

                    // A spent unit refills to its stored maximum points and the count drops by
                    // one, then an empty slot moves the selection on.
                    if (inventory[currentInventory].points <= 0)
                    {
                        inventory[currentInventory].points = (int)inventory[currentInventory].maxPoints;
                        inventory[currentInventory].amount--;
                        SelectNextInventory();
                    }
                }
            }
            else if (inventory[currentInventory].inventoryType == PickupType.Food)
            {
                if (inventory[currentInventory].amount > 0 && playerHealth.foodAmount < playerHealth.maxFoodAmount - 1)
                {
                    // Eating is capped at the missing food; eating while starving first refills
                    // health to maximum.
                    int foodAmount = Mathf.Min(inventory[currentInventory].points, Mathf.RoundToInt(playerHealth.maxFoodAmount - playerHealth.foodAmount));
                    InfoText("Hunger - " + foodAmount);
                    SendMessage("GetFood", SendMessageOptions.DontRequireReceiver);
                    if (playerHealth.foodAmount <= 0) playerHealth.hitPoints = playerHealth.maximumHitPoints;
                    playerHealth.foodAmount += foodAmount;
                    playerHealth.foodAmount = Mathf.Min(playerHealth.foodAmount, playerHealth.maxFoodAmount);
                    inventory[currentInventory].points = inventory[currentInventory].points - foodAmount;

                    if (inventory[currentInventory].points <= 0)
                    {
                        inventory[currentInventory].points = (int)inventory[currentInventory].maxPoints;
                        inventory[currentInventory].amount--;
                        SelectNextInventory();
                    }
                }
            }
            else if (inventory[currentInventory].inventoryType == PickupType.Drugs && inventory[currentInventory].amount > 0) StartCoroutine(UseDrugs());

            useInventory = false;
        }
        else if (joystickAxe6 && Input.GetAxis("JoystickAxe6") == 0) joystickAxe6 = false;
    }

    public virtual IEnumerator UseDrugs()
    {
        // Only runs while the time multiplier is 1, so it cannot start during another slowdown.
        if (timeScaler == null || timeScaler.timeMultiplier != 1.0f) yield break;
        InfoText(inventory[currentInventory].inventoryName + " used");
        SendMessage("GetFood", SendMessageOptions.DontRequireReceiver);
        // Eating from the drug item adds its points as food capped at the missing amount and
        // consumes one whole unit without touching points.
        int pillsAmount = Mathf.Min(inventory[currentInventory].points, Mathf.RoundToInt(playerHealth.maxFoodAmount - playerHealth.foodAmount));
        if (playerHealth.foodAmount <= 0) playerHealth.hitPoints = playerHealth.maximumHitPoints;
        playerHealth.foodAmount += pillsAmount;
        playerHealth.foodAmount = Mathf.Min(playerHealth.foodAmount, playerHealth.maxFoodAmount);
        inventory[currentInventory].amount--;
        SelectNextInventory();
        // Time slows to a quarter and the camera effects follow the game's effects setting, both
        // for 15 seconds.
        timeScaler.timeMultiplier = 0.25f;

        foreach (MonoBehaviour drugsEffect in drugsEffects)
        {
            drugsEffect.enabled = GameStatus.enableEffects;
        }

        yield return new WaitForSeconds(15.0f);

        timeScaler.timeMultiplier = 1.0f;

        foreach (MonoBehaviour drugsEffect in drugsEffects)
        {
            drugsEffect.enabled = false;
        }
    }

    /// <summary>
    /// Acts only when the current slot count is exactly 0: searches forward first, then backward;
    /// with counts 0,0,3 and current 1 it picks slot 2.
    /// </summary>
    public virtual void SelectNextInventory()
    {
        if (inventory[currentInventory].amount == 0)
        {
            for (int i = currentInventory; i < inventory.Length; i++)
            {
                if (inventory[i].amount > 0)
                {
                    currentInventory = i;
                    return;
                }
            }
            for (int i = currentInventory; i >= 0; i--)
            {
                if (inventory[i].amount > 0)
                {
                    currentInventory = i;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Sums counts across all slots of the given type.
    /// </summary>
    public virtual int GetInventoryCount(PickupType invType)
    {
        int count = 0;

        foreach (Inventory inv in inventory)
        {
            if (inv.inventoryType == invType)
                count += inv.amount;
        }

        return count;
    }

    public virtual void NextInventory() { if (inventoryShown) nextInventory = true; }
    public virtual void PreviousInventory() { if (inventoryShown) previousInventory = true; }
    public virtual void UseInventory() { if (inventoryShown) useInventory = true; }

    /// <summary>
    /// Counts owned weapons with a droppable prefab, then subtracts one per pair whose two halves
    /// are both owned, so a pair counts once; an owned pair plus a pistol gives 3 − 1 = 2.
    /// </summary>
    public virtual int GetWeaponsCount()
    {
        int count = 0;

        for (int i = 0; i < weapons.Length; i++)
            if (weapons[i].hasWeapon && weapons[i].droppableWeapon != null)
                count += 1;

        foreach (SwitchWeapons sw in switchWeapons)
        {
            if (sw.primaryWeapon != null && weapons[sw.primaryIndex].hasWeapon &&
                sw.secondaryWeapon != null && weapons[sw.secondaryIndex].hasWeapon)
                count -= 1;
        }

        return count;
    }

    /// <summary>
    /// True only when both indices belong to the same pair; an unpaired index never matches, even
    /// itself.
    /// </summary>
    public virtual bool IsSameWeapon(int index, int otherIndex)
    {
        foreach (SwitchWeapons sw in switchWeapons)
        {
            if ((sw.primaryIndex == index || sw.secondaryIndex == index) && (sw.primaryIndex == otherIndex || sw.secondaryIndex == otherIndex))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Maps a secondary index to its pair's primary; indices in no pair come back unchanged.
    /// </summary>
    public virtual int FindPrimary(int index)
    {
        foreach (SwitchWeapons sw in switchWeapons)
        {
            if (sw.primaryIndex == index || sw.secondaryIndex == index)
                return sw.primaryIndex;
        }

        return index;
    }

    /// <summary>
    /// Only paired indices are affected: ownership is set for both halves, but only the matched
    /// half's object is shown or hidden.
    /// </summary>
    public virtual void ActivateWeapon(int index, bool has, bool activated)
    {
        foreach (SwitchWeapons sw in switchWeapons)
        {
            if (sw.primaryIndex == index || sw.secondaryIndex == index)
            {
                if (sw.primaryWeapon != null)
                {
                    weapons[sw.primaryIndex].hasWeapon = has;
                    if (sw.primaryIndex == index) sw.primaryWeapon.SetActive(activated);
                }
                if (sw.secondaryWeapon != null)
                {
                    weapons[sw.secondaryIndex].hasWeapon = has;
                    if (sw.secondaryIndex == index) sw.secondaryWeapon.SetActive(activated);
                }
            }
        }
    }

    public virtual void Drop(int index, bool doSelect)
    {
        // Nothing is dropped without a droppable prefab, or when a new weapon must be selected but
        // fewer than two are owned.
        if (weapons[index].droppableWeapon == null || doSelect && GetWeaponsCount() < 2) return;
        ActivateWeapon(index, false, false);
        Rigidbody droppedWeapon = Spawner.Spawn(weapons[index].droppableWeapon.gameObject, weapons[index].dropPosition.position, weapons[index].dropPosition.rotation).GetComponent<Rigidbody>();
        // The dropped copy inherits the player's velocity plus a forward throw of 0.8 to 1.25
        // times dropSpeed, and is given no ammunition.
        droppedWeapon.velocity = controller.velocity + t.forward * Random.Range(0.8f, 1.25f) * weapons[index].dropSpeed;
        droppedWeapon.BroadcastMessage("SetAmount", 0, SendMessageOptions.DontRequireReceiver);
        StartCoroutine(HandleCollisions(droppedWeapon.gameObject));

        if (!doSelect) return;
        // The last owned index wins, then is mapped to its pair's primary before being selected.
        for (int i = 0; i < weapons.Length; i++) if (weapons[i].hasWeapon) currentWeapon = i;
        currentWeapon = FindPrimary(currentWeapon);
        BroadcastMessage("SelectCurrentWeapon", currentWeapon);
    }

    /// <summary>
    /// The flag is set for one frame; a second call while it is set clears it and ends.
    /// </summary>
    public virtual IEnumerator Action()
    {
        if (action == true) { action = false; yield break; }
        action = true;
        yield return action;
        action = false;
    }

    public virtual void InfoText(string text)
    {
        if (playerGUI.infoTextGUI != null) playerGUI.infoTextGUI.GetComponent<TimedFadeText>().Fade(text);
    }

    public virtual void HidePlayer(bool hide)
    {
        hidePlayer = hide;
        // Behaviours are cached only on hide; showing re-enables the cached set except this
        // component.
        if (hide == true) coms = GetComponents<Behaviour>();
        foreach (Behaviour com in coms) if (com != this) com.enabled = !hide;
        // On show, the armor child returns only if armor is still held; every other child follows
        // the hide flag.
        for (int i = 0; i < t.childCount; i++) if (!hide && (t.GetChild(i).gameObject == playerHealth.armorObject))
                playerHealth.armorObject.SetActive(playerHealth.hasArmor);
            else t.GetChild(i).gameObject.SetActive(!hide);
        // Pitch is reset on show, undoing any time-based pitch change.
        if (!hide) foreach (AudioSource au in aus) au.pitch = 1.0f;
    }

    /// <summary>
    /// The player ignores the dropped object's colliders for two seconds, so it does not collide
    /// with the player as it leaves; collisions return only if the object still exists.
    /// </summary>
    public virtual IEnumerator HandleCollisions(GameObject go)
    {
        Collider[] colliders = go.GetComponentsInChildren<Collider>();
        foreach (Collider c in colliders) Physics.IgnoreCollision(c, col, true);
        yield return new WaitForSeconds(2.0f);
        if (go != null) foreach (Collider c in colliders) Physics.IgnoreCollision(c, col, false);
    }

    /// <summary>
    /// Copies pose by matching child names recursively; unmatched branches are left as spawned, and
    /// each copied collider ignores the player's collider.
    /// </summary>
    public virtual void CopyTransformsRecurse(Transform src, Transform dst)
    {
        Collider c = dst.GetComponent<Collider>();
        if (c != null) Physics.IgnoreCollision(c, col);
        dst.position = src.position;
        dst.rotation = src.rotation;
        for (int i = 0; i < dst.childCount; ++i)
        {
            Transform child = dst.GetChild(i);
            Transform curSrc = src.Find(child.name);
            if (curSrc != null) CopyTransformsRecurse(curSrc, child);
        }
    }

    public virtual void Main()
    {
    }
}

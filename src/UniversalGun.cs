using System.Collections;
using UnityEngine;


[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Weapon/Universal Gun")]
[System.Serializable]
public class UniversalGun : MonoBehaviour

{

//Our Bullets
public GameObject[]          bullet = new GameObject[1];
//Our lightFlasshLight
public Light                 lightFlash;
//Our MuzzleFlash
public Renderer              muzzleFlash;
//Our particle effect
public GameObject            particleEffect;
//Our flashlight light
public Light                 flashlight;
//Our shot sound as SourceClip close range
public AudioClip             shotNearSound;
//Our shot sound as SourceClip far range
public AudioClip             shotFarSound;
//Our distance between near and far sound
public float                 farSoundStartDist = 6.0f;
//Our empty gun sound as SourceClip
public AudioClip             emptySound;
//Our reload sound as SourceClip
public AudioClip             reloadSound;
//Burst or fireRate or autoFire
public BurstMode             burstMode = BurstMode.Auto;
//Single-Fire
public bool                  useSingleFire = true;
//Burst-Fire
public bool                  useBurstFire = true;
//Auto-fire
public bool                  useAutoFire = true;
//Time between two shots
public float                 fireRate = 0.1f;
//Velocity for instantiated projectile
public float                 bulletSpeed = 20;
//How many rounds the gun contains
public int                   bulletsPerClip = 30;
//Bullets left in gun
public int                   bulletsLeft;
//Clips available
public int                   clips = 20;
//Weapon status
private Transform            t;
private Rigidbody            rb;
private AudioSource          au;
private Player               player;
private CharacterController  controller;
[HideInInspector]
public bool                  inScope = false;
private ParticleEmitter[]    childEmitters;
private int                  count = 0;
[HideInInspector]
public bool                  shoot = false;
[HideInInspector]
public int                   m_LastFrameShot = -1;
[HideInInspector]
public float                 nextFireTime;
[HideInInspector]
public float                 lastFireTime;
private bool                 effectActive         = true;
private bool                 emptyAudio           = false;
private bool                 switchMode           = false;
private bool                 busy                 = false;
//Time for shooting anim
public float                 shotTime             = 0.1f;
//Delay with sound
public float                 shotDelay;
//Time for reloading anim
public float                 reloadTime           = 2;
//Target of camera sight
public Transform             sightTarget;
//Our own image for scope optics
public Texture               scopeTexture;
//Field of view while looking through the scope
public float                 scopeFOV             = 7.5f;
//Position the empty hulls are thrown from
public Transform             throwPos;
//Rigibody of empty hull
public Rigidbody             emptyHull;
//Force of empty hull throw
public float                 hullSpeed            = 3.0f;
//Torque of thrown empty hull
public float                 hullTorque           = 15.0f;
//Left arm position, if used.
public Transform             leftArmPos;
//Precision
public float                 baseInaccuracy       =  0.5f;
//Rate of increase
public float                 inaccuracyIncreaseOverTime = 0.03f;
//Maximum of inaccuracy
public float                 maximumInaccuracy    =  2.0f;
//Inaccuracy of current weapon instance
public float                 inaccuracy;
//Quaternion
private  Quaternion          currentRotation;
//Backup
private  float               origLightflash       = 1.0f;
private  float               origFlashlight       = 1.5f;
private  float               vol;
//Recoil
public   Vector2             recoil               = new Vector2 (0.5f, 0.5f);
public   Vector2             recoilOffset         = new Vector2 (0.0f,-1.0f);


public virtual void Awake ()
{
  // Setup reference to local transform
  t                = transform;

  // Setup reference to “hovercraft style” controller (Rigidbody)
  rb               =  t.root.GetComponent<Rigidbody>();

  // Setup AudioSource component
  au               = audio;

  // Setup reference to player script
  player           = t.root.GetComponent< Player >();

  // Setup refrence to "walking" controller
  controller       = t.root.GetComponent< CharacterController >();

  // Does this weapon show any particle effects?
  if (particleEffect != null)
     {
      childEmitters = particleEffect.GetComponentsInChildren< ParticleEmitter >();
      SetSpecialEffectActive(false);
      }

  // Do we have an inspector entry for lightFlash?
  if (lightFlash != null)
     origLightflash = lightFlash.intensity;

  // Do we have an inspector entry for a flashlight?
  if (flashlight != null)
     origFlashlight = flashlight.intensity;

  // Set value from Inspector:
  inaccuracy       = baseInaccuracy;

  // Save standard audio volume:
  vol              = au.volume;
}


public virtual void Update ()
{
  // Switch on/off local flashlight:
  if (flashlight != null)
     {
      if (player != null)
         {
          if (Input.GetButtonDown("LaserSight"))
             {
              player.flashlight   = !player.flashlight;
              flashlight.enabled  =  player.flashlight; 
              }
          }
      else
          flashlight.enabled = QualitySettings.GetQualityLevel() > 3 && RenderSettings.ambientLight.grayscale < 0.1f; //turn on always

      if (flashlight.enabled)
          flashlight.intensity = origFlashlight * (1 - RenderSettings.ambientLight.grayscale);
      }
}


public virtual void LateUpdate ()
{
  // Do we have an input entry for burst-mode (middle mouse button) -> switch mode
  if (Input.GetButtonDown("BurstMode") && player != null || switchMode)
     {
      if (useBurstFire == true && (burstMode == BurstMode.Single || (useSingleFire == false && burstMode == BurstMode.Auto)))
         {
          burstMode = BurstMode.Burst;
          }
          else
          if (useAutoFire == true && (burstMode == BurstMode.Burst || (useBurstFire == false && burstMode == BurstMode.Single)))
             {
              burstMode = BurstMode.Auto;
              }
              else            
              if (useSingleFire == true && (burstMode == BurstMode.Auto || (useAutoFire == false && burstMode == BurstMode.Burst)))
                  burstMode = BurstMode.Single;
        
      switchMode = false;
      }
      

    
  // Did we shot this frame?
  if (m_LastFrameShot == Time.frameCount)
        {
         count++; //count for burst mode

         // Does this weapon have a lightFlashLight and high graphics?
         if (lightFlash != null && QualitySettings.GetQualityLevel() > 2)
            {
             lightFlash.enabled    = GameStatus.enableLights;
             lightFlash.intensity  = origLightflash *  (1 - RenderSettings.ambientLight.grayscale);
             }
    
         // Does this weapon show particle effect?
         if (particleEffect !=  null)
             SetSpecialEffectActive(true);

         // Does this weapon show a muzzle flash?
         if (muzzleFlash !=  null)
            {
             muzzleFlash.transform.localRotation = Quaternion.AngleAxis (Random.value * 360, Vector3.forward);
             muzzleFlash.enabled = true;
             }
     
         //Play close range sound. Compare with camera, NOT weapon
         if (Vector3.Distance(LevelStatus.currCamera.transform.position, t.position) < farSoundStartDist)
            {
             if (shotNearSound != null)
                 au.PlayOneShot(shotNearSound, AudioListener.volume);
             }
             else
             //Play far range sound
             if (shotFarSound != null)
                 au.PlayOneShot(shotFarSound, AudioListener.volume);
        }
        else
        //Disable light flash and particle effect
        {
         if (lightFlash != null)
             lightFlash.enabled = false;

         if (particleEffect != null)
             SetSpecialEffectActive(false);

          if (muzzleFlash != null)
             muzzleFlash.enabled = false;
                   
         if (Time.time + fireRate - nextFireTime > shotTime)
             shoot = false;
         }


 
    //Dependent on last time u shot, reset localRotation to normal or increase inaccuracy:
    if (Time.time == lastFireTime)
       {
        //Dependent on time after shot, increase inaccuracy:
        if (nextFireTime >= Time.time && burstMode != BurstMode.Single)
           {
            inaccuracy  += inaccuracyIncreaseOverTime;

          //Push recoil up to maximum
            if (inaccuracy >= maximumInaccuracy)
                inaccuracy  = maximumInaccuracy;
            }
                
        //Dependent on gun empty and nextFireTime passed, play empty sound:
        if (!emptyAudio && bulletsLeft == 0 && !busy)
           {
            if (emptySound != null)
                au.PlayOneShot(emptySound, 0.3f * AudioListener.volume); 
            emptyAudio = true;
            }
        }
         else
             {
             count      = 0;
             emptyAudio = false;
             inaccuracy -=  inaccuracyIncreaseOverTime * 3;   

             //Push recoil down to minimum
             if (inaccuracy <= baseInaccuracy)
                 inaccuracy  = baseInaccuracy;
             }
        
}


public virtual IEnumerator Fire()
{
  //If gun is empty, play no shot animation:
  if (bulletsLeft == 0 && clips == 0)
     SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver); 
  else
  //If gun is empty, play reload sound and animation:
  if (bulletsLeft == 0 && clips > 0)
     {
      if (Time.time < nextFireTime + shotTime)
          yield                    return new WaitForSeconds(shotTime + 0.3f);

      StartCoroutine (Reload()); 
      }
      else
      //If not busy, not empty and weapon was changed, fire:
      if (!busy)
         if (burstMode ==  BurstMode.Single && count >= 1) 
             SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
             else
             if (burstMode ==  BurstMode.Burst && count >= 3) 
                 SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
                 else
                 //Dependent on fire rate, fire:
                 if (Time.time > nextFireTime)
                    if (bulletsLeft > 0)
                        {
                         StartCoroutine(FireOneShot());
                         nextFireTime      = Time.time + fireRate;
                         }
                
   lastFireTime   = Time.time;
}


public virtual IEnumerator FireOneShot()
{
  shoot          = true;

  // Shot animation, Send message means your own weapon object needs a public function FireOneShot () {}
  if (shotDelay > 0)
      yield          return new WaitForSeconds(shotDelay);


  //First set normal rotation:
  currentRotation    = t.localRotation;

  //add recoil and fire animation:
  if (player != null)
     {
      Vector2 random  = new Vector2 (0.0f,0.0f);

      //First-Person-View
      if (player.fpsCam !=  null)
         {
          random              = new Vector2( Random.Range(recoil.x, -recoil.x), Random.Range(recoil.y, -recoil.y) );
          player.fpsCam.inertialX       += recoilOffset.x + random.x;  
          player.fpsCam.inertialY       += recoilOffset.y + random.y; 
          }
          else
          //Third-Person-View
          if (player.tpsCam !=  null)
              if (player.tpsCam.startThirdPerson == false  || TPSCamera.downSight)
                 {
                  random              = new Vector2( Random.Range(recoil.x, -recoil.x), Random.Range(recoil.y, -recoil.y) );          
                  player.tpsAnim.x           += recoilOffset.x + random.x;    
                  player.tpsAnim.y           += recoilOffset.y + random.y;    
                  } 

      }

 
//Spawn every bullet

  for (int i = 0; i <  bullet.Length; i++)
      if (bullet[i] !=  null)
         {

          //Set static variance of weapon
          t.Rotate (Random.Range(-0.5f, 0.5f) * inaccuracy, Random.Range(-0.5f, 0.5f) * inaccuracy, 0);
 
          //Check for rigidbody added. If bullet has no rigibody component is must be a raycast:
          if (bullet[i].rigidbody !=  null)
             {
              //Use "GetComponent< Rigidbody>()" because instantiated bullet may not have received a custom tag:
              Rigidbody instantiatedProjectile = Spawner.Spawn(bullet[i], t.position, t.rotation).GetComponent< Rigidbody>();

              // Work, gun is occupied by player
              if (rb != null) 
                  instantiatedProjectile.velocity = rb.GetPointVelocity(t.position) + t.TransformDirection(0, 0, bulletSpeed);

              else
              // Work, gun is occupied by player and is first-person controller
              if (controller != null)
                  instantiatedProjectile.velocity = controller.velocity             + t.TransformDirection(0, 0, bulletSpeed);

              else
              // Set velocity if gun has no occupant
                  instantiatedProjectile.velocity = t.TransformDirection(0, 0, bulletSpeed);
         
              //Projectile must not hit its own shooter
              if (t.root.collider !=  null)
                  Physics.IgnoreCollision (instantiatedProjectile.collider, t.root.collider);
              }
              else
              {
              //Bullet without rigidbody handles itself:
              Spawner.Spawn(bullet[i], t.position, t.rotation);
              }

          //Set back full accuracy for next shot
          t.localRotation = currentRotation;
          }


  //Spawn hull, if we have one:
  if (emptyHull != null)
     {
      //Use "GetComponent< Rigidbody>()" because instantiated hull may not have received a custom tag:
      Rigidbody instantiatedHull = Spawner.Spawn(emptyHull.gameObject, throwPos.position, throwPos.rotation).GetComponent< Rigidbody>();

      // Work, gun is occupied by player
      if (rb != null) 
          instantiatedHull.velocity = rb.GetPointVelocity(throwPos.position) + throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);

      else
      // Work, gun is occupied by player and is first-person controller
      if (controller != null)
          instantiatedHull.velocity = controller.velocity                    + throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);

      else
      // Set velocity if gun has no occupant
          instantiatedHull.velocity = throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);

      instantiatedHull.maxAngularVelocity = hullTorque * 2;
      instantiatedHull.AddRelativeTorque(0,-Random.Range(0.5f, 2f) * hullTorque, 0);

      //Hull must not hit its own shooter
      if (t.root.collider !=  null)
          Physics.IgnoreCollision (instantiatedHull.collider, t.root.collider);
      }


  //Update status
  bulletsLeft--;

  //Define last frame we shot generated this particle emiter
  m_LastFrameShot = Time.frameCount;
}


public virtual void SetSpecialEffectActive (bool on)
{
  if (on != effectActive )
  {
   foreach (ParticleEmitter item in childEmitters)  
            item.emit = on;

   effectActive = on;
  }
}


//Reload weapon
public virtual IEnumerator Reload()
{

   //Start - Stop own animations while player is busy
  if (player !=  null)
      if ( (player.fpsAnim != null && FPSAnimation.busy) || (player.tpsAnim != null && TPSAnimation.busy) )
          yield break;


  //Can gun be reloaded?
  if (bulletsLeft < bulletsPerClip && clips > 0 && !busy == true)
     {
      busy               = true;

      //Reload, sends float reloadTime to weapon
      SendMessageUpwards("Reloading", reloadTime, SendMessageOptions.DontRequireReceiver);  

      //Play reload sound
      if (reloadSound != null)
          au.PlayOneShot(reloadSound, 0.4f * AudioListener.volume); 
      yield             return new WaitForSeconds(reloadTime);

      clips             -= 1;
      bulletsLeft        = bulletsPerClip;
      busy               = false;
      }
}


//Set standard vars, if other weapon becomes active
public virtual void WeaponChanged()
{
    busy = false;
    //Leave gun normal
    au.pitch = 1.0f;

    if (player !=  null)
        if (flashlight != null)
            flashlight.enabled = player.flashlight;
}


public virtual void LaserSight()
{
  //Toggle the player's flashlight:
  if (player !=  null)
      if (flashlight != null)
         {
          player.flashlight   = !player.flashlight;
          flashlight.enabled  =  player.flashlight; 
          }
}


//Light on
public virtual void     TurnOn()
{
  //Only if a player holds the gun
  if (player !=  null)
      if (flashlight != null)
         {
          player.flashlight   = true;
          flashlight.enabled  = true; 
          }
}


//Light off
public virtual void TurnOff()
{
  //Only if a player holds the gun
  if (player !=  null)
      if (flashlight != null)
         {
          player.flashlight   = false;
          flashlight.enabled  = false; 
          }
}


//Show optics
public virtual void ShowOptics()
{
  //Only optics have a scope texture:
  if (scopeTexture != null)
     {
      inScope = true;
      }
}


//Hide optics
public virtual void HideOptics()
{
  //Only optics have a scope texture:
  if (scopeTexture !=  null)
      inScope = false;
}


public virtual void SwitchMode ()
{
  switchMode = true;
}


public virtual int GetBulletsLeft()
{
  return bulletsLeft;
}


public virtual int GetClips()
{
  return clips;
}


}

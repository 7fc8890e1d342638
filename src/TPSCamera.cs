/*
 * Drives a camera rig that switches between a third-person orbit, a first-person view and a
 * weapon-sight view. LateUpdate reads the view and down-sight buttons each frame and, on a ragdoll
 * camera, calls LateUpdate5. LateUpdate5 picks the zoom and field of view, builds the view
 * rotation, then places rotateTransform for the active view, restores the FOV and moves the
 * crosshair. The rotation and downSight fields are static, so every instance and other classes
 * share one value. Start must run first because it caches the player, tpsAnim and the baseline
 * FOV.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Camera/TPS Camera")]

public class TPSCamera : MonoBehaviour {
	public Joystick cameraJoystick;
	public Camera cameraR;
	public Camera cameraL;
	public Transform rotateTransform;
	public Transform fstTarget;
	public float fstDistance = 0.01f;
	public Transform thdTarget;

	/// <summary>
	/// Offsets are in camera space: camOffset and zoomOffset are rotated by the full view rotation,
	/// closeOffset by the yaw alone.
	/// </summary>
	public Vector3 closeOffset = new Vector3(0.6f, 0.3f, 0);
    public Vector3 camOffset = new Vector3(0.6f, 0.3f, -1.2f);
	public Vector3 zoomOffset = new Vector3(0.45f, 0.3f, -0.35f);

	public float sightDistance = 0.01f;
	public float sightFOV = 45f;
	public float zoomFOV = 45f;

	public float xSpeed = 20f;
    public float ySpeed = 7.2f;
	public float yMinLimit = -80;
    public float yMaxLimit = 80;
	public float scrollMinLimit = 0.35f;
    public float scrollMaxLimit = 2.4f;
	public float smoothSpeed = 6f;
	public bool inertia = true;
	public float maxInertialSpeed = 24f;

	public LayerMask lineOfSightMask = -1;
	public float closerRadius = 0.2f;

	public bool startThirdPerson = true;
	public bool zoomWhenAim = false;
	public bool zoomWhenAutoAim = false;
	public bool switchViews = true;
	public bool instantSwitching = true;
	public bool animateWeaponReload = true;
	public bool hideHead = false;
	public Renderer playerMesh;
	public Material[] replaceMat;

	public bool ragdollCamera = false;

	/// <summary>
	/// Distance from the wall-checked pivot to the wanted orbit position, recomputed every
	/// third-person frame.
	/// </summary>
	[HideInInspector] public float distance;
	/// <summary>
	/// Actual distance from the pivot to the camera, eased toward the goal of the active view.
	/// </summary>
	[HideInInspector] public float currentDistance;
	/// <summary>
	/// Ratio of the current FOV to the baseline FOV, so zoomed views turn more slowly.
	/// </summary>
	[HideInInspector] public float fovMultiplier = 1f;
	[HideInInspector] public bool zoom;
	[System.NonSerialized] public static Quaternion rotation;
	[System.NonSerialized] public static bool downSight;

	/// <summary>
	/// Accumulated yaw (x) and pitch (y) in degrees.
	/// </summary>
	private float x = 0f;
	private float y = 0f;
	private Transform tr;
	private Transform target;
	private Vector3 direction;
	private Vector3 cameraOffset;
	private Vector3 smoothTargetPos;
	/// <summary>
	/// Scroll-wheel goal distance, kept between scrollMinLimit and scrollMaxLimit.
	/// </summary>
	private float scrollDistance = 2.4f;
	/// <summary>
	/// Baseline FOV captured in Start; unzoomed views ease back to it.
	/// </summary>
	private float currentFOV;
	/// <summary>
	/// Local rotation captured in Start, reused as the fixed ragdoll first-person rotation.
	/// </summary>
	private Quaternion ragdollRot;
	
	private Quaternion camYRotation;
	private Material[] originalMat;

	private Player player;
	private TPSAnimation tpsAnim;
	private MonoBehaviour pauseEffect;
	private Gyroscope gyro;

	public virtual void  Start (){
		// Any inspector value is replaced by this transform; tr, its root, is the third-person
		// parent and the target of the optics messages.
		rotateTransform = transform;
		tr = rotateTransform.root;
		player = LevelStatus.player;
		tpsAnim = LevelStatus.player.tpsAnim;

		// First person starts at fstDistance; third person starts fully zoomed out at
		// scrollMaxLimit.
		currentDistance = !startThirdPerson ? fstDistance : scrollMaxLimit;
		cameraOffset = camOffset;
		currentFOV = cameraR.fieldOfView;

		if(ragdollCamera){
			// A ragdoll camera borrows the joystick from the player's TPS camera, or else from its
			// FPS camera.
			cameraJoystick = LevelStatus.player.tpsCam != null ? LevelStatus.player.tpsCam.cameraJoystick : LevelStatus.player.fpsCam.cameraJoystick;
			downSight = false;
			ragdollRot = rotateTransform.localRotation;
			// Seeding x and y from the current angles makes the first frame continue from this
			// pose instead of snapping to zero.
			x = rotateTransform.eulerAngles.y;
		    y = rotateTransform.eulerAngles.x;
			
			// gyro stays null unless gyro or headset mode is on; the gyro branches below read it.
			if(GameStatus.useGyro || GameStatus.headsetMode) gyro = Input.gyro;
		} else if(GameStatus.gameType != GameType.ThirdPerson) GameStatus.gameType = GameType.ThirdPerson;

		// Cached so HideHead(false) can restore the mesh; HideHead therefore relies on hideHead
		// having been true at Start.
		if(hideHead) originalMat = playerMesh.sharedMaterials;

        // Stops physics from spinning the camera.
        if(GetComponent<Rigidbody>())
			GetComponent<Rigidbody>().freezeRotation = true;
	}

	public virtual void LateUpdate(){
		if(switchViews && Input.GetButtonDown("Camera")){
			startThirdPerson = !startThirdPerson;
			downSight = false;
		}
		// Down sight needs a weapon with a sightTarget and no busy animation; while aiming, it
		// also waits for CameraAimTargets.aimed.
		if(Input.GetButtonDown("DownSight") && !ragdollCamera){
			if(downSight) downSight = false;
			else if(player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.sightTarget != null && !TPSAnimation.busy){
				if(!tpsAnim.aim || (tpsAnim.aim && CameraAimTargets.aimed)) downSight = true;
			}
		}
		
		// Only a ragdoll camera is positioned from here.
		if(ragdollCamera) LateUpdate5 ();
	}

	public virtual void LateUpdate5(){
        // Skips paused frames, where every lerp below would stall.
        if(Time.deltaTime == 0 || Time.timeScale == 0) return;

		if(fstTarget == null || thdTarget == null) return;
		
		// Example: baseline 60 and current 45 give 0.75, so look input turns at 75%; a gap of 0.1
		// degrees or less counts as 1.
		fovMultiplier = Mathf.Abs(currentFOV - cameraR.fieldOfView) <= 0.1f ? 1f : cameraR.fieldOfView / currentFOV;
		
		// Aim zoom applies when zoomWhenAim is on and either auto-aim zoom is allowed or no
		// auto-aim is active.
		bool aimZoom = zoomWhenAim && (zoomWhenAutoAim || !player.gameStatus.autoAim.autoAiming);
		// Zoom is on when aiming in third person with aim zoom, or when Fire3 is held in first
		// person or without aim zoom; it is never on in down sight, busy animations or a ragdoll
		// camera.
		zoom = (startThirdPerson && aimZoom && tpsAnim.aim && !TPSAnimation.busy || (!startThirdPerson || !aimZoom) && Input.GetButton("Fire3")) && !downSight && !TPSAnimation.busy && !ragdollCamera;

		if(zoom){
			cameraR.fieldOfView = Mathf.Lerp(cameraR.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);
			if(cameraL != null) cameraL.fieldOfView = cameraR.fieldOfView;
		}

		if(ragdollCamera){
			// Touch input uses the joystick, otherwise the mouse axis plus two extra axes; the sum
			// is clamped to -1..1. Example: 0.5 input, fovMultiplier 0.75 and xSpeed 20 add 7.5
			// degrees of yaw.
			x += Mathf.Clamp(Input.touchCount != 0 ? cameraJoystick != null ? cameraJoystick.position.x : 0 : Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal3") + Input.GetAxis("Horizontal4"), -1, 1) * fovMultiplier * (GameStatus.gameType != GameType.ThirdPerson ? xSpeed : GameStatus.mouseSensitivityX);
			y -= Mathf.Clamp(Input.touchCount != 0 ? cameraJoystick != null ? cameraJoystick.position.y : 0 : Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical3") + Input.GetAxis("Vertical4"), -1, 1) * fovMultiplier * (GameStatus.gameType != GameType.ThirdPerson ? ySpeed : GameStatus.mouseSensitivityY);

			if(GameStatus.gameType == GameType.ThirdPerson){
				// In VR or headset mode the gyro attitude sets the view: headset mode adds only
				// input yaw, finger rotation also adds input pitch, otherwise tpsAnim.cameraBase
				// is the base.
				if((GameStatus.useGyro && GameStatus.fullVR) || GameStatus.headsetMode){
					Quaternion xQuaternion = Quaternion.Euler(y, 0, 0);
					Quaternion yQuaternion = Quaternion.Euler(0, x, 0);

					if(GameStatus.headsetMode) tpsAnim.gyroRotation = yQuaternion * TPSAnimation.ConvertRotation (tpsAnim.referenceRotation * gyro.attitude);
					else if(GameStatus.fingerRotation) tpsAnim.gyroRotation = yQuaternion * TPSAnimation.ConvertRotation (tpsAnim.referenceRotation * gyro.attitude) * xQuaternion;
					else tpsAnim.gyroRotation = tpsAnim.cameraBase * TPSAnimation.ConvertRotation (tpsAnim.referenceRotation * gyro.attitude);
				} else {
					// Plain gyro mode adds the rotation rate to the same accumulated angles the
					// input drives.
					if(GameStatus.useGyro){
						x -= gyro.rotationRateUnbiased.y * GameStatus.gyroSensitivity;
						y -= gyro.rotationRateUnbiased.x * GameStatus.gyroSensitivity;
					}

					tpsAnim.gyroRotation = Quaternion.Euler(y, x, 0);
				}

				// With inertia, camRotation slerps toward the target by maxInertialSpeed times
				// deltaTime each frame instead of snapping.
				tpsAnim.camRotation = !inertia ? tpsAnim.gyroRotation : Quaternion.Slerp(tpsAnim.camRotation, tpsAnim.gyroRotation, Time.deltaTime * maxInertialSpeed);
			}
		}

		// Third-person games take the view from tpsAnim.camRotation; camYRotation keeps only its
		// yaw for the shoulder pivot.
		if(GameStatus.gameType == GameType.ThirdPerson){
			rotation = tpsAnim.camRotation;
			camYRotation = Quaternion.Euler(0, rotation.eulerAngles.y, 0);
		} else {
			rotation = Quaternion.Euler(y, x, 0);
			camYRotation = Quaternion.Euler(0, x, 0);
		}

		if(downSight){
			// The camera sits on the weapon's sight target, pulled back by sightDistance;
			// smoothTargetPos is reset so leaving sight starts the orbit at the target.
			target = player.weapons[player.currentWeapon].weapon.sightTarget;
			smoothTargetPos = thdTarget.position;

			currentDistance = instantSwitching ? sightDistance : Mathf.Lerp(currentDistance, sightDistance, Time.deltaTime * smoothSpeed);
			
			// Once the FOV is within 5 degrees of sightFOV and the distance has settled, a scoped
			// weapon jumps to its scopeFOV and ShowOptics is broadcast down the player hierarchy.
			if(Mathf.Abs(cameraR.fieldOfView - sightFOV) < 5 && Mathf.Abs(currentDistance - sightDistance) < 0.01f){
				if(player.weapons[player.currentWeapon].weapon.scopeTexture != null){
					cameraR.fieldOfView = player.weapons[player.currentWeapon].weapon.scopeFOV;
					if(cameraL != null) cameraL.fieldOfView = cameraR.fieldOfView;
					tr.BroadcastMessage("ShowOptics");
				}
				
				if(hideHead) HideHead(true);
			}
            else if(!player.weapons[player.currentWeapon].weapon.inScope){
				cameraR.fieldOfView = Mathf.Lerp(cameraR.fieldOfView, sightFOV, Time.deltaTime * smoothSpeed);
				if(cameraL != null) cameraL.fieldOfView = cameraR.fieldOfView;
			}

			rotateTransform.rotation = rotation;
			direction = rotation * -Vector3.forward;
			rotateTransform.position = target.position + direction * currentDistance;
		}
        else if(!startThirdPerson || GameStatus.headsetMode){
			// First person and headset mode parent the camera to fstTarget.
			rotateTransform.parent = fstTarget;
            target = fstTarget;
            smoothTargetPos = thdTarget.position;

            // The head is hidden only once the camera has settled at first-person distance.
            if(hideHead && Mathf.Abs(currentDistance - fstDistance) < 0.01f) HideHead(true);
			
			if(!ragdollCamera){
				if(!tpsAnim.reloading || !animateWeaponReload){
					// During a weapon change, a damage reaction, deactivation or ladder climbing,
					// the camera follows fstTarget's rotation with tpsAnim.inputY added to the
					// pitch, instead of the free-look rotation.
					if(tpsAnim.weaponChanged || tpsAnim.tpsDamage.noRepeat || tpsAnim.deactivate || player.cm.ladderClimbing){
						rotateTransform.rotation = target.rotation;
                        float xRotation = rotateTransform.rotation.eulerAngles.x + tpsAnim.inputY;
						Quaternion targetRotation = rotateTransform.rotation;
						// Only the pitch is replaced; the target's yaw and roll are kept.
						Vector3 euler = targetRotation.eulerAngles;
						euler.x = xRotation;
						targetRotation.eulerAngles = euler;
                        rotateTransform.rotation = targetRotation;

						direction = rotateTransform.rotation * -Vector3.forward;

                        currentDistance = instantSwitching ? fstDistance : Mathf.Lerp(currentDistance, fstDistance, Time.deltaTime * smoothSpeed);
                    } else {
						rotateTransform.rotation = rotation;
						direction = rotation * -Vector3.forward;
						currentDistance = instantSwitching ? fstDistance : Mathf.Lerp(currentDistance, fstDistance, Time.deltaTime * smoothSpeed);
					}
				} else {
					// While a reload plays with animateWeaponReload on, the same bone-following
					// view is used, so the camera moves with the animation.
					rotateTransform.rotation = target.rotation;
					float xRotation = rotateTransform.rotation.eulerAngles.x + tpsAnim.inputY;
					Quaternion targetRotation = rotateTransform.rotation;
					Vector3 euler = targetRotation.eulerAngles;
					euler.x = xRotation;
					targetRotation.eulerAngles = euler;
                    rotateTransform.rotation = targetRotation;

					direction = rotateTransform.rotation * -Vector3.forward;

                    currentDistance = instantSwitching ? fstDistance : Mathf.Lerp(currentDistance, fstDistance, Time.deltaTime * smoothSpeed);
                }
			} else {
				// The ragdoll view keeps its fixed start rotation and snaps straight to
				// fstDistance.
				rotateTransform.localRotation = ragdollRot;
				direction = rotateTransform.rotation * -Vector3.forward;
				currentDistance = fstDistance;
			}

			rotateTransform.position = target.position + direction * currentDistance;
		}
		else if(startThirdPerson){
			// The third-person camera is re-parented to the root.
			rotateTransform.parent = tr;
			rotateTransform.rotation = rotation;

			// Only the height is smoothed: x and z snap to the target, so horizontal moves have no
			// lag while vertical ones ease.
			smoothTargetPos = Vector3.Lerp(smoothTargetPos, thdTarget.position, Time.deltaTime * smoothSpeed);
			smoothTargetPos.x = thdTarget.position.x;
			smoothTargetPos.z = thdTarget.position.z;

            // The offset eases toward zoomOffset during aim zoom and back to camOffset otherwise.
            cameraOffset = (aimZoom && zoom) ? Vector3.Lerp(cameraOffset, zoomOffset, Time.deltaTime * smoothSpeed) : Vector3.Lerp(cameraOffset, camOffset, Time.deltaTime * smoothSpeed);

			Vector3 position = smoothTargetPos + rotation * cameraOffset;

			// Shoulder pivot; a ray from the target toward it moves it 0.1 units off any wall it
			// hits, along the hit normal.
			Vector3 closePosition = thdTarget.position + camYRotation * closeOffset;
			RaycastHit hit = new RaycastHit();

			float closeDistance = Vector3.Distance(closePosition, thdTarget.position);
			Vector3 closeDirection = (closePosition - thdTarget.position) / closeDistance;

			if(Physics.Raycast(thdTarget.position, closeDirection, out hit, closeDistance + closerRadius, lineOfSightMask.value))
				closePosition = hit.point + hit.normal * 0.1f;
			
			Debug.DrawLine(thdTarget.position, closePosition, Color.white);

			this.distance = Vector3.Distance(position, closePosition);

            // Fire3 zoom without aim zoom snaps to scrollMinLimit; aim zoom eases to the full
            // orbit distance.
            if (zoom)
                currentDistance = !aimZoom ? scrollMinLimit : Mathf.Lerp(currentDistance, this.distance, Time.deltaTime * smoothSpeed);
            else if(!GameStatus.scrollSelectsWeapons){
                // Example: a wheel axis of 0.1 times smoothSpeed 6 shortens the goal by 0.6, then
                // the clamp keeps it within 0.35 to 2.4.
                scrollDistance -= Input.GetAxis("Mouse ScrollWheel") * smoothSpeed;
                scrollDistance = Mathf.Clamp(scrollDistance, scrollMinLimit, scrollMaxLimit);

                currentDistance = Mathf.Lerp(currentDistance, scrollDistance, Time.deltaTime * smoothSpeed);
            } else if(GameStatus.scrollSelectsWeapons) currentDistance = Mathf.Lerp(currentDistance, this.distance, Time.deltaTime * smoothSpeed);

			RaycastHit hit2 = new RaycastHit();

            // Unit direction from the pivot to the wanted position.
            direction = (position - closePosition) / this.distance;

			// The ray runs the goal length of the active case plus closerRadius; a hit at 1.0 with
			// radius 0.2 puts the camera at 0.8, in front of the obstacle.
			if(Physics.Raycast(closePosition, direction, out hit2, (!zoom ? GameStatus.scrollSelectsWeapons ? this.distance : scrollDistance : !aimZoom ? scrollMinLimit : this.distance) + closerRadius, lineOfSightMask.value))
				currentDistance = hit2.distance - closerRadius;

			rotateTransform.position = closePosition + direction * currentDistance;
			if(hideHead) HideHead(false);
		}

		// Outside sight view, an in-scope weapon gets HideOptics and the unzoomed FOV eases back
		// to the baseline.
		if(!downSight && !ragdollCamera){
			if(player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.inScope)
				tr.BroadcastMessage("HideOptics", SendMessageOptions.DontRequireReceiver);
			
			if(!zoom){
				cameraR.fieldOfView = Mathf.Lerp(cameraR.fieldOfView, currentFOV, Time.deltaTime * smoothSpeed);
				if(cameraL != null) cameraL.fieldOfView = cameraR.fieldOfView;
            }
        }

        // The crosshair follows the auto-aim enemy's viewport position, or else stays at screen
        // centre.
        CrosshairAnimator.t.position = PlayerSpeech.autoAim && PlayerSpeech.enemy != null ? Camera.main.WorldToViewportPoint(PlayerSpeech.enemy.position) : new Vector3(0.5f, 0.5f, 0);
    }

    /// <summary>
    /// Toggles down sight with the same rules as the DownSight button in LateUpdate.
    /// </summary>
    public virtual void DownSight (){
        if(!ragdollCamera){
            if(downSight) downSight = false;
            else if(player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.sightTarget != null && !TPSAnimation.busy){
                if(!tpsAnim.aim || (tpsAnim.aim && CameraAimTargets.aimed)) downSight = true;
            }
        }
    }

    /// <summary>
    /// Respects switchViews; any view change also leaves down sight.
    /// </summary>
    public virtual void SwitchCamera (){
        if(!switchViews) return;

        startThirdPerson = !startThirdPerson;
        downSight = false;
    }

    /// <summary>
    /// Sets the view directly, even when switchViews is off.
    /// </summary>
    public virtual void SwitchView (bool thirdPerson){
        startThirdPerson = thirdPerson;
        downSight = false;
    }

	/// <summary>
	/// Swaps the renderer's whole shared material array; false restores the array cached in Start.
	/// </summary>
	public virtual void HideHead (bool hide){ playerMesh.sharedMaterials = !hide ? originalMat : replaceMat; }
	public virtual void OnDisable (){ if(hideHead) HideHead(false); }
	
	/// <summary>
	/// Resetting smoothTargetPos avoids easing in from a stale position; the pause effect component
	/// given by GameStatus.pauseEffect is turned off on each camera.
	/// </summary>
	public virtual void OnEnable (){
		smoothTargetPos = thdTarget.position;

        pauseEffect = cameraR.GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
        if(pauseEffect != null) pauseEffect.enabled = false;

        if(cameraL != null){
            pauseEffect = cameraL.GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
            if(pauseEffect != null) pauseEffect.enabled = false;
        }
	}
}

/*
 * Each frame the turret picks the nearest target it can see, from the player object and objects
 * tagged "Friend", and aims at it while it stays visible within attackRange. Aiming swivels
 * hRotationObject about its y axis and tilts vRotationObject about its x axis, each by at most a
 * speed-times-deltaTime step, with tilt held between minTilt and maxTilt. When the barrel is
 * within shootAngleDistance degrees of the target, it broadcasts "Fire" every frame of a
 * random-length burst, then waits a random interval. Reloading and GunIsEmpty set busy, which blocks
 * firing. Disable and DelayedDetonate stop aiming and firing for good.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/SentryGun")]
public class SentryGun : MonoBehaviour {
	public float attackRange = 50;
	public float shootAngleDistance = 5;
	public float inaccuracy = 10;
	public float burstIntervalMin = 0.5f;
	public float burstIntervalMax = 2;
	public float burstTimeMin = 0.5f;
	public float burstTimeMax = 1.5f;
	public Transform target;
	public Vector3 targetOffset = Vector3.zero;
	public Transform hRotationObject;
	public Transform vRotationObject;
	public float minTilt = -60;
	public float maxTilt = 45;
	public float tiltSpeed = 20;
	public float rotationSpeed = 20;
	public Transform lookFrom;
	public LayerMask lookFromLayerMask = -1;
	public AudioClip detectionSound;
	public bool oneTimeDetection;
	private float burstTimer = -1;
	private float shootTimer = -1;
	private float vOriginalAngle;
	private bool wasDetected;
	private bool startDetonate;
	private bool busy;
	public void Awake (){
		// Stores the tilt part's starting local y angle, which Update eases back toward after each
		// frame's aiming.
		vOriginalAngle = vRotationObject.localRotation.eulerAngles.y;
	}
	public void Update (){
		// FindClosest runs twice when it finds a target, each time with raycasts. When it returns
		// null, the previous target is kept.
		if(FindClosest() )
			target = FindClosest().transform;
		if(!target || !target.gameObject.activeInHierarchy )
			return;
		if(!startDetonate && CanSeeTarget(target, attackRange) ){
			if(detectionSound!=null && !wasDetected){
				audio.clip = detectionSound;
				audio.Play();
				wasDetected = true;
			}
			var targetLoc = target.position + targetOffset;
			var swivelDir = targetLoc - hRotationObject.position;
			// ang is how far the target lies off the object's forward-up plane. Clamping the step
			// to ±ang stops overshoot: with rotationSpeed 20 and deltaTime 0.02 the step is 0.4°,
			// but a target 0.1° off turns it only 0.1°. The sign of the cross-product dot picks
			// the turn direction.
			var ang = Mathf.Abs(90 - Vector3.Angle(swivelDir, hRotationObject.right) );
			var newSwivelAngle = hRotationObject.localRotation.eulerAngles.y + Mathf.Clamp( (rotationSpeed * Time.deltaTime) * Mathf.Sign( Vector3.Dot(Vector3.Cross(hRotationObject.forward, swivelDir), hRotationObject.up) ), -ang, ang);
			hRotationObject.localRotation = Quaternion.Euler(hRotationObject.localRotation.eulerAngles.x, newSwivelAngle, hRotationObject.localRotation.eulerAngles.z);
			swivelDir = targetLoc - vRotationObject.position;
			ang = Mathf.Abs(90 - Vector3.Angle(swivelDir, vRotationObject.up) );
			var newTiltAngle = vRotationObject.localRotation.eulerAngles.x + Mathf.Clamp( (tiltSpeed * Time.deltaTime) * Mathf.Sign( Vector3.Dot(Vector3.Cross(vRotationObject.forward, swivelDir), vRotationObject.right) ), -ang, ang);
			vRotationObject.localRotation = Quaternion.Euler(newTiltAngle, vRotationObject.localRotation.eulerAngles.y, vRotationObject.localRotation.eulerAngles.z);
			// eulerAngles.x is reported in 0..360, so negative tilts show above 180. With minTilt
			// -60, Repeat gives 300, so an x of 290 (-70°) snaps to -60; with maxTilt 45, an x of
			// 50 snaps to 45.
			if(vRotationObject.localRotation.eulerAngles.x > 180 && vRotationObject.localRotation.eulerAngles.x < Mathf.Repeat(minTilt, 360) )
				vRotationObject.localRotation = Quaternion.Euler(minTilt, vRotationObject.localRotation.eulerAngles.y, vRotationObject.localRotation.eulerAngles.z);
			if(vRotationObject.localRotation.eulerAngles.x < 180 && vRotationObject.localRotation.eulerAngles.x > Mathf.Repeat(maxTilt, 360) )
				vRotationObject.localRotation = Quaternion.Euler(maxTilt, vRotationObject.localRotation.eulerAngles.y, vRotationObject.localRotation.eulerAngles.z);
			var barrelForward = vRotationObject.TransformDirection(Vector3.forward);
			if(Vector3.Angle(barrelForward, swivelDir) < shootAngleDistance && !busy){
				// During a burst, each frame jitters x and y by up to ±0.2×inaccuracy degrees (±2°
				// for 10) and fires. Both timers start at -1, so the first aligned frame schedules
				// a burst. Example: at time 10, a 1 s burst gives burstTimer 11, and the next
				// burst can start at about 11.5 to 13.
				if( burstTimer > Time.time  ){
					vRotationObject.localRotation = Quaternion.Euler(vRotationObject.localRotation.eulerAngles.x+(Random.Range(-0.2f, 0.2f)*inaccuracy), vRotationObject.localRotation.eulerAngles.y+(Random.Range(-0.2f, 0.2f)*inaccuracy), vRotationObject.localRotation.eulerAngles.z);
					BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
					}
				else if ( shootTimer < Time.time ){
					burstTimer = Time.time + Random.Range(burstTimeMin, burstTimeMax);
					shootTimer = burstTimer + Random.Range(burstIntervalMin, burstIntervalMax);
					}
				}
			// This only pulls the y angle back, which undoes the sideways scatter from bursts;
			// tilt is left as aimed.
			var originalRotYAngle = Mathf.LerpAngle(vRotationObject.localRotation.eulerAngles.y, vOriginalAngle, Time.deltaTime * tiltSpeed);//slowly return to its original angle
			vRotationObject.localRotation = Quaternion.Euler(vRotationObject.localRotation.eulerAngles.x, originalRotYAngle, vRotationObject.localRotation.eulerAngles.z);
			}
		else if(!oneTimeDetection)
			wasDetected = false;
		}

	/// <summary>
	/// Must be started as a coroutine; busy clears only after reloadTime has passed.
	/// </summary>
	public IEnumerator Reloading (float reloadTime){
		busy = true;
		yield return new WaitForSeconds(reloadTime);
		busy = false;
	}

	/// <summary>
	/// Sets busy with no timer, so firing stays blocked until a Reloading coroutine ends.
	/// </summary>
	public void GunIsEmpty (){
		busy = true;
		}

	public void Disable (){
		startDetonate = true;
		}

	public void DelayedDetonate (){
		startDetonate = true;
		}

	/// <summary>
	/// Candidates are ranked by squared distance from this transform, which avoids square roots.
	/// Only candidates CanSeeTarget accepts are kept, so this returns null when none is visible.
	/// </summary>
	public GameObject FindClosest (){
		var targets = new List<GameObject>();
		if(LevelStatus.playerObject!=null)
			targets.Add(LevelStatus.playerObject);
		var friends = GameObject.FindGameObjectsWithTag("Friend");
		foreach(var go in friends )
			targets.Add(go);
		GameObject found = null;
		var closestDistanceSqr = Mathf.Infinity;
		var position = transform.position;
		foreach(GameObject go in targets){
			var diff = go.transform.position - position;
			var curDistance = diff.sqrMagnitude;
			if(curDistance < closestDistanceSqr && CanSeeTarget(go.transform, attackRange) ){
				found = go;
				closestDistanceSqr = curDistance;
				}
			}
		return found;
		}

	/// <summary>
	/// Range is measured from vRotationObject to the offset target point. The linecast starts at
	/// lookFrom and succeeds only when the first transform it hits is the target transform itself.
	/// </summary>
	public bool CanSeeTarget(Transform target, float distanceToTarget){
		if(!target || !target.gameObject.activeInHierarchy )
			return false;
		var targetLoc = target.position + targetOffset;
		if(Vector3.Distance(vRotationObject.position, targetLoc )>distanceToTarget )
			return false;
		var hit = new RaycastHit();
		if( Physics.Linecast(lookFrom.position, targetLoc, out hit, lookFromLayerMask.value ) && hit.transform == target )
			return true;
		return false;
		}
	}

/*
 * MyWheelData pairs each visible wheel transform with a generated WheelCollider. SimpleCar builds
 * four of these in Start, then on every physics step reads the VehicleAI's direction and speed,
 * decides whether to drive forward or backward, and sets motor torque, hand brake and front-wheel
 * steering. Contacts with steep surfaces start a timed window in which the car keeps the chosen
 * drive direction and steers at full lock to back away. It also spins and drops the visible wheels
 * to match the colliders, sets engine pitch from summed wheel rpm, keeps the detached lookFrom at
 * lookPosition and zeroes large roll.
 */
using UnityEngine;

[System.Serializable]
public class MyWheelData {
	public Transform trans;
	public GameObject go;
	public WheelCollider col;
	public Vector3 startPos;
	/// <summary>
	/// Accumulated spin angle of the visible wheel, in degrees, kept in 0..360.
	/// </summary>
	public float rot;
	public float maxSteer;
	public float torque;
}
[System.Serializable]
public class SimpleCar : MonoBehaviour {
	public Transform lookFrom;
	public Transform lookPosition;
	public Transform wheelFR;
	public Transform wheelFL;
	public Transform wheelBR;
	public Transform wheelBL; //note, back wheels can't steer
	public float suspensionDistance = 0.2f;
	public float springs = 1000;
	public float dampers = 200;
	public float wheelRadius = 0.25f;
	public float torque = 400;
	public float brakeTorque = 80;
	public float wheelWeight = 2;
	public Vector3 shiftCenter = new Vector3(0, -1, 0); //fine-tune it Lower the center of mass produce better stabilisation and vice versa
	public float maxSteerAngle = 10;
	public float steerSmooth = 0.09f; //turning speed
	public float maxSlopeAngle = 45;
	public float perpAngleInterval = 1;
	public float idleRPM = 10;
	public float pitchMult = 0.1f;
	private MyWheelData[] wheels;
	private Transform t;
	private VehicleAI ai;
	private AudioSource au;
	private float acc;
	private Vector3 forward = Vector3.forward;
	private bool inFront = true;
	private bool toRight = true;
	private float angle;
	private bool collided;
	private float perpTime = -1;
	private float stVelocity;
	private float motorRPM;
	private float killEngine;
	private float killEngineSoundTimeout = 3;
	private bool busy;

	/// <summary>
	/// The collider object is parented to the car at the mesh wheel's world pose, so it sits where
	/// the visible wheel is.
	/// </summary>
	public virtual MyWheelData SetWheelParams (Transform wheel, float maxSteer, float torque){
		GameObject go = null;
		WheelCollider col = null;
		MyWheelData gdata = null;
		go = new GameObject("WheelCollider");
		go.transform.parent = transform;
		go.transform.position = wheel.position;
		go.transform.rotation = wheel.rotation;
		//add the wheel collier, and set it up
		col = go.AddComponent<WheelCollider>();
		col.motorTorque = 0;
		//add our local data (transform and collider)
		gdata = new MyWheelData();
		gdata.trans = wheel;
		gdata.go = go;
		gdata.col = col;
		gdata.startPos = go.transform.localPosition;
		gdata.maxSteer = maxSteer;
		gdata.torque = torque;
		return gdata;
		}

	public virtual void Start (){
		t = transform;
		ai = GetComponent<VehicleAI>();
		au = audio;
		// From here on, maxSlopeAngle holds a cosine: 45° becomes about 0.707. Contacts with
		// |normal.y| at or below it, meaning surfaces steeper than 45°, count as collisions.
		maxSlopeAngle = Mathf.Cos(maxSlopeAngle * Mathf.Deg2Rad);
		rigidbody.isKinematic = true;
		wheels = new MyWheelData[4];
		// The order matters: FixedUpdate steers only wheels[0] and wheels[1]. The back wheels get
		// maxSteer 0 but the same torque, so all four wheels drive.
		wheels[0] = SetWheelParams(wheelFR, maxSteerAngle, torque);
		wheels[1] = SetWheelParams(wheelFL, maxSteerAngle, torque);
		wheels[2] = SetWheelParams(wheelBL, 0, torque);
		wheels[3] = SetWheelParams(wheelBR, 0, torque);
		foreach(var g in wheels ){
			var wheel = g.col;
			wheel.suspensionDistance = suspensionDistance;
			var js = wheel.suspensionSpring; //don't blame me, this is how Unity's API works ;)
			js.spring = springs;
			wheel.suspensionSpring = js; //repeat for damper
			js = wheel.suspensionSpring;
			js.damper = dampers;
			wheel.suspensionSpring = js;
			wheel.radius = wheelRadius;
			wheel.mass = wheelWeight;
			}
		rigidbody.centerOfMass = rigidbody.centerOfMass + shiftCenter;
		rigidbody.isKinematic = false;
		if(collider && collider.enabled ){
			//ignoring collision with kids
			var cols = GetComponentsInChildren<Collider>();
			// The generated wheel colliders are children too, so they are also excluded from
			// colliding with the body collider.
			foreach(var c in cols )
				if(c!=collider && c.enabled )
					Physics.IgnoreCollision(c, collider, true);
			}
		lookFrom.parent = null; //didn't work in Awake() for some reason
		}

	public virtual void FixedUpdate (){
		var dt = Time.fixedDeltaTime; //cache delta time
		var dir = ai.direction;
		acc = ai.speed;
		forward = t.forward;
		forward.y = 0;
		// This local value shadows the field. The field is updated only once perpTime has passed,
		// so during a collision or perpendicular window the stored drive direction is held.
		var inFront = t.InverseTransformDirection(dir).z > 0;
		// While stopped after a collision, the window keeps being extended.
		if( collided && acc == 0 )
			perpTime = Time.time + perpAngleInterval*2;
		if(perpTime < Time.time){ //if perpTime set, skip
			this.inFront = inFront;
			collided = false;
			}
		if(!collided ){
			// When the target is behind, the angle is measured from the reversed heading. Above
			// 89° the drive direction is also frozen for perpAngleInterval, which stops it
			// flipping.
			angle = Vector3.Angle( !inFront?-forward:forward, dir);
			if( angle > 89 )
				perpTime = Time.time + perpAngleInterval; //don't turn wheels if perpendicular to target
			toRight = t.InverseTransformDirection(dir).x > 0;
			}
		var ang = !toRight?-angle:angle; //angle relative to right or left of heading
		if(!this.inFront )
			ang *= -1;
		// Example: acc 1 with the target behind gives eng -1, so each wheel gets -400 motor
		// torque.
		var eng = acc!=0?!this.inFront?-acc:acc:0; //engine direction
		var handBreak = acc==0;
		float e = 0;
		float h = 0;
		if(!busy )
			e = eng;
		if(handBreak )
			h = brakeTorque;
		motorRPM = 0;
		foreach(var g in wheels ){
			var hit = new WheelHit();
			var w = g.col;
			// rpm×360/60 is degrees per second. At 60 rpm and dt 0.02, the wheel turns 7.2° per
			// step.
			g.rot = Mathf.Repeat(g.rot+(dt*w.rpm * 360 / 60 ), 360);
			g.trans.localRotation = Quaternion.Euler(g.rot, w.steerAngle, 0);
			if(w.GetGroundHit(out hit)){
				var wheelPos = g.trans.localPosition;
				// Only while grounded, moves the mesh wheel along the car's up so its centre sits
				// one radius above the hit point.
				wheelPos.y = g.trans.localPosition.y - (Vector3.Dot(g.trans.position-hit.point, t.up )-w.radius);
				g.trans.localPosition = wheelPos;
				}
			g.col.motorTorque = e * g.torque;
			g.col.brakeTorque = h;
			// Only the front wheels steer, and only while driving, so the angle holds when
			// stopped. Both front wheels share one stVelocity.
			if( g==wheels[0] || g==wheels[1] )
				if(!busy && eng!=0 ){
					var newSteer = Mathf.Clamp(ang, -g.maxSteer, g.maxSteer );
					g.col.steerAngle = Mathf.SmoothDampAngle(w.steerAngle, newSteer, ref stVelocity, steerSmooth);
					}
			motorRPM += Mathf.Abs(w.rpm);
			}
		
		// The rpm of all four wheels, forward or in reverse, is summed, then capped at 6500 and floored at idleRPM. With
		// idleRPM 10 and pitchMult 0.1, a sum of 60 gives pitch 1 + 5×0.1 = 1.5, clamped to 1..5.
		if(motorRPM > 6500 )
			motorRPM = 6500;
		motorRPM = Mathf.Max(motorRPM, idleRPM);
		if(au!=null){
			var pitch = Mathf.Clamp( 1 + ((motorRPM-idleRPM) / idleRPM) * pitchMult, 1, 5 );
			au.pitch = pitch;
			// Sound stops only after killEngineSoundTimeout seconds without movement or torque.
			if(!busy && (motorRPM > idleRPM+1 || e != 0)){
				if(!au.isPlaying )
					au.Play();
				killEngine = Time.time + killEngineSoundTimeout;
				}
			else if(au.isPlaying && Time.time > killEngine )
				au.Stop();
			}

		//update aiming object destination
		lookFrom.position = lookPosition.position;
		// Roll beyond 45° either way is zeroed while pitch and yaw are kept.
		if(Mathf.Abs(Mathf.DeltaAngle(0, t.localRotation.eulerAngles.z))>45 ){
			var rot = t.localRotation;
			var euler = rot.eulerAngles;
			euler.z = 0;
			rot.eulerAngles = euler;
			t.localRotation = rot;
		}
		}

	/// <summary>
	/// Only the first steep contact counts. The car's centre minus the contact point, seen in local
	/// space, sets inFront so that the engine sign drives away from the wall. angle = maxSteerAngle
	/// gives full lock, with toRight kept from before.
	/// </summary>
	public virtual void OnCollisionEnter (Collision collision){
		foreach(var c in collision.contacts )
			if( Mathf.Abs(c.normal.y) <= maxSlopeAngle ){ //and only if slope is lower than what we set
				perpTime = Time.time + perpAngleInterval*2;
				collided = true;
				var dir = t.position - c.point;
				dir.y = 0;
				inFront = t.InverseTransformDirection(dir).z > 0;
				angle = maxSteerAngle;
				break;
			}
		}

	public virtual void OnCollisionStay (Collision collision){
		foreach(var c in collision.contacts ){
		    Debug.DrawRay(c.point, c.normal, Color.white);
			// Same as entering, but only when not already collided, so a lasting contact starts a
			// new window after the previous one ends.
			if( collided == false && Mathf.Abs(c.normal.y) <= maxSlopeAngle ){
				perpTime = Time.time + perpAngleInterval*2;
				collided = true;
				var dir = t.position - c.point;
				dir.y = 0;
				inFront = t.InverseTransformDirection(dir).z > 0;
				angle = maxSteerAngle;
				break;
				}
			}
		}

	public virtual void OnEnable (){
		// t is null before Start, so the first enable skips this and Start detaches lookFrom
		// instead.
		if(t!=null)
			lookFrom.parent = null;
		}

	public virtual void OnDisable (){
		// Reattaches lookFrom so it moves with the car while FixedUpdate isn't placing it.
		if(lookFrom!=null && t!=null )
			lookFrom.parent = t;
		}

	public virtual void Disable (){
		// busy zeroes motor torque and steering in FixedUpdate and keeps the sound from
		// restarting. The hand brake still applies when speed is 0.
		busy = true;
		if(au!=null)
			au.Stop();
		lookFrom.parent = t;
		}
	}

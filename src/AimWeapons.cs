using UnityEngine;

// Options for the custom target
[System.Serializable]
public class CustomTargetSettings {
	//	Custom target transform
	public Transform customTarget;
	//	Custom target settings - applies to all of the weapon scripts except EnemyWeapons
	public float maxAimAngle = 30f;
	public Transform angleFrom;
	public float minAimDistance = 1f;
	public Transform distanceFrom;
}

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Aim Weapons")]
public class AimWeapons : MonoBehaviour {
	//	Enable script?
	public bool on = true;
	//	Aiming smoothness?
	public bool smooth =  true;
	// Weapon aiming speed
	public float aimSpeed =  15f;
	// Aiming at fixed target?
	public Target targetType = Target.CustomTarget;
	// Custom target options
	public CustomTargetSettings customTargetSettings = new CustomTargetSettings();
	
	
	// Target position to look at
	private Vector3 target = Vector3.zero;
	//	Transform where this script is attached to
	private Transform t;
	//	Root transform of the character where this script is attached to
	private Transform tr;
	// pDefault rotation of the weapon while aiming idle
	private Quaternion originalRotation;
	private bool aimed;
	
	
	public void Awake() {
		// Assign local transform variable
		t = transform;
		// Assign entity root transform variable
		tr = t.root;
		
		// Save default idle aiming state
		originalRotation = t.localRotation;
		
		// Make sure that we have transforms set for angleFrom and distanceFrom
		if (customTargetSettings.angleFrom == null)
			customTargetSettings.angleFrom = t;
		if (customTargetSettings.distanceFrom == null)
			customTargetSettings.distanceFrom = t;
	}
	
	public void Update() {
		// If this script is placed to enemy then it will update every 1 frame
		if (targetType == Target.EnemyWeapon && customTargetSettings.customTarget != null)
		{
			//	Assign the target
			target = customTargetSettings.customTarget.position;
			
			// Calculate angle from current position to target position
			var forward = customTargetSettings.angleFrom.TransformDirection(Vector3.forward);
			// Direction
			var targetDirection = target - customTargetSettings.angleFrom.position;
			
			// Set the aim variable with respect to max angle between rotation and target positions
			aimed = Vector3.Angle(forward, targetDirection) < customTargetSettings.maxAimAngle && Vector3.Distance(customTargetSettings.distanceFrom.position,target) > customTargetSettings.minAimDistance;
			
			
			// We need it in Update() to avoid weapon fall in 3rd person
			Aim();
		}
	}
	
	// Player and enemies characters have their own LateUpdate(),
	// so we need to aim after all of them has been fired
	public void LateUpdate4() {
		if(!enabled)
			return;
		
		// Options for aiming modes
		
		//	If we want to aim at the camera's point
		if (targetType == Target.CameraAimTarget) {
			target = PlayerSpeech.autoAim && PlayerSpeech.enemy!=null ? PlayerSpeech.enemy.position : CameraAimTargets.aimTargetPos;
			aimed = CameraAimTargets.aimed;
		}
		//	If we want to aim only to the fixed point (doesn't move weapons up or down)
		else if (targetType == Target.CameraFixedTarget) {
			target = PlayerSpeech.autoAim && PlayerSpeech.enemy!=null ? PlayerSpeech.enemy.position : CameraAimTargets.fixedTargetPos;
			aimed = CameraAimTargets.aimed;
		}
		// If we're targeting at some object, check if we can aim it - checks angles and distances
		else if (targetType == Target.CustomTarget && customTargetSettings.customTarget != null) {
			//	Assign the target
			target = customTargetSettings.customTarget.position;
			// Calculate angle from current position to target position
			var forward = customTargetSettings.angleFrom.TransformDirection(Vector3.forward);
			// Direction
			var targetDirection = target - customTargetSettings.angleFrom.position;
			
			// Set the aim variable with respect to max angle between rotation and target positions
			aimed = Vector3.Angle(forward, targetDirection) < customTargetSettings.maxAimAngle && Vector3.Distance(customTargetSettings.distanceFrom.position,target) > customTargetSettings.minAimDistance;
		}
		// If sript is placed to the enemy, it updates every frame in Update()
		else if (targetType == Target.EnemyWeapon) {
			
		}
		// For fixed target, we need to aim after CameraController's LateUpdate(),
		// because it's location has been updated
		
		// All special cases aims in custom LateUpdate5()
		if(targetType!=Target.EnemyWeapon)
		Aim();
		tr.BroadcastMessage("LateUpdate5", SendMessageOptions.DontRequireReceiver);
	}
	
	// One line function that does all the aiming job
	public void Aim() {
		// Make quaternion from the target direction
		var smoothRotation = Quaternion.LookRotation(target - t.position, Vector3.up);
		
		// If we are aimed and script is on
		if (on && aimed) {
			// Gradually aim
			if (smooth)
			{
				t.rotation = Quaternion.Slerp(t.rotation,smoothRotation,Time.deltaTime * aimSpeed);
				
				// We need to make sure that we don't change pitch (rotation on x-axis) in fixed target type (so the crosshair will stay at middle of the screen)
				if(targetType == Target.CameraFixedTarget && !PlayerSpeech.autoAim)
				{
					Quaternion rotation = t.rotation;
					Vector3 euler = rotation.eulerAngles;
					euler.y = smoothRotation.eulerAngles.y;
					rotation.eulerAngles = euler;
					t.rotation = rotation;
				}
			}
			// Or instant
			else
				t.rotation = smoothRotation;
		}
		// Or get it back to idle if we're not aiming
		else {
			if (smooth)
				t.localRotation = Quaternion.Slerp(t.localRotation, originalRotation, Time.deltaTime * aimSpeed * 0.3f);
			else
				t.localRotation = originalRotation;
		}
		
		// We need to update secondary weapons aiming in fixed camera if we are aiming
		if(targetType == Target.CameraFixedTarget)
			tr.BroadcastMessage("LateUpdate5", SendMessageOptions.DontRequireReceiver);
	}
}

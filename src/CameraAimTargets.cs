/*
 * Each frame, computes two aim points and the blocked and on-target flags, and publishes them in
 * static fields. The aim direction is this transform's forward, or PlayerSpeech's direction under
 * auto-aim. The fixed point is the enemy's position, or range units ahead. The aim point snaps to
 * a raycast hit when the hit lies beyond the farther reference transform and within maxAimAngle of
 * angleFrom's forward. In third-person mode, Update2 runs this after copying the camera rotation.
 * Otherwise LateUpdate runs it and then broadcasts LateUpdate4 through the root hierarchy.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Camera/Camera Aim Targets")]
public class CameraAimTargets : MonoBehaviour {

	public Transform aimTarget;
	public Transform fixedTarget;

	public float range = 50; // Max distance of the targets
	public float maxAimAngle = 30; // Maximum angle for autoaiming from crosshair to aiming targets from angleFrom

	public Transform angleFrom;

	public float minDistance = 1; // Minimum distance of distanceFrom from an obstacle, if lower then tooClose is set
	public Transform distanceFrom;
	
	public LayerMask aimRaycastMask = -1;
	public LayerMask fixedRaycastMask = -1;

	/// <summary>
	/// Static, so every instance writes the same values and the last one updated wins.
	/// </summary>
	[System.NonSerialized] public static Vector3 aimTargetPos = Vector3.zero;
	[System.NonSerialized] public static Vector3 fixedTargetPos = Vector3.zero;

	[System.NonSerialized] public static bool tooClose;
	[System.NonSerialized] public static bool aimed;

	private Transform t;
	private Transform tr;
	private Transform distantTransform;

	void Start () {
		t = transform;
		tr = t.root;
		// Keeps whichever of distanceFrom and angleFrom is farther from this transform. If
		// distanceFrom is 2 units away and angleFrom 3, angleFrom is kept, and ray hits closer
		// than 3 units are ignored.
		distantTransform = Vector3.Distance( t.position, distanceFrom.position ) < Vector3.Distance( t.position, angleFrom.position ) ? angleFrom : distanceFrom;
	}

	public void Update2 () {
		if( GameStatus.gameType == GameType.ThirdPerson ) {
			t.rotation = LevelStatus.player.tpsAnim.camRotation;
			AimTargets();
		}
	}

	void LateUpdate () {
		if( GameStatus.gameType != GameType.ThirdPerson )
			AimTargets();
	}

	public void AimTargets () {

		// Under auto-aim, the direction comes from PlayerSpeech instead of this transform.
		Vector3 targetDir = !PlayerSpeech.autoAim ? t.TransformDirection( Vector3.forward ) : PlayerSpeech.targetDir;
		Vector3 aimDir = angleFrom.TransformDirection( Vector3.forward );

		fixedTargetPos = ( PlayerSpeech.autoAim && PlayerSpeech.enemy != null ) ? PlayerSpeech.enemy.position : ( t.position + targetDir * range );

		// The aim point defaults to the fixed point and moves only if the checks below accept a
		// hit.
		aimTargetPos = fixedTargetPos;
		
		RaycastHit hit = new RaycastHit();

		if( Physics.Raycast( t.position, targetDir, out hit, range, aimRaycastMask.value ) ) {
			// A hit is used only if it lies past distantTransform and the angle from angleFrom's
			// forward to the hit stays under maxAimAngle.
			if( Vector3.Distance( t.position, hit.point ) > Vector3.Distance( t.position, distantTransform.position ) )
				if( !( Vector3.Angle( aimDir, hit.point - angleFrom.position ) >= maxAimAngle ) )
					aimTargetPos = hit.point;
		}

		// A short ray of minDistance from distanceFrom detects an obstacle right in front. A hit
		// sets tooClose and clears aimed. Auto-aim skips this test.
		if( !PlayerSpeech.autoAim && Physics.Raycast( distanceFrom.position, targetDir, minDistance, fixedRaycastMask.value ) ) {
			tooClose = true;
			aimed = false;
		}
		else {
			tooClose = false;

			// Auto-aim or aiming down sights counts as aimed whatever the angle to the fixed
			// point.
			aimed = PlayerSpeech.autoAim || PlayerSpeech.downSight || Vector3.Angle( aimDir, ( fixedTargetPos - angleFrom.position ) ) < maxAimAngle;
		}
		
		if( aimTarget != null )
			aimTarget.position = aimTargetPos;

		if( fixedTarget != null )
			fixedTarget.position = fixedTargetPos;

		if( GameStatus.gameType != GameType.ThirdPerson )
			tr.BroadcastMessage("LateUpdate4", SendMessageOptions.DontRequireReceiver );
	}
}

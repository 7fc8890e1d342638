/*
 * Keeps an overhead orthographic radar camera centred on the player and turned with the player's
 * view, then draws icons and a route on top of it. Start caches the player, its camera and
 * NavMeshAgent, makes the viewport square in pixels and records child scales, then schedules Find
 * every updateInterval seconds to refresh the screen positions of tagged friends and enemies in
 * range. Update shows or hides the camera, cycles the zoom, picks the floor texture and redraws
 * the route at most once per repathInterval. LateUpdate turns and fades the objective arrow, and
 * OnGUI draws the cached icons and the objective marker. The static radarScale multiplies camera
 * size, child scales and route width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Top keeps the viewport's top edge fixed when Start squares it; Center keeps its original y.
/// </summary>
public enum RadarSnap {
	Center,
	Top
}

[Serializable]
public class Floors {
	public float floorHeight;
	public Texture floorTexture;
}

[Serializable]
[AddComponentMenu("Shooter Engine/GUI/Radar")]
public class Radar : MonoBehaviour {
	public RadarSnap snap = RadarSnap.Top;
	public PathType routePathfinding = PathType.None;
	public float repathInterval = 1;
	public float routeWidth = 4;
	/// <summary>
	/// Static, so the zoom is shared by every radar and persists; each tap doubles it and wraps
	/// past 4, giving the cycle 1, 2, 4, 0.5, 1.
	/// </summary>
	[NonSerialized]
	public static float radarScale = 1;
	public Texture2D friendsTexture;
	public Texture2D enemiesTexture;
	public Transform target;
	public Texture2D targetTexture;
	public float effectiveArea = 0.75f;
	public float updateInterval = 0.5f;
	public Transform radarCamera;
	public Transform arrow;
	public Material mapMaterial;
	public Floors[] floors;
	private Transform t;
	private Transform playerObject;
	private Transform playerCamera;
	private Player player;
	private Camera radarCam;
	private NavMeshAgent agent;
	private LineRenderer lr = null;
	private Transform origin = null;
	private List<Vector3> friendPositions = new List<Vector3>();
	private List<Vector3> enemyPositions = new List<Vector3>();
	private bool hideRadar = false;
	private float cameraSize;
	private Vector3[] objectScales;
	private Material mat = null;
	private Color color;
	private float alpha = 1;
	private int currFloor = 0;

	/// <summary>
	/// Starting below any Time.time makes the first route refresh happen on the first Update.
	/// </summary>
	private float repathTimer = -1;
	public void Start() {
		t = transform;
		playerObject = LevelStatus.playerObject.transform;
		player = LevelStatus.player;
		playerCamera = player.camTransform;
		radarCam = radarCamera.GetComponent<Camera>();
		agent = player.GetComponent<NavMeshAgent>();
		//Init line renderer and agent
		if(routePathfinding != PathType.None) {
			lr = gameObject.GetComponentInChildren<LineRenderer>();
			origin = lr.transform;
			// The agent only plans paths here; with position and rotation updates off it never
			// moves the player.
			if(agent != null && routePathfinding == PathType.Internal) {
				agent.updatePosition = false;
				agent.updateRotation = false;
				agent.ResetPath();
			}
		}
		//Set snapping position of camera
		float viewportRatio = radarCam.rect.width * Screen.width / Screen.height;
		if(snap == RadarSnap.Top)
			radarCam.rect = new Rect(radarCam.rect.x, radarCam.rect.yMax - viewportRatio, radarCam.rect.width, viewportRatio);
		// Sets the height for both snap modes; for Top the y was already moved so that yMax stays
		// where it was.
		radarCam.rect = new Rect(radarCam.rect.x, radarCam.rect.y, radarCam.rect.width, viewportRatio);
		cameraSize = radarCam.orthographicSize;
		//Get scales of all public elements for scale cycling
		objectScales = new Vector3[radarCamera.childCount];
		// Children are later multiplied by radarScale along with the orthographic size, so their
		// on-screen size stays the same at every zoom.
		for(int n = 0; n < objectScales.Length; n++) objectScales[n] = radarCamera.GetChild(n).localScale;
		//Setup arrow
		if(arrow != null) {
			mat = arrow.renderer.material;
			color = mat.GetColor("_TintColor");
		}
		// Find first runs after one second, then repeats; it does nothing while the radar camera
		// is off.
		InvokeRepeating("Find", 1, updateInterval);
	}

	public void Update() {
		// Also read by OnGUI to decide whether the objective marker is projected through the main
		// camera.
		hideRadar = LevelStatus.pauseMenu.hideGUI || LevelStatus.currCamera != playerCamera || GameStatus.fade;
		//Hide radar
		if(!GameStatus.showRadar || GameStatus.headsetMode || hideRadar) radarCam.enabled = false;
		else {
			radarCam.enabled = true;
			//Tap on the radar to zoom in\out
			for(int n = 0; n < Input.touchCount; n++) {
				Touch touch = Input.GetTouch(n);
				if(touch.phase == TouchPhase.Began && radarCam.pixelRect.Contains(touch.position))
					if((radarScale *= 2) > 4) radarScale = 0.5f;
			}

			//Simulator functionallity. For easier debugging purpose.
			if(Input.GetKeyDown(";"))
				if((radarScale *= 2) > 4) radarScale = 0.5f;

			radarCam.orthographicSize = cameraSize * radarScale;
			for(int n = 0; n < objectScales.Length; n++) radarCamera.GetChild(n).localScale = objectScales[n] * radarScale;
			//Don't update actors if they are dead
			if(!player.isDead) {
				//Put radar over player
				t.position = new Vector3(playerObject.position.x, t.position.y, playerObject.position.z);
			}
			//Put he camera above actor and match rotation by Y
			radarCamera.rotation = Quaternion.Euler(90, playerCamera.eulerAngles.y, 0);
			//Detect what floor is actor standing on
			if(floors.Length > 1) {
				// Runs only for two or more floors; with one floor the map texture is left as set
				// on the material.
				for(int n = 0; n < floors.Length; n++) if(playerObject.position.y > floors[n].floorHeight) currFloor = n;
				mapMaterial.mainTexture = floors[currFloor].floorTexture;
			}

			//Draw path from actor to objective
			if(routePathfinding != PathType.None && target != null && Time.time > repathTimer) {
				//Standart Unity's NavMeshAgent component
				if(routePathfinding == PathType.Internal) {
					// Corners are flattened to the line renderer's height so the route lies on the
					// radar plane.
					if(agent.hasPath && !agent.pathPending && agent.path.corners.Length > 1) {
						lr.enabled = true;
						lr.SetWidth(routeWidth * radarScale, routeWidth * radarScale);
						lr.SetVertexCount(agent.path.corners.Length);
						for(int n = 0; n < agent.path.corners.Length; n++) {
							Vector3 pos = agent.path.corners[n];
							pos.y = origin.position.y;
							lr.SetPosition(n, pos);
						}
						// If the turn from player to next corner and from that corner to the
						// target exceeds 45 degrees, the path is dropped and SetDestination below
						// asks for a fresh one.
						if(Vector3.Angle(agent.steeringTarget - playerObject.root.position, target.position - agent.steeringTarget) > 45)
							agent.ResetPath();
					}
					else lr.enabled = false;

					if(agent.enabled) agent.SetDestination(target.position);
				}
				//Pathnav script member
				else if(routePathfinding == PathType.AStar) {
					// The path array on the player is filled elsewhere in answer to the
					// TargetPosition message sent below, so the drawn route is the one from an
					// earlier request.
					if(player.path != null && player.path.Length > 1) {
						lr.enabled = true;
						lr.SetWidth(routeWidth * radarScale, routeWidth * radarScale);
						lr.SetVertexCount(player.path.Length);
						for(int n = 0; n < player.path.Length; n++) {
							Vector3 pos = player.path[n];
							pos.y = origin.position.y;
							lr.SetPosition(n, pos);
						}
					}
					else lr.enabled = false;

					if(!player.hidePlayer) player.SendMessage("TargetPosition", target.position, SendMessageOptions.DontRequireReceiver);
				}
				// Throttles both route drawing and path requests to once per repathInterval.
				repathTimer = Time.time + repathInterval;
			}
			else if(routePathfinding != PathType.None && target == null) {
				lr.enabled = false;
				if(agent != null && agent.hasPath) agent.ResetPath();
			}
		}
	}

	public void LateUpdate() {
		//If radar camera is active, display radar arrow
		if(radarCam.enabled && arrow != null)
			arrow.gameObject.SetActive(target != null);
		//Rotate arrow two show to objective
		if(!radarCam.enabled || arrow == null || target == null) return;
		// Points the arrow's back side toward the target in the horizontal plane.
		arrow.rotation = Quaternion.FromToRotation(-Vector3.forward, (new Vector3(target.position.x, arrow.position.y, target.position.z) - arrow.position).normalized);
		// The target is flattened to the player's height so only horizontal distance counts;
		// inside the radar radius the arrow fades toward alpha 0, since the target icon is drawn
		// there instead, and back toward 1 outside.
		Vector3 pos = target.position;
		pos.y = playerObject.position.y;
		//Lerp arrow opacity regarding actor's distance to objective
		if(Vector3.Distance(pos, playerObject.position) < radarCam.orthographicSize * effectiveArea)
			alpha = Mathf.Lerp(alpha, 0, Time.deltaTime * 2);
		else
			alpha = Mathf.Lerp(alpha, 1, Time.deltaTime * 2);
		//Assign color
		color.a = Mathf.Clamp(alpha, 0, 1);
		mat.SetColor("_TintColor", color);
	}

	public void OnGUI() {
		// Find stores WorldToScreenPoint results measured from the bottom; GUI rects measure from
		// the top, so y is flipped with Screen.height and each icon is centred on its point.
		if(radarCam.enabled) {
			//Draw friendlies and enemies icons
			foreach(Vector3 pos in friendPositions)
				GUI.DrawTexture(new Rect(pos.x - friendsTexture.width * 0.5f, Screen.height - pos.y - friendsTexture.height * 0.5f, friendsTexture.width, friendsTexture.height), friendsTexture);
			foreach(Vector3 pos in enemyPositions)
				GUI.DrawTexture(new Rect(pos.x - enemiesTexture.width * 0.5f, Screen.height - pos.y - enemiesTexture.height * 0.5f, enemiesTexture.width, enemiesTexture.height), enemiesTexture);
		}
		//Draw target 
		if(targetTexture != null && target != null) {
			// With the radar shown, the marker is drawn only when the target lies within the radar
			// radius; with it hidden, only when the target is above the radar camera's height,
			// projected through the main camera.
			if(!radarCam.enabled ? target.position.y > radarCamera.position.y : Vector3.Distance(target.position, playerObject.position) < radarCam.orthographicSize * effectiveArea) {
				Vector3 pos = radarCam.enabled ? radarCam.WorldToScreenPoint(target.position) : Camera.main.WorldToScreenPoint(target.position);
				// A positive z means the target is in front of the main camera, so points behind
				// it are not drawn; when hideRadar is set the zero vector fails this test and
				// nothing is drawn.
				Vector3 camLocalPos = (radarCam.enabled || hideRadar) ? Vector3.zero : Camera.main.transform.InverseTransformPoint(target.position);
				if(radarCam.enabled || camLocalPos.z > 0)
					GUI.DrawTexture(new Rect(pos.x - targetTexture.width * 0.5f, Screen.height - pos.y - targetTexture.height, targetTexture.width, targetTexture.height), targetTexture);
			}
		}
	}

	/// <summary>
	/// Builds new lists on every call, so OnGUI shows positions as of the last call, up to
	/// updateInterval old; in realMode visibility comes from CanSeeTarget with the same radius
	/// instead of plain distance.
	/// </summary>
	public void Find() {
		if(!radarCam.enabled) return;
		//Find all friendlies and put them to list in radar cam viewport position
		friendPositions = new List<Vector3>();
		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
		foreach(Transform friend in from GameObject friend in friends select friend.transform) {
			//Use radar radius to get approximate rangevision in real mode
			if(!GameStatus.realMode ? Vector3.Distance(friend.position, playerObject.position) < radarCam.orthographicSize * effectiveArea :
			    LevelStatus.playerSpeech.CanSeeTarget(friend, radarCam.orthographicSize * effectiveArea)) {
				Vector3 pos = radarCam.WorldToScreenPoint(friend.position);
				friendPositions.Add(pos);
			}
		}
		//Find all enemies and put them to list in radar cam viewport position
		enemyPositions = new List<Vector3>();
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		foreach(Transform enemy in from GameObject enemy in enemies select enemy.transform) {
			if(!GameStatus.realMode ? Vector3.Distance(enemy.position, playerObject.position) < radarCam.orthographicSize * effectiveArea :
			    LevelStatus.playerSpeech.CanSeeTarget(enemy, radarCam.orthographicSize * effectiveArea)) {
				Vector3 pos = radarCam.WorldToScreenPoint(enemy.position);
				enemyPositions.Add(pos);
			}
		}
	}
}

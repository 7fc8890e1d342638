/*
 * The first-person camera of the player, on the player's Camera object: mouse, joystick or touch
 * look (the player turns left and right, the camera up and down), looking down the sight of the
 * current weapon (downSight) with its scope, and the recoil that guns add to inertialX and inertialY
 * when they fire. The look is done in Update, so CameraAimTargets aims from this frame's view.
 */
using UnityEngine;

[System.Serializable]
public class FPSCamera : MonoBehaviour
{
	public Joystick cameraJoystick;
	public float yMinLimit = -80;
	public float yMaxLimit = 80;
	public bool inertia = true;
	public float maxInertialSpeed = 24f;
	public float sightFOV = 45f;
	public float smoothSpeed = 6f;

	[HideInInspector] public float inertialX;
	[HideInInspector] public float inertialY;
	[System.NonSerialized] public static bool downSight;

	private float x = 0f;
	private float y = 0f;
	private float currentFOV;
	private Transform t;
	private Transform tr;
	private Camera cam;
	private Player player;
	private FPSAnimation fpsAnim;

	// LevelStatus.Awake picks the main camera by the game type, so it is set as soon as the camera is loaded
	public FPSCamera()
	{
		GameStatus.gameType = GameType.FirstPerson;
	}

	public virtual void Start()
	{
		t = transform;
		tr = t.root;
		cam = GetComponent<Camera>();
		player = tr.GetComponent<Player>();
		fpsAnim = tr.GetComponent<FPSAnimation>();
		currentFOV = cam.fieldOfView;
		downSight = false;

		x = tr.eulerAngles.y;
		y = Mathf.DeltaAngle(0, t.localEulerAngles.x);
	}

	public virtual void Update()
	{
		if (Time.deltaTime == 0 || Time.timeScale == 0) return;

		if (Input.GetButtonDown("DownSight")) DownSight();

		float fovMultiplier = cam.fieldOfView / currentFOV;
		inertialX += Mathf.Clamp(Input.touchCount != 0 ? cameraJoystick != null ? cameraJoystick.position.x : 0 : Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal3") + Input.GetAxis("Horizontal4"), -1, 1) * fovMultiplier * GameStatus.mouseSensitivityX;
		inertialY -= Mathf.Clamp(Input.touchCount != 0 ? cameraJoystick != null ? cameraJoystick.position.y : 0 : Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical3") + Input.GetAxis("Vertical4"), -1, 1) * fovMultiplier * GameStatus.mouseSensitivityY;
		if (GameStatus.useGyro)
		{
			inertialX -= Input.gyro.rotationRateUnbiased.y * GameStatus.gyroSensitivity;
			inertialY -= Input.gyro.rotationRateUnbiased.x * GameStatus.gyroSensitivity;
		}

		// The look and the recoil come in through the inertial amounts, which are taken in over a few frames
		float part = !inertia ? 1 : Mathf.Clamp01(Time.deltaTime * maxInertialSpeed);
		x += inertialX * part;
		y = Mathf.Clamp(y + inertialY * part, yMinLimit, yMaxLimit);
		inertialX -= inertialX * part;
		inertialY -= inertialY * part;

		tr.rotation = Quaternion.Euler(0, x, 0);
		t.localRotation = Quaternion.Euler(y, 0, 0);

		UniversalGun weapon = player.weapons[player.currentWeapon].weapon;
		if (downSight && weapon != null)
		{
			if (Mathf.Abs(cam.fieldOfView - sightFOV) < 5 && weapon.scopeTexture != null)
			{
				cam.fieldOfView = weapon.scopeFOV;
				tr.BroadcastMessage("ShowOptics");
			}
			else if (!weapon.inScope) cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, sightFOV, Time.deltaTime * smoothSpeed);
		}
		else
		{
			if (weapon != null && weapon.inScope) tr.BroadcastMessage("HideOptics", SendMessageOptions.DontRequireReceiver);
			cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, currentFOV, Time.deltaTime * smoothSpeed);
		}
	}

	public virtual void DownSight()
	{
		if (downSight) downSight = false;
		else if (player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.sightTarget != null && !FPSAnimation.busy)
		{
			if (!fpsAnim.aim || CameraAimTargets.aimed) downSight = true;
		}
	}
}

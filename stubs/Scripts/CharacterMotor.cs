// Stands in for the character motor of Unity's standard assets, with the game's ladderClimbing and
// upsidedown: it moves the CharacterController of its object in inputMoveDirection, with gravity,
// ground and air acceleration up to movement.maxForwardSpeed, and jumps on inputJump while grounded
// (jumping.baseHeight, plus up to jumping.extraHeight while the jump is held). On a ladder (a trigger
// with a Ladder) it climbs instead of falling, forward input moving it up; upsidedown turns gravity
// and the jump over, for creatures that hang under the ceiling.
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class CharacterMotor : MonoBehaviour
{
	[System.Serializable]
	public class Movement
	{
		public float maxForwardSpeed = 3.0f;
		public float maxGroundAcceleration = 30.0f;
		public float maxAirAcceleration = 20.0f;
		public float gravity = 10.0f;
		public float maxFallSpeed = 20.0f;

		[System.NonSerialized] public Vector3 velocity;
	}

	[System.Serializable]
	public class Jumping
	{
		public bool enabled = true;
		public float baseHeight = 1.0f;
		public float extraHeight = 4.1f;

		[System.NonSerialized] public bool jumping = false;
		[System.NonSerialized] public float lastButtonDownTime = -100;
		[System.NonSerialized] public float lastStartTime = 0;
	}

	public bool canControl = true;
	public Movement movement = new Movement();
	public Jumping jumping = new Jumping();
	public bool ladderClimbing = false;
	public bool upsidedown = false;

	[System.NonSerialized] public Vector3 inputMoveDirection = Vector3.zero;
	[System.NonSerialized] public bool grounded = true;

	private bool jumpHeld;
	private CharacterController controller;
	private Transform tr;

	// A press is remembered for a moment, so a jump asked for and cleared within one frame still happens.
	public bool inputJump
	{
		get { return jumpHeld; }
		set
		{
			if (value && !jumpHeld) jumping.lastButtonDownTime = Time.time;
			jumpHeld = value;
		}
	}

	public virtual void Awake()
	{
		controller = GetComponent<CharacterController>();
		tr = transform;
	}

	public virtual void Update()
	{
		if (Time.deltaTime == 0) return;
		Vector3 up = upsidedown ? Vector3.down : Vector3.up;
		Vector3 velocity = movement.velocity;

		Vector3 desired = canControl ? Vector3.ClampMagnitude(inputMoveDirection, 1) * movement.maxForwardSpeed : Vector3.zero;
		if (ladderClimbing)
		{
			// Forward input climbs, backward input goes down, sideways input still moves sideways
			float climb = Vector3.Dot(desired, tr.forward);
			desired = desired - tr.forward * climb + Vector3.up * climb;
			velocity = Vector3.MoveTowards(velocity, desired, movement.maxGroundAcceleration * Time.deltaTime);
			jumping.jumping = false;
		}
		else
		{
			Vector3 vertical = Vector3.Project(velocity, up);
			Vector3 horizontal = Vector3.MoveTowards(velocity - vertical, desired - Vector3.Project(desired, up), (grounded ? movement.maxGroundAcceleration : movement.maxAirAcceleration) * Time.deltaTime);
			float fall = Vector3.Dot(vertical, up);

			// Gravity, held off for a while when the jump is held, which takes it up to extraHeight higher
			if (!jumping.jumping || !jumpHeld || Time.time >= jumping.lastStartTime + jumping.extraHeight / JumpSpeed(jumping.baseHeight))
				fall = Mathf.Max(fall - movement.gravity * Time.deltaTime, -movement.maxFallSpeed);

			if (grounded && jumping.enabled && canControl && Time.time - jumping.lastButtonDownTime < 0.2f)
			{
				fall = JumpSpeed(jumping.baseHeight);
				grounded = false;
				jumping.jumping = true;
				jumping.lastStartTime = Time.time;
				jumping.lastButtonDownTime = -100;
			}
			velocity = horizontal + up * fall;
		}

		CollisionFlags flags = controller.Move(velocity * Time.deltaTime);
		grounded = (flags & (upsidedown ? CollisionFlags.Above : CollisionFlags.Below)) != 0;
		if (grounded || (flags & (upsidedown ? CollisionFlags.Below : CollisionFlags.Above)) != 0)
		{
			velocity -= Vector3.Project(velocity, up);
			if (grounded) jumping.jumping = false;
		}
		movement.velocity = velocity;
	}

	// Flings the character, e.g. off a jump pad: it leaves the ground with this velocity.
	public virtual void SetVelocity(Vector3 velocity)
	{
		grounded = false;
		jumping.jumping = false;
		movement.velocity = velocity;
	}

	public virtual float JumpSpeed(float height)
	{
		return Mathf.Sqrt(2 * height * movement.gravity);
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		Ladder ladder = other.GetComponent<Ladder>();
		if (ladder == null || ladderClimbing) return;
		ladderClimbing = true;
		ladder.ToggleTop();
	}

	public virtual void OnTriggerExit(Collider other)
	{
		Ladder ladder = other.GetComponent<Ladder>();
		if (ladder == null || !ladderClimbing) return;
		ladderClimbing = false;
		ladder.ToggleTop();
	}
}

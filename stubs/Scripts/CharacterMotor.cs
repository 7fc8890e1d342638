// Stands in for the character motor of Unity's standard assets, with the game's ladderClimbing and
// upsidedown: it moves the CharacterController of its object in inputMoveDirection, with gravity,
// ground and air acceleration up to movement.maxForwardSpeed, and jumps on inputJump while grounded
// (jumping.baseHeight, plus up to jumping.extraHeight while the jump is held).
using UnityEngine;

public class CharacterMotor : MonoBehaviour
{
	[System.Serializable]
	public class Movement
	{
		public float maxForwardSpeed = 3.0f;
		public float maxGroundAcceleration = 30.0f;
		public float maxAirAcceleration = 20.0f;
	}

	[System.Serializable]
	public class Jumping
	{
		public float baseHeight = 1.0f;
		public float extraHeight = 4.1f;
	}

	public bool canControl = true;
	public Movement movement = new Movement();
	public Jumping jumping = new Jumping();
	public bool ladderClimbing = false;
	public bool upsidedown = false;

	[System.NonSerialized] public Vector3 inputMoveDirection = Vector3.zero;
	[System.NonSerialized] public bool inputJump = false;
	[System.NonSerialized] public bool grounded = true;
}

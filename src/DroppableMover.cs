/*
 * Throws a dropped pickup: Bounce gives it a push (scaled by bounceSpeed), after which it falls under
 * gravity until it lands on a collider of groundLayers below it, where it rests on the hit point.
 * A pooled pickup starts at rest again each time it is enabled.
 */
using UnityEngine;

[System.Serializable]
public class DroppableMover : MonoBehaviour
{
	public float bounceSpeed = 5.0f;
	public float gravity = 9.81f;
	public LayerMask groundLayers = -1;

	private Vector3 velocity = Vector3.zero;
	private bool moving = false;

	public virtual void OnEnable()
	{
		velocity = Vector3.zero;
		moving = false;
	}

	public virtual void Bounce(Vector3 force)
	{
		velocity = force * bounceSpeed;
		moving = true;
	}

	public virtual void Update()
	{
		if (!moving) return;

		velocity.y -= gravity * Time.deltaTime;
		Vector3 move = velocity * Time.deltaTime;
		RaycastHit hit;

		if (move.y < 0 && Physics.Raycast(transform.position, Vector3.down, out hit, -move.y, groundLayers.value))
		{
			transform.position = hit.point;
			velocity = Vector3.zero;
			moving = false;
		}
		else transform.position += move;
	}
}

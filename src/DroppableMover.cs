/*
 * Throws a dropped pickup: Bounce gives it a push, after which it falls under gravity until it lands.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Droppable Mover")]
public class DroppableMover : MonoBehaviour
{
	public virtual void Bounce(Vector3 force)
	{
	}
}

/*
 * An item the player picks up by walking into it: ammo, a weapon, a key, score, a life, health,
 * a health bag, food, drugs, armour or a level item. It gives the player what it holds and is
 * destroyed.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Pickup")]
public class Pickup : MonoBehaviour
{
	public PickupType pickupType = PickupType.Item;
}

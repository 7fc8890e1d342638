/*
 * Handles the player's weapons: selects the weapon of a slot (SelectCurrentWeapon, sent after a
 * respawn, a drop or a sale), steps to the next or previous owned weapon, fires the active gun and
 * tells the player and the guns when the weapon changed.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Weapons")]
public class PlayerWeapons : MonoBehaviour
{
	public virtual void NextWeapon()
	{
	}

	public virtual void PreviousWeapon()
	{
	}
}

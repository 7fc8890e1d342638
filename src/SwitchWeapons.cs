/*
 * Pairs two weapon slots of the player that are one weapon with two modes (primary and secondary).
 * Owning one owns both and they count as one weapon; PrimarySecondary switches the current weapon of
 * this pair to its other mode. A weapon with one mode has only primaryWeapon, with secondaryIndex
 * equal to primaryIndex. It sits on an object of the player that stays active, under which the two
 * weapon objects are turned on and off, and on every weapon change it sets Player.primary when the
 * current weapon is one of its slots.
 */
using UnityEngine;

[System.Serializable]
public class SwitchWeapons : MonoBehaviour
{
	public GameObject primaryWeapon;
	public int primaryIndex;
	public GameObject secondaryWeapon;
	public int secondaryIndex;

	private Player player;

	public virtual void Awake()
	{
		player = transform.root.GetComponent<Player>();
	}

	public virtual void PrimarySecondary()
	{
		if (primaryWeapon == null || secondaryWeapon == null) return;

		if (player.currentWeapon == primaryIndex) player.BroadcastMessage("SelectCurrentWeapon", secondaryIndex);
		else if (player.currentWeapon == secondaryIndex) player.BroadcastMessage("SelectCurrentWeapon", primaryIndex);
	}

	public virtual void WeaponChanged()
	{
		if (player.currentWeapon == primaryIndex || player.currentWeapon == secondaryIndex)
			player.primary = (player.currentWeapon == primaryIndex);
	}
}

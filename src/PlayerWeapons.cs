/*
 * Handles the player's weapons: selects the weapon of a slot (SelectCurrentWeapon, sent after a
 * respawn, a drop, a pickup or a sale), steps to the next or previous owned weapon (the in-game menu,
 * or the mouse wheel when GameStatus.scrollSelectsWeapons), fires the active gun while "Fire1" is held
 * and tells the player and the guns when the weapon changed. Only the gun of the current slot is
 * active; both modes of a SwitchWeapons pair count as one weapon when stepping.
 */
using UnityEngine;

[System.Serializable]
public class PlayerWeapons : MonoBehaviour
{
	private Player player;

	public virtual void Awake()
	{
		player = transform.root.GetComponent<Player>();
	}

	public virtual void Update()
	{
		if (Time.timeScale == 0 || LevelStatus.pauseMenu.hideGUI || player.isDead) return;

		if (GameStatus.scrollSelectsWeapons && Input.GetAxis("Mouse ScrollWheel") > 0) NextWeapon();
		else if (GameStatus.scrollSelectsWeapons && Input.GetAxis("Mouse ScrollWheel") < 0) PreviousWeapon();

		// The gun fires once per frame while the button is held; its burst mode decides how many shots go
		if (Input.GetButton("Fire1") && player.weapons[player.currentWeapon].weapon != null)
			player.weapons[player.currentWeapon].weapon.BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
	}

	// Turns the chosen slot's gun (and its SwitchWeapons object) on and every other off
	public virtual void SelectCurrentWeapon(int index)
	{
		player.currentWeapon = index;

		for (int i = 0; i < player.weapons.Length; i++)
		{
			player.ActivateWeapon(i, player.weapons[i].hasWeapon, i == index);
			if (player.weapons[i].weapon != null) player.weapons[i].weapon.gameObject.SetActive(i == index);
		}

		player.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void NextWeapon()
	{
		for (int i = player.currentWeapon + 1; i < player.weapons.Length; i++)
			if (Selectable(i)) { SelectCurrentWeapon(i); return; }
	}

	public virtual void PreviousWeapon()
	{
		for (int i = player.currentWeapon - 1; i >= 0; i--)
			if (Selectable(i)) { SelectCurrentWeapon(i); return; }
	}

	// An owned weapon in its primary mode, other than the weapon in hand
	private bool Selectable(int index)
	{
		return player.weapons[index].hasWeapon && player.FindPrimary(index) == index && !player.IsSameWeapon(index, player.currentWeapon);
	}
}

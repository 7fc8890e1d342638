/*
 * Lets the player carry the bags (an inventory item) as a weapon slot of its own. Once bags are in
 * the inventory the bags weapon is switched in for the weapon in hand; RemoveBags takes it away again
 * and gives back that weapon once no bags are left (Update, or the shop after selling them).
 */
using UnityEngine;

[System.Serializable]
public class CarringTheBags : MonoBehaviour
{
	public int bagsWeaponIndex = 7;
	public int bagsInventoryIndex;
	[HideInInspector] public bool switched;

	private Player player;
	private int lastWeapon;

	public virtual void Awake()
	{
		player = GetComponent<Player>();
	}

	public virtual void Update()
	{
		if (!switched && player.inventory[bagsInventoryIndex].amount > 0)
		{
			switched = true;
			lastWeapon = player.currentWeapon;
			player.ActivateWeapon(bagsWeaponIndex, true, false);
			player.BroadcastMessage("SelectCurrentWeapon", bagsWeaponIndex);
		}
		else if (switched && player.inventory[bagsInventoryIndex].amount <= 0) RemoveBags();
	}

	public virtual void RemoveBags()
	{
		switched = false;
		player.ActivateWeapon(bagsWeaponIndex, false, false);
		if (player.currentWeapon == bagsWeaponIndex) player.BroadcastMessage("SelectCurrentWeapon", lastWeapon);
	}
}

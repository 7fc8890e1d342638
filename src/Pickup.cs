/*
 * An item the player picks up by walking into it: ammo, a weapon, a key, score, a life, health,
 * a health bag, food, drugs, armour or a level item. It gives the player what it holds and is
 * destroyed; what the player cannot carry more of (full clips, health bags, food, health or armour,
 * an owned weapon with no ammo) stays where it is. index is the weapon slot (ammo, weapon) or the
 * inventory slot (health bag, food, drugs, item); amount the clips, items, score, lives or hit points.
 * A new weapon takes the place of the one in hand when no more can be carried, and is selected when
 * GameStatus.autoselectWeapon is set or the hand is empty. A dropped weapon is set to no ammo (SetAmount).
 */
using UnityEngine;

[System.Serializable]
public class Pickup : MonoBehaviour
{
	public PickupType pickupType = PickupType.Item;
	public int index = 0;
	public int amount = 1;

	public virtual void OnTriggerEnter(Collider col)
	{
		Player player = col.GetComponent<Player>();
		if (player == null || player.isDead) return;
		if (Give(player)) Destroy(gameObject);
	}

	public virtual void SetAmount(int newAmount)
	{
		amount = newAmount;
	}

	private bool Give(Player player)
	{
		PlayerHealth health = player.playerHealth;

		switch (pickupType)
		{
			case PickupType.Ammo:
			case PickupType.Weapon:
				Weapons slot = player.weapons[index];
				if ((pickupType == PickupType.Ammo || slot.hasWeapon) && (amount <= 0 || slot.weapon.clips >= slot.weaponMaxClips)) return false;
				if (pickupType == PickupType.Weapon && !slot.hasWeapon)
				{
					if (player.GetWeaponsCount() >= player.maxCarriedWeapons) player.Drop(player.currentWeapon, false);
					player.ActivateWeapon(index, true, false);
					if (GameStatus.autoselectWeapon || !player.weapons[player.currentWeapon].hasWeapon)
						player.BroadcastMessage("SelectCurrentWeapon", player.FindPrimary(index));
				}
				slot.weapon.clips = Mathf.Min(slot.weapon.clips + amount, slot.weaponMaxClips);
				player.InfoText(((pickupType == PickupType.Ammo) ? slot.ammoName : slot.weaponName) + " found");
				return true;

			case PickupType.FirstKey:
			case PickupType.SecondKey:
			case PickupType.ThirdKey:
				if (pickupType == PickupType.FirstKey) player.hasFirstKey = true;
				if (pickupType == PickupType.SecondKey) player.hasSecondKey = true;
				if (pickupType == PickupType.ThirdKey) player.hasThirdKey = true;
				foreach (Inventory inv in player.inventory)
					if (inv.inventoryType == pickupType) { inv.amount = 1; player.InfoText(inv.inventoryName + " found"); }
				return true;

			case PickupType.HealthBag:
			case PickupType.Food:
			case PickupType.Drugs:
				int room = (pickupType == PickupType.HealthBag) ? player.maxCarriedHealthBags - player.GetInventoryCount(pickupType) :
						   (pickupType == PickupType.Food) ? player.maxCarriedFood - player.GetInventoryCount(pickupType) : amount;
				if (room <= 0) return false;
				player.inventory[index].amount += Mathf.Min(amount, room);
				player.InfoText(player.inventory[index].inventoryName + " found");
				player.SelectNextInventory();
				return true;

			case PickupType.Item:
				player.FoundItem(index, amount);
				return true;

			case PickupType.Score:
				player.levelStateMachine.LevelScore(amount, true);
				return true;

			case PickupType.Life:
				health.lives += amount;
				player.InfoText("Life found");
				player.SendMessage("GetLife", SendMessageOptions.DontRequireReceiver);
				return true;

			case PickupType.Health:
				if (health.hitPoints >= health.maximumHitPoints) return false;
				float hitPoints = health.hitPoints;
				health.hitPoints = Mathf.Min(health.hitPoints + amount, health.maximumHitPoints);
				player.InfoText("Health + " + Mathf.RoundToInt(health.hitPoints - hitPoints));
				player.SendMessage("GetHealth", SendMessageOptions.DontRequireReceiver);
				return true;

			case PickupType.Armor:
				if (health.hasArmor && health.armor >= health.maxArmor) return false;
				health.hasArmor = true;
				health.armor = health.maxArmor;
				if (health.armorObject != null) health.armorObject.SetActive(true);
				player.InfoText("Armor found");
				return true;
		}

		return false;
	}
}

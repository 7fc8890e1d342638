/*
 * Describes one inventory item of the player: its kind (keys, health bags, food, drugs, items),
 * how many are carried, the points left in the one in use (health or food it still gives), and its
 * name, picture and shop price. Player sets maxPoints from points in Awake.
 */
using UnityEngine;

[System.Serializable]
public class Inventory
{
	public PickupType inventoryType = PickupType.HealthBag;
	public int amount = 0;						//number carried
	public int points = 50;						//points left in the item in use
	[System.NonSerialized] public float maxPoints;	//points of a new item
	public string inventoryName = "Health Bag";
	public Texture inventoryTexture;
	public int price = 50;						//shop price of one
}

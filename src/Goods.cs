/*
 * Describes one shop item. Type, index and amount are serialized, while price, points, maxPoints,
 * name and texture are NonSerialized and are set only through the constructor at runtime.
 */
using UnityEngine;

[System.Serializable]
public class Goods 
{
	public PickupType goodsType = PickupType.Weapon;
	public int index;
	public int amount;
	[System.NonSerialized]
	public int price;
	[System.NonSerialized]
	public int points;
	[System.NonSerialized]
	public float maxPoints;
	[System.NonSerialized]
	public string name;
	[System.NonSerialized]
	public Texture texture;
	
	public Goods(PickupType goodsType, int index, int amount, int price, int points, float maxPoints, string name, Texture texture)
	{
		this.goodsType = goodsType;
		this.index = index;
		this.amount = amount;
		this.price = price;
		this.points = points;
		this.maxPoints = maxPoints;
		this.name = name;
		this.texture = texture;
	}
}

/*
 * Lets the player carry the bags (an inventory item) as a weapon slot of its own. While bags are
 * carried the bags weapon is switched in; RemoveBags takes it away again once no bags are left.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Carring The Bags")]
public class CarringTheBags : MonoBehaviour
{
	public int bagsWeaponIndex = 7;
	public int bagsInventoryIndex;
	[HideInInspector] public bool switched;

	public virtual void RemoveBags()
	{
	}
}

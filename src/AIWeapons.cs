/*
 * Holds the guns of an NPC and the one in use: SelectWeapon activates the gun of an index and puts
 * the others away, and the NPC's behaviour fires the gun in use.
 */
using UnityEngine;

[System.Serializable]
public class AIWeapons : MonoBehaviour
{
	public UniversalGun[] universalWeapons = new UniversalGun[0];
	[HideInInspector] public int weaponIndex = 0;

	public virtual void SelectWeapon(int index)
	{
		weaponIndex = index;
		for (int i = 0; i < universalWeapons.Length; i++)
			if (universalWeapons[i] != null)
				universalWeapons[i].gameObject.SetActive(i == index);
	}
}

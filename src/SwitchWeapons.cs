/*
 * Pairs two weapon slots of the player that are one weapon with two modes (primary and secondary).
 * Owning one owns both and they count as one weapon; PrimarySecondary switches the current weapon of
 * this pair to its other mode.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Switch Weapons")]
public class SwitchWeapons : MonoBehaviour
{
	public GameObject primaryWeapon;
	public int primaryIndex;
	public GameObject secondaryWeapon;
	public int secondaryIndex;

	public virtual void PrimarySecondary()
	{
	}
}

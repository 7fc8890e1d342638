/*
 * Describes one weapon slot of the player: the gun, whether the player owns it, the pickup dropped
 * when it is thrown away, its crosshair and HUD picture, and the names, prices and pictures under
 * which the shop sells the weapon and its ammo.
 */
using UnityEngine;

[System.Serializable]
public class Weapons
{
	public UniversalGun weapon;					//the gun of this slot
	public bool hasWeapon = false;				//the player owns it
	public Rigidbody droppableWeapon;			//pickup prefab thrown away on drop
	public Transform dropPosition;				//where the dropped weapon appears
	public float dropSpeed = 3.0f;				//forward speed of the dropped weapon
	public Texture crosshairTexture;
	public Texture weaponTexture;
	public bool enableAutoAiming = true;		//auto aiming is allowed with this weapon

	public string weaponName = "Weapon";
	public int weaponPrice = 100;
	public string ammoName = "Ammo";
	public int ammoPrice = 10;
	public Texture ammoTexture;
	public int weaponMaxClips = 10;				//most clips the player can carry
}

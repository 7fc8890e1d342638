/*
 * Holds the player's health settings and state for Player: hit points and regeneration, armour,
 * lives, the pain, gasp and death sounds, the damage audio effect, the ragdoll used on death, the
 * oxygen used under water and the food that drains while hunger is on. Player reads and changes
 * these values; the shop sells armour and lives by their prices and textures.
 */
using UnityEngine;

[System.Serializable]
public class PlayerHealth
{
	public float maximumHitPoints = 100.0f;				//maximum hit points
	public float hitPoints = 100.0f;					//current hit points
	public bool regenerateHealth = true;				//give back health while there is oxygen and food
	public float regeneratingSpeed = 2.0f;				//hit points given back per second
	[System.NonSerialized] public float healthFraction;	//health bar fraction

	public bool hasArmor = false;						//armour worn
	public float armor = 0.0f;							//armour points left
	public float maxArmor = 100.0f;						//armour points of new armour
	public GameObject armorObject;						//visible armour, a child of the player
	public int armorPrice = 100;						//shop price of the armour
	public Texture armorTexture;						//shop icon of the armour
	[System.NonSerialized] public float armorFraction;	//armour bar fraction

	public int lives = 3;								//lives left
	public int lifePrice = 500;							//shop price of one life
	public Texture lifeTexture;							//shop icon of a life

	public AudioClip painLittle;						//pain sound when damage is less than 20% of the max hit points
	public AudioClip painBig;							//pain sound when damage is more than 20% of the max hit points
	public AudioClip gaspLittle;						//gasp sound while choking under water
	public AudioClip gaspBig;							//gasp sound while choking under water with less than 20% of the max hit points
	public AudioClip breathSound;						//first breath after surfacing
	public AudioClip[] dieSound = new AudioClip[0];		//player sound when dies

	public AudioClip damageFX;							//looping sound while badly hurt
	public AudioClip explosionFX;						//looping sound after explosion damage
	[System.NonSerialized] public GameObject damageFXgo;
	[System.NonSerialized] public AudioSource damageFXau;
	[System.NonSerialized] public bool explosion;		//last damage was an explosion
	[System.NonSerialized] public float currListenerVolume;
	[System.NonSerialized] public float currFXVolume;

	public Transform deadReplacement;					//ragdoll prefab spawned when the player dies
	public float deadTime = 5.0f;						//seconds before respawn, and the ragdoll's lifetime
	public float deadOffsetY = 0.0f;					//height offset of the ragdoll in first person
	public bool deathSlowsTime = false;					//slow time down while dead

	public bool underwaterDamage = true;				//oxygen runs out under water
	public float oxigenAmount = 100.0f;					//oxygen left
	public float maxOxigenAmount = 100.0f;				//oxygen on surfacing
	public float oxigenSpeed = 5.0f;					//oxygen used per second under water, and hit points lost per second without it
	[System.NonSerialized] public float currAmount;		//oxygen left on the last underwater frame

	public bool hungerDamage = false;					//food drains and hunger hurts
	public float foodAmount = 100.0f;					//food left
	public float maxFoodAmount = 100.0f;				//food when fed up
	public float foodSpeed = -0.5f;						//food change per second (negative: it drains); hit points change twice as fast once food is gone
	[System.NonSerialized] public float foodFraction;	//food bar fraction
}

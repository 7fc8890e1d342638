/*
 * Carries one hit to ApplyDamage, Detonate, Die and PlayDamageAnim: the damage amount, the direction
 * the hit travels (zero plays no damage animation), its kind, and whether it is heavy. Receivers
 * recompute heavyDamage from their own hit points.
 */
using UnityEngine;

public class DamageInfo
{
	public float damage;
	public Vector3 direction;
	public DamageType damageType;
	public bool heavyDamage;

	public DamageInfo(float damage, Vector3 direction, DamageType damageType, bool heavyDamage)
	{
		this.damage = damage;
		this.direction = direction;
		this.damageType = damageType;
		this.heavyDamage = heavyDamage;
	}
}

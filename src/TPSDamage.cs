/*
 * Holds the third-person player's damage animation state: noRepeat is true while a damage or
 * death animation plays.
 */
using UnityEngine;

[System.Serializable]
public class TPSDamage
{
	[System.NonSerialized] public bool noRepeat = false;
}

/*
 * Holds the player's HUD elements for Player: the scope overlay, the health, oxygen, food and
 * armour bars, the crosshair, weapon and inventory pictures and the texts for lives, fire mode,
 * bullets, clips, items, enemies, bosses, money and info messages. Player sets the bar widths and
 * fades in Start and refreshes everything each LateUpdate.
 */
using UnityEngine;

[System.Serializable]
public class PlayerGUI
{
	public GUITexture scopeGUI;
	[System.NonSerialized] public float scopeAspect;
	[System.NonSerialized] public Vector3 scopePosition;

	public GUITexture healthGUI;
	[System.NonSerialized] public float healthGUIWidth;
	public GUITexture oxigenGUI;
	[System.NonSerialized] public FadeGUITexture oxigenFadeGUI;
	[System.NonSerialized] public float oxigenGUIWidth;
	public GUITexture foodGUI;
	[System.NonSerialized] public FadeGUITexture foodFadeGUI;
	[System.NonSerialized] public float foodGUIWidth;
	public GUITexture armorGUI;
	[System.NonSerialized] public float armorGUIWidth;

	public GUITexture crosshairGUI;
	public GUITexture weaponGUI;
	public GUITexture inventoryGUI;
	public GUIText invNameGUI;
	public GUIText invAmountGUI;
	public GUIText invPointsGUI;

	public GUIText livesGUI;
	public GUIText burstModeGUI;
	public GUIText bulletsLeftGUI;
	public GUIText clipsGUI;
	public GUIText itemsGUI;
	public GUIText enemiesGUI;
	public GUIText bossesGUI;
	public GUIText scoreGUI;
	public GUIText infoTextGUI;
}

/*
 * Holds the look of the in-game menu that PauseMenuGUI draws over the level: its size, its
 * background and button styles (names in the GUI skin), and the icons of its buttons for the view,
 * sight, stance, fire mode, weapon mode, weapon switch and drop, and the pause menu.
 */
using UnityEngine;

[System.Serializable]
public class IngameMenu
{
	public float ingameWidth = 400.0f;
	public float ingameHeight = 320.0f;
	public string backGuiStyle = "background";
	public string buttonsGuiStyle = "button";

	public Texture tpsView;
	public Texture fpsView;
	public Texture outOfSight;
	public Texture inSight;
	public Texture standing;
	public Texture crouched;
	public Texture autoFireMode;
	public Texture singleFireMode;
	public Texture burstFireMode;
	public Texture secondaryMode;
	public Texture primaryMode;
	public Texture previousWeapon;
	public Texture nextWeapon;
	public Texture dropWeapon;
	public Texture pauseMenu;
}

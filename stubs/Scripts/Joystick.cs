// Stands in for the on-screen joystick of Unity's standard mobile assets, with the game's touchedTexture
// and touchExclusive: a GUITexture that follows a touch as a stick or touch pad (position, -1 to 1 on
// each axis) or acts as a button, showing touchedTexture while it is touched.
using UnityEngine;

public class Joystick : MonoBehaviour
{
	public Texture touchedTexture;
	public bool touchExclusive = false;

	[System.NonSerialized] public GUITexture gui;
	[System.NonSerialized] public Vector2 position = Vector2.zero;
}

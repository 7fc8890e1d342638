/*
 * Holds the look of the shop (and of the recruits bar): the shop window and button sizes, the
 * button, area, label and empty-page styles (names in the GUI skin), the colour of a changed price,
 * and the sound of a purchase.
 */
using UnityEngine;

[System.Serializable]
public class ShopGuiStyles
{
	public float shopWidth = 520.0f;
	public float shopHeight = 480.0f;
	public float buttonWidth = 64.0f;
	public float buttonHeight = 64.0f;
	public string buttonGuiStyle = "button";
	public string areaGuiStyle = "box";
	public string labelGuiStyle = "label";
	public string emptySellGuiStyle = "label";
	public Color markedLabelColor = Color.red;
	public AudioClip purchaseSound;
}

/*
 * Hides the GUI elements of its object while the pause menu hides the HUD (pause, dialogs, shop,
 * cut-scene cameras, death) and shows them again afterwards. PauseMenuGUI calls DidPause.
 */
using UnityEngine;

[System.Serializable]
public class HideGuiWhenPaused : MonoBehaviour
{
	public virtual void DidPause(bool hide)
	{
		if (guiTexture != null)
		{
			guiTexture.enabled = !hide;
		}
		if (guiText != null)
		{
			guiText.enabled = !hide;
		}
		if (renderer != null)
		{
			renderer.enabled = !hide;
		}
	}
}

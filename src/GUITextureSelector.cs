/*
 * Chooses the GUITexture's image from the screen aspect ratio: the last entry whose aspectRatio
 * does not exceed the screen's wins, so entries should run in ascending order, and with no match
 * the texture is left as it is.
 */
using UnityEngine;

[System.Serializable]
public class ImageSelect{
	public float aspectRatio = 1.3333F;
	public Texture image;
}

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/GUITexture Selector")]

public class GUITextureSelector : MonoBehaviour{
	public ImageSelect[] imageSelect = new ImageSelect[1];

	private GUITexture gui;

	public virtual void Awake (){
		gui = GetComponent<GUITexture>();
		if(gui != null) SelectTexture();
	}

	public virtual void SelectTexture (){
		float width = Screen.width;
		float height = Screen.height;
		float aspect = width / height;
		for(int i = 0, count = imageSelect.Length; i < count; i++) if(aspect >= imageSelect[i].aspectRatio) gui.texture = imageSelect[i].image;
	}
}

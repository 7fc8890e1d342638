/*
 * Centres a GUITexture and sizes it each frame to fit inside the screen (inscribed) or cover it,
 * keeping the texture's aspect ratio; with onlySpecificCamera set it is shown only while that
 * camera is Camera.main.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent (typeof(GUITexture))]
[AddComponentMenu("Shooter Engine/GUI/Fullscreen GUITexture")]

public class FullscreenGUITexture : MonoBehaviour{
	public bool inscribed = true;
	public Camera onlySpecificCamera;
	
	private GUITexture gui;
	private float textureAspect;
	
	public virtual void Start (){
		transform.position = new Vector3(0.5F,0.5F,-1);
		transform.localScale = new Vector3(0,0,1);
	
		gui = GetComponent<GUITexture>();
		
		if(gui.texture != null){
			var pixelInset = gui.pixelInset;
			pixelInset.width = gui.texture.width;
			pixelInset.height = gui.texture.height;
			gui.pixelInset = pixelInset;
		}
		// The aspect comes from the texture's own size, or from the existing inset when there is
		// no texture.
		textureAspect = gui.pixelInset.width/gui.pixelInset.height;
		
		SetTexture();
	}

	public virtual void Update (){
		if(onlySpecificCamera != null)
			gui.enabled = onlySpecificCamera == Camera.main;
		
		if(gui.enabled) SetTexture();
	}

	public virtual void SetTexture (){
		float tX = Screen.width;
		float tY = Screen.height;
		float screenAspect = tX/tY;
		// Screen 1920×1080 (1.78) with a 1.33 texture: inscribed is height-bound at 1440×1080, not
		// inscribed is width-bound at 1920×1440.
		Vector2 size = (inscribed ? screenAspect > textureAspect : screenAspect < textureAspect) ? new Vector2(Screen.height * textureAspect, Screen.height) : new Vector2(Screen.width, Screen.width / textureAspect);
		gui.pixelInset = new Rect(-size.x*0.5F,-size.y*0.5F, size.x, size.y);
	}
}

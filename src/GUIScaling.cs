/*
 * Multiplies pixel offsets, insets and font sizes of GUI texts and textures by GameStatus.guiMult
 * once in Awake, skipping the work when there is no GameStatus or the multiplier is 1.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/GUI Scaling")]

public class GUIScaling : MonoBehaviour{
	public GUIText[] texts;
	public GUITexture[] textures;
	
	private GameStatus gameStatus;
	
	public virtual void Awake (){
		gameStatus = (GameStatus)GameObject.FindObjectOfType(typeof(GameStatus));
		
		if(gameStatus == null || GameStatus.guiMult == 1) return;
		gameStatus.CalculateGUIMult();
	
		// Empty arrays are filled with every matching component under this object, inactive ones
		// included.
		if(texts.Length == 0) texts = gameObject.GetComponentsInChildren<GUIText>(true);
		if(textures.Length == 0) textures = gameObject.GetComponentsInChildren<GUITexture>(true);
		
		ScaleGUI();
	}

	/// <summary>
	/// Not idempotent: each call multiplies the current values again.
	/// </summary>
	public virtual void ScaleGUI (){
		for(int i = 0, l = texts.Length; i < l; i++){
			var pixelOffset = texts[i].pixelOffset;
			pixelOffset.x *= GameStatus.guiMult;
			pixelOffset.y *= GameStatus.guiMult;
			texts[i].pixelOffset = pixelOffset;
			// A font size of 0 or less uses the menu default; e.g. default 20 with guiMult 1.5
			// becomes 30.
			var fontSize = (texts[i].fontSize <= 0 ? gameStatus.mainMenu.defaultFontSize : texts[i].fontSize) * GameStatus.guiMult;
			texts[i].fontSize = Mathf.RoundToInt(fontSize);
		}
		
		for(int j = 0, q = textures.Length; j < q; j++){
			var pixelInset = textures[j].pixelInset;
			pixelInset.x *= GameStatus.guiMult;
			pixelInset.y *= GameStatus.guiMult;
			pixelInset.width *= GameStatus.guiMult;
			pixelInset.height *= GameStatus.guiMult;
			textures[j].pixelInset = pixelInset;
		}
	}
}

using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/GUI Button")]

public class GUIButton : MonoBehaviour{
	public float x = 0.5f;							//Screen x-position of button
	public float y = 0.5f;							//Screen y-position of button
	public float buttonWidth = 64.0f;				//Width of the button
	public float buttonHeight = 64.0f;				//Height of the button
	public string text;								//Text of button
	public Texture texture;							//Texture of button
	public string guiStyle = "button";				//GUI skin
	public bool showWhenPaused;						//If true, button is also visible during pause
	public GameObject target;						//Target object
	public string message = "InGameMenu";			//Function name with receives the message if pressed
	
	private GameStatus gameStatus;

	public virtual void Awake (){
		gameStatus = (GameStatus)GameObject.FindObjectOfType(typeof(GameStatus));
	}

	public virtual void OnGUI (){
		if(Time.timeScale != 0 ? showWhenPaused : !showWhenPaused) return;
		
		if(gameStatus.mainMenu.guiSkin != null) GUI.skin = gameStatus.mainMenu.guiSkin;
		GUI.color = gameStatus.mainMenu.guiColor;
		
		if(text != string.Empty && GUI.Button(new Rect(Mathf.Clamp01(x) * Screen.width - buttonWidth * 0.5f, Mathf.Clamp01(y) * Screen.height - buttonHeight * 0.5f, buttonWidth, buttonHeight), new GUIContent(text), guiStyle)){
			if(target != null && message != string.Empty) target.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		}else if(text == string.Empty && texture != null && GUI.Button(new Rect(Mathf.Clamp01(x) * Screen.width - buttonWidth * 0.5f, Mathf.Clamp01(y) * Screen.height - buttonHeight * 0.5f, buttonWidth, buttonHeight), new GUIContent(texture), guiStyle))
			if(target != null && message != string.Empty) target.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}

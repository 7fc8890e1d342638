/*
 * Shows the game-over screen, comparing the final score with the high score stored in PlayerPrefs
 * under "rec". On any key or touch after the fade time, it saves a new record, resets the game and
 * fades to the main menu level. Start caches GameStatus and the previous record, which Update and
 * OnGUI then read.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Game Over")]
public class GameOver : MonoBehaviour
{
	private GameStatus gameStatus;
	private int previousRecord;
	private bool isLoading;

	// Use this for initialization
	public virtual void Start ()
	{
		Screen.lockCursor = false;
		
		gameStatus = (GameStatus)GameObject.FindObjectOfType(typeof (GameStatus));
		// GetInt returns 0 when the key is absent, and OnGUI treats 0 as having no earlier record.
		previousRecord = PlayerPrefs.GetInt("rec");
	}
	// Update is called once per frame
    public virtual void Update ()
	{
        if (Input.anyKeyDown || Input.touchCount > 0)
		{
			// Input is ignored for the first fadeTime seconds, and isLoading makes the load happen
			// only once.
			if(!isLoading && !(Time.timeSinceLevelLoad <= gameStatus.mainMenu.fadeTime))
			{
			    if(previousRecord < GameStatus.totalScore)
				    PlayerPrefs.SetInt("rec", GameStatus.totalScore);
				gameStatus.ResetGame ();
				LevelLoadFade.FadeAndLoadLevel(gameStatus.mainMenuLevel, gameStatus.mainMenu.fadeColor, gameStatus.mainMenu.fadeTime);
				
				isLoading = true;
			}
		}
	}
	
    public virtual void OnGUI ()
	{
		if(!isLoading)
		{
			//Setup the screen aspect ratio to draw the GUI
			if(gameStatus.mainMenu.guiSkin != null)
			    GUI.skin = gameStatus.mainMenu.guiSkin;
		    GUI.color = gameStatus.mainMenu.guiColor;
		    
		    // The GUI is scaled by guiMult, so the area sizes below are divided by it in order to
		    // fill the screen below a 5% top margin.
		    GUI.matrix = Matrix4x4.TRS (new Vector3(0,0,0), Quaternion.identity, Vector3.one* GameStatus.guiMult);
		    
		    GUILayout.BeginArea(new Rect(0, Screen.height / GameStatus.guiMult * 0.05f, Screen.width/ GameStatus.guiMult, (Screen.height - Screen.height * 0.05f) / GameStatus.guiMult));
		    GUILayout.BeginVertical();
		    
		    GUILayout.Label("Game Over", gameStatus.mainMenu.titlesGuiStyle);
			GUILayout.FlexibleSpace();
			if(previousRecord == 0)
			    GUILayout.Label("Your New High Score: " + GameStatus.totalScore, gameStatus.mainMenu.textGuiStyle);
		    else if(previousRecord < GameStatus.totalScore)
			{
				GUILayout.Label("Your New High Score: " + GameStatus.totalScore, gameStatus.mainMenu.textGuiStyle);
				GUILayout.Label("Your Previous High Score: " + previousRecord, gameStatus.mainMenu.textGuiStyle);
			}
			else if(previousRecord >= GameStatus.totalScore)
			{
				GUILayout.Label("Your Score: " + GameStatus.totalScore, gameStatus.mainMenu.textGuiStyle);
				GUILayout.Label("Your High Score: " + previousRecord, gameStatus.mainMenu.textGuiStyle);
			}
		    GUILayout.FlexibleSpace();
			
			GUILayout.EndVertical();
		    GUILayout.EndArea();
        }
	}
}

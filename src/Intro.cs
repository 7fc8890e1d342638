/*
 * Holds LevelStatus's intro settings: a movie or an animated camera played on level start (or later
 * by a quest or trigger), for how long and whether the player is hidden meanwhile. An intro level
 * plays only its intro and then loads introNextLevel; without GameStatus it shows the download
 * progress with its own skin, colour, style and progress bar, then fades to the next level.
 */
using UnityEngine;

[System.Serializable]
public class Intro
{
	public IntroType introType = IntroType.NoIntro;
	public bool introOnLevelStart = true;
	public bool isIntroLevel = false;					//the scene is only an intro to the next level
	public Transform introCamera;
	public float introTime = 0.0f;						//seconds of the intro camera; 0 uses its animation's length
	public bool hidePlayer = true;						//hide the player during the intro
	public string iPhoneMoviePath = "Intro.mp4";
	public string introNextLevel = "Level01";
	public Texture2D introFadeTexture;					//fade with this texture, or with introFadeColor when none
	public Color introFadeColor = Color.black;
	public float introFadeTime = 1.0f;
	public GUISkin introGuiSkin;
	public Color introGuiColor = Color.white;
	public string loadingTextGuiStyle = "loadingText";
	public GameObject introProgressBarPrefab;

	//Create a Vector2 that contains the original resolution of your interface design. (examples: 800x600, 1024x768, 1440x900)
	public Vector2 originalRes = new Vector2(1024, 768);

	[System.NonSerialized] public GameObject progressBar;
	[System.NonSerialized] public GUITexture progressBarGUI;
	[System.NonSerialized] public Rect originalPixelRect;
	[System.NonSerialized] public float guiMult = 1.0f;
}

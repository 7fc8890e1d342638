/*
 * Holds serializable settings for the menu GUI: colors, fade timing, skins, named styles, a
 * progress bar and credits. Fields marked NonSerialized are filled at runtime rather than in the
 * inspector.
 */
using UnityEngine;

[System.Serializable]
public class MainMenu
{
    public Color guiColor = Color.white;
    public Color fadeColor = Color.black;
    public Texture2D fadeTexture;
    /// <summary>
    /// GameOver uses this both as the input lock time and as the fade duration.
    /// </summary>
    public float fadeTime = 1.0f;
	
	//Create a Vector2 that contains the original resolution of your interface design. (examples: 800x600, 1024x768, 1440x900)
	public Vector2 originalRes = new Vector2(1024, 768);
    public GUISkin phoneSkin;
    public GUISkin tabletSkin;
    [System.NonSerialized]
    public GUISkin guiSkin;
    public int defaultFontSize = 20;
    public float menuWidth = 520.0f;
    public float menuHeight = 480.0f;
    public string gameTitle = "Shooter Engine 2.5";

    /// <summary>
    /// These are style names, not styles; GUILayout looks each name up in the current skin when it
    /// is passed as a style.
    /// </summary>
    public string titlesGuiStyle = "mainMenuTitle";
    public string textGuiStyle = "menuText";
    public string backGuiStyle = "background";
    public string loadingTextGuiStyle = "loadingText";
	public int quitButtonStyleIndex = 0;
    public GameObject progressBarPrefab;
    [System.NonSerialized]
    public GameObject progressBar;
    [System.NonSerialized]
    public GUITexture progressBarGUI;
    [System.NonSerialized]
    public Rect originalPixelRect;
    [System.NonSerialized]
    public int percents = -1;

    public string pauseFilterEffect = "PauseMenuEffect";
    public Texture2D alternateBackground;

    public WhenGameOver whenGameOver = WhenGameOver.RestartLevelMenu;

    /// <summary>
    /// Lines of credits text, followed by a button label and a link target.
    /// </summary>
    public string[] credits =
    {
		"Developer - http://alveren.example",
        "You can support further development,",
        "and receive content updates,",
        "buying Donate version of the game!"
    };
	
	public string creditsButtonText = "Occupation Donate page at Google Play";
    
	public string creditsUrl = "https://play.google.com/store/apps/details?id=com.alveren.OccDonate";
	
	public Texture [] creditIcons;
}

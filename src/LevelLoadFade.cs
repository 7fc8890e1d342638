/*
 * Covers the screen with a texture or solid colour, loads a scene behind it and then reveals the
 * new scene. Either static FadeAndLoadLevel overload builds a "Fade" object holding a GUITexture
 * and this component, stores the scene name, fade length and colour flag in static fields, then
 * sends DoFade to it. DoFade keeps the object alive across the load, fades in, loads the scene
 * synchronously or asynchronously depending on the licence, may load an additive scene, then fades
 * out and destroys itself. While percents is non-negative, OnGUI draws a loading label using the
 * skin and colours taken from GameStatus or LevelStatus.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;

[AddComponentMenu("Shooter Engine/Misc/Level Load Fade")]
public class LevelLoadFade : MonoBehaviour 
{
    /// <summary>
    /// Static, so a running DoFade sees only the values from the most recent FadeAndLoadLevel call.
    /// </summary>
    public static string loadFadeLevel;
    public static float loadFadeLength;
    /// <summary>
    /// When true the texture was generated by the Color overload, and DoFade destroys it at the
    /// end.
    /// </summary>
    public static bool loadFadeIsColor;								//is fade object texture or just color

    private GameStatus gameStatus;
	private LevelStatus levelStatus;
    private GUITexture progressBarGUI;
    private Rect originalPixelRect;
    private float time;
    /// <summary>
    /// A value of -1 hides the loading label in OnGUI; 0 to 100 shows load progress.
    /// </summary>
    private int percents = -1;

    //**********GUI***********
    private float guiMult = 1;
    private GUISkin guiSkin;
    private Color guiColor;
    /// <summary>
    /// Inserted between "Loading" and the percentage in the label.
    /// </summary>
    private string loadText = " ";
    private string loadingTextGuiStyle;

    public static void FadeAndLoadLevel(string level, Texture2D fadeTexture, float fadeLength)
    {
        // A null texture falls back to a plain black fade through the Color overload.
        if (fadeTexture == null)
        {
            FadeAndLoadLevel(level, Color.black, fadeLength);
            return;
        }

        GameObject fadeObj = new GameObject("Fade");
        fadeObj.AddComponent<LevelLoadFade>();
        fadeObj.AddComponent<GUITexture>();
        // GUITexture positions are viewport-relative, so 0.5,0.5 centres it, and the large z draws
        // it above GUI elements with lower z.
        fadeObj.transform.position = new Vector3(0.5F, 0.5F, 1000);
        fadeObj.guiTexture.texture = fadeTexture;
        LevelLoadFade.loadFadeLevel = level;
        LevelLoadFade.loadFadeLength = fadeLength;
        LevelLoadFade.loadFadeIsColor = false;
        // The static method has no instance of its own, so DoFade is invoked on the newly added
        // component.
        fadeObj.GetComponent<LevelLoadFade>().SendMessage("DoFade");
    }

    public static void FadeAndLoadLevel(string level, Color color, float fadeLength)
    {
        // A 1x1 texture filled with the requested colour serves as the fade image.
        Texture2D tempFade = new Texture2D(1, 1);
        tempFade.SetPixel(0, 0, color);
        tempFade.Apply();
        GameObject fadeObj = new GameObject("Fade");
        fadeObj.AddComponent<LevelLoadFade>();
        fadeObj.AddComponent<GUITexture>();
        fadeObj.transform.position = new Vector3(0.5F, 0.5F, 1000);
        fadeObj.guiTexture.texture = tempFade;
        LevelLoadFade.loadFadeLevel = level;
        LevelLoadFade.loadFadeLength = fadeLength;
        LevelLoadFade.loadFadeIsColor = true;
        // Kept across the scene load because DoFade destroys it only after the fade-out, when
        // loadFadeIsColor is true.
        DontDestroyOnLoad(tempFade);
        fadeObj.GetComponent<LevelLoadFade>().SendMessage("DoFade");
    }

    public IEnumerator DoFade()
    {
        // The fade object has to survive the scene load, or the coroutine would stop before the
        // fade-out.
        DontDestroyOnLoad(this.gameObject);
        gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
        levelStatus = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
        // GUI settings come from the main menu when a GameStatus exists, otherwise from the
        // LevelStatus intro, so one of the two must be present in the scene.
        progressBarGUI = gameStatus != null ? gameStatus.mainMenu.progressBarGUI : levelStatus.intro.progressBarGUI;
        originalPixelRect = gameStatus != null ? gameStatus.mainMenu.originalPixelRect : levelStatus.intro.originalPixelRect;
        guiMult = gameStatus != null ? GameStatus.guiMult : levelStatus.intro.guiMult;
        guiSkin = gameStatus != null ? gameStatus.mainMenu.guiSkin : levelStatus.intro.introGuiSkin;
        guiColor = gameStatus != null ? gameStatus.mainMenu.guiColor : levelStatus.intro.introGuiColor;
        loadingTextGuiStyle = gameStatus != null ? gameStatus.mainMenu.loadingTextGuiStyle : levelStatus.intro.loadingTextGuiStyle;
        // Global flag raised for the whole fade; it is cleared only after the fade-out finishes.
        GameStatus.fade = true;

        // Index of the target scene in gameStatus.levels, or -1 if it is absent or there is no
        // GameStatus; with duplicates the last match wins.
        int level = -1;
        if (gameStatus != null)
        {
            for (int i = 0; i < gameStatus.levels.Length; i++)
                if (gameStatus.levels[i].level == loadFadeLevel)
                    level = i;
        }

        // Starts fully transparent so that FadeInOut(true) ramps alpha from 0 to 1.
        this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, 0);

        //fade texture
        yield return StartCoroutine(FadeInOut(true));        //start fade
        // Loading is held back for as long as an ad is shown.
        if (GameStatus.isAdShown)
            while (GameStatus.isAdShown)
                yield return null;


        //load level
        if (!Application.HasProLicense())
        {
            // A synchronous load reports no progress, so 0 only makes OnGUI show the plain
            // "Loading..." label.
            percents = 0;
            Application.LoadLevel(loadFadeLevel);
        }
        else
        {
            // Becomes " level " when an additive scene will follow, so the label reads "Loading
            // level 44%".
            loadText = level >= 0 && gameStatus.levels[level].additionalLevel != string.Empty ? " level " : " ";


            AsyncOperation op = Application.LoadLevelAsync(loadFadeLevel);
            while (!op.isDone)
            {
                // Example: progress 0.437 gives percents 44.
                percents = Mathf.RoundToInt(op.progress * 100);
                if (progressBarGUI != null)
                {
                    progressBarGUI.enabled = true;
                    // The bar's right edge moves across the stored rect: with xMin 100, width 400
                    // and progress 0.5 it ends at 300.
                    float progress = originalPixelRect.xMin + (op.progress * originalPixelRect.width);
                    Rect progressRect = progressBarGUI.pixelInset;
                    progressRect.xMax = progress;
                    progressBarGUI.pixelInset = progressRect;
                }
                yield return null;
            }
            if (progressBarGUI != null)
                progressBarGUI.enabled = false;
        }
        // Hides the loading label before the additive step and the fade-out.
        percents = -1;


        //load additional level
        if (level >= 0 && gameStatus.levels[level].additionalLevel != string.Empty)
        {
            // With no current quest (-1) and runFirstQuestOnStart set, quest 0 is used for the
            // saved-key lookup.
            int questIndex = GameStatus.currQuestIndex == -1 && gameStatus.levels[level].runFirstQuestOnStart ? 0 : GameStatus.currQuestIndex;
            // Outside arcade mode, a saved additive scene name overrides the level's default: the
            // resume key when resuming, otherwise a key built from level and quest index, e.g.
            // "2-0AddLevel".
            if(!gameStatus.arcadeMode && (!(gameStatus.resumeGame && gameStatus.resume) ? PlayerPrefs.HasKey(level + "-" + questIndex + "AddLevel") : PlayerPrefs.HasKey("resumeAddLevel")))
                GameStatus.addLevel = !(gameStatus.resumeGame && gameStatus.resume) ? PlayerPrefs.GetString(level + "-" + questIndex + "AddLevel", string.Empty) :
											PlayerPrefs.GetString("resumeAddLevel", string.Empty);
			else
				GameStatus.addLevel = gameStatus.levels[level].additionalLevel;
			// Additive loading is handed to GameStatus and awaited before the fade-out begins.
			yield return StartCoroutine(gameStatus.LoadLevelAdditive(GameStatus.addLevel));
        }

        yield return StartCoroutine(FadeInOut(false));        //end fade
        GameStatus.fade = false;
        Destroy(this.gameObject);

        // Destroy on the object is deferred to the end of the frame, so the texture is still
        // reachable here; only the generated colour texture is destroyed, never one the caller
        // passed in.
        if (loadFadeIsColor)
            Destroy(this.guiTexture.texture);
    }

    /// <summary>
    /// Ramps the GUITexture alpha over loadFadeLength seconds of scaled time, rising to 1 when fade
    /// is true and falling to 0 when false. Example: with a length of 2, after 0.5 s alpha is 0.25
    /// when fading in or 0.75 when fading out. If an ad is showing or time is paused, it jumps
    /// straight to the end alpha and stops, because deltaTime would stay zero. A length of 0 or
    /// less skips the loop and only sets the end alpha.
    /// </summary>
    public IEnumerator FadeInOut(bool fade)
    {
        time = 0;
        while (time < loadFadeLength)
        {
            if (GameStatus.isAdShown || Time.timeScale == 0)
            {
                this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, !fade ? 0 : 1);
                yield break;
            }

            time += Time.deltaTime;
            float a = !fade ? Mathf.InverseLerp(loadFadeLength, 0, time) : Mathf.InverseLerp(0, loadFadeLength, time);
            this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, a);
            yield return null;
        }

        this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, !fade ? 0 : 1);
    }

    public void OnGUI()
    {
        // Drawn only while percents is non-negative, which is during the load step of DoFade.
        if (percents >= 0)
        {
         	GUI.skin = guiSkin;
         	GUI.color = guiColor;
            // Scales the GUI by guiMult, so the label's rectangle is given in unscaled units: the
            // screen size divided by guiMult, and the bottom tenth of the screen.
            GUI.matrix = Matrix4x4.TRS(new Vector3(0,0,0), Quaternion.identity, Vector3.one * guiMult);
            GUI.Label(new Rect(0, Screen.height / guiMult * 0.9f, Screen.width / guiMult, Screen.height / guiMult * 0.1f),
                      !Application.HasProLicense() ? "Loading..." : "Loading" + loadText + percents.ToString() + "%", loadingTextGuiStyle);
        }
    }
}

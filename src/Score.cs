/*
 * Shows the score screen and moves on to the next level. Start unlocks the cursor and finds
 * GameStatus. Update waits for any key or touch, then starts loading the next level once. OnGUI
 * draws level statistics when the game has more than one level, followed by totals, all scaled by
 * guiMult.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Score")]
public class Score : MonoBehaviour 
{
	private GameStatus gameStatus;
	private bool isLoading;

	public virtual void Start()
	{
		Screen.lockCursor = false;
		gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
	}

	public virtual void Update()
	{
		// Input is ignored until fadeTime seconds into the scene, and isLoading makes the load
		// call happen only once.
		if (Input.anyKeyDown || Input.touchCount > 0) if (!isLoading && Time.timeSinceLevelLoad > gameStatus.mainMenu.fadeTime)
		{
			GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
			isLoading = true;
		}
	}

	public virtual void OnGUI()
	{
		if (!isLoading)
		{
			if (gameStatus.mainMenu.guiSkin != null) GUI.skin = gameStatus.mainMenu.guiSkin;	
			
			GUI.color = gameStatus.mainMenu.guiColor;
			// Scales all GUI by guiMult, so the layout sizes below divide screen sizes by it to
			// still cover the screen.
			GUI.matrix = Matrix4x4.TRS(new Vector3(0f, 0f, 0f), Quaternion.identity, Vector3.one * GameStatus.guiMult);
			
			// The area starts 5% down the screen and covers the remaining 95% of its height.
			GUILayout.BeginArea(new Rect(0, (Screen.height / GameStatus.guiMult) * 0.05f, Screen.width / GameStatus.guiMult, (Screen.height - Screen.height * 0.05f) / GameStatus.guiMult));
			GUILayout.BeginVertical();
			
			GUILayout.Label(gameStatus.levels.Length <= 1 ? gameStatus.mainMenu.gameTitle : GameStatus.currentLevelName, gameStatus.mainMenu.titlesGuiStyle);	
			GUILayout.FlexibleSpace();
			
			if (gameStatus.levels.Length > 1)
			{
				GUILayout.Label("Level score:", gameStatus.mainMenu.textGuiStyle);
				GUILayout.Space(20f);
				// Boss, enemy and item rows appear only when the level has any of them.
				if (GameStatus.bossesOnLevel > 0) GUILayout.Label("Bosses Killed: " + GameStatus.bossesKilled, gameStatus.mainMenu.textGuiStyle);
				if (GameStatus.enemiesOnLevel > 0) GUILayout.Label("Enemies Killed: " + GameStatus.enemiesKilled + " from " + GameStatus.enemiesOnLevel, gameStatus.mainMenu.textGuiStyle);
				if (GameStatus.itemsOnLevel > 0) GUILayout.Label("Items Found: " + GameStatus.itemsFound + " from " + GameStatus.itemsOnLevel, gameStatus.mainMenu.textGuiStyle);
				GUILayout.Label("Player Deaths: " + GameStatus.playerDeaths, gameStatus.mainMenu.textGuiStyle);
				GUILayout.Label("Level Time: " + TimeConverter(GameStatus.levelTime), gameStatus.mainMenu.textGuiStyle);
				GUILayout.Label("Level Score: " + GameStatus.levelScore, gameStatus.mainMenu.textGuiStyle);
				GUILayout.Space(40f);
			}
		
			// A single-level game shows only this block, labelled as game statistics.
			GUILayout.Label(gameStatus.levels.Length <= 1 ? "Game Statistics:" : "Totals:", gameStatus.mainMenu.textGuiStyle);	
			GUILayout.Space(20f);
			if (GameStatus.totalBossesKilled > 0) GUILayout.Label("Total Bosses Killed: " + GameStatus.totalBossesKilled, gameStatus.mainMenu.textGuiStyle);
			if (GameStatus.totalEnemies > 0) GUILayout.Label("Total Enemies Killed: " + GameStatus.totalEnemiesKilled + " from " + GameStatus.totalEnemies, gameStatus.mainMenu.textGuiStyle);
			if (GameStatus.totalItems > 0) GUILayout.Label("Total Items Found: " + GameStatus.totalItemsFound + " from " + GameStatus.totalItems, gameStatus.mainMenu.textGuiStyle);
			GUILayout.Label("Total Player Deaths: " + GameStatus.totalPlayerDeaths, gameStatus.mainMenu.textGuiStyle);
			GUILayout.Label("Total Game Time: " + TimeConverter(GameStatus.totalGameTime), gameStatus.mainMenu.textGuiStyle);
			GUILayout.Label("Total Score: " + GameStatus.totalScore, gameStatus.mainMenu.textGuiStyle);

			GUILayout.FlexibleSpace();
			
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}
	
	/// <summary>
	/// Formats seconds as hh:mm:ss with each part floored and zero-padded to two digits. For
	/// example, 3725 gives 1 hour, 125 % 60 = 5 seconds and 2 minutes, so "01:02:05". Hours of 100
	/// or more print in full.
	/// </summary>
	public virtual string TimeConverter(float sec)
	{
		float hours = Mathf.Floor(sec / 3600);
		float minutes = Mathf.Floor((sec % 3600) / 60);
		float seconds = Mathf.Floor((sec % 3600) % 60);
		
		return (hours >= 10 ? hours.ToString() : "0" + hours.ToString()) + ":" + (minutes >= 10 ? minutes.ToString() : "0" + minutes.ToString()) + ":" + (seconds >= 10 ? seconds.ToString() : "0" + seconds.ToString());
	}
}

/*
 * When a Player enters the trigger, loads the named scene additively unless it is already the
 * recorded addLevel, waits for that load, then destroys the section registered in
 * LevelStatus.addLevelToDestroy.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Level/Additional Level Loader")]
public class AdditionalLevel : MonoBehaviour {
	//Input name of scene in sceneSelector
	public string levelToLoad = string.Empty;

	public IEnumerator OnTriggerEnter(Collider col) {
		Player player = col.GetComponent<Player>();
		if(player == null) yield break;
		if(GameStatus.addLevel != levelToLoad) {
			GameStatus.addLevel = levelToLoad;
			yield return StartCoroutine(LevelStatus.gameStatus.LoadLevelAdditive(levelToLoad));
			//Destroy level previously assigned to destryoing.
			if(LevelStatus.addLevelToDestroy != null) Spawner.Destroy(LevelStatus.addLevelToDestroy);
		}
	}
}

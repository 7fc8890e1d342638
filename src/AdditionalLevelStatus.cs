/*
 * On start, registers levelToDestroy as the section the next additive load removes, then, if a
 * name is set, stores it as the current level name and has the pause menu show it.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Level/Additional Level Status")]
public class AdditionalLevelStatus : MonoBehaviour {
	//Input additiveLevel name to display, then place this script into the same root.
	public string levelNameToShow = string.Empty;
	//Object to destroy when first level has been loaded.
	public GameObject levelToDestroy = null;

	public IEnumerator Start() {
		// Yielding a bool only waits one frame; the comparison result does not hold the coroutine
		// until the field is null.
		yield return LevelStatus.addLevelToDestroy == null;
		if(levelToDestroy != null) LevelStatus.addLevelToDestroy = levelToDestroy;
		if(levelNameToShow != string.Empty) StartCoroutine(ShowLevelName());
	}

	public IEnumerator ShowLevelName() {
		// Likewise waits a single frame before the name is stored and shown.
		yield return Time.timeSinceLevelLoad > 0;
		GameStatus.currentLevelName = levelNameToShow;
		StartCoroutine(LevelStatus.pauseMenu.ShowLevelName());
	}
}

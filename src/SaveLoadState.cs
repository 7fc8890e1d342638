/*
 * Restores collected state for one object. Start waits one frame, builds its PlayerPrefs key and
 * destroys the object if saved data marks it as already used. OnDisable queues the object's keys,
 * once Start has built them, in GameStatus lists. ResetState deletes every key this object could have written.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Save Load State")]
public class SaveLoadState : MonoBehaviour 
{
	private string objectName;
	
	public virtual IEnumerator Start()
	{
		yield return Time.timeSinceLevelLoad > 0;
		
		// In campaign mode the level index is prefixed, so "Ammo" on level 2 uses the key "2Ammo";
		// arcade mode uses the bare name.
		objectName = !LevelStatus.gameStatus.arcadeMode ? GameStatus.currLevelIndex + name : name;
		LevelStatus.gameStatus.pickups.Add(name);
		
		// The counter key must equal newGameCounter, so values saved before a new game began are
		// ignored.
		if (PlayerPrefs.HasKey(objectName) && PlayerPrefs.GetInt("counter" + objectName) == LevelStatus.gameStatus.newGameCounter)
			if (!LevelStatus.gameStatus.arcadeMode ? PlayerPrefs.GetInt(objectName) <= LevelStatus.gameStatus.completedQuestsCounter : PlayerPrefs.GetInt(objectName) < GameStatus.currLevelIndex)
				Spawner.Destroy(gameObject);
	}

	public virtual void OnDisable()
	{
		if (objectName == null) return;
		LevelStatus.gameStatus.counterStates.Add("counter" + objectName);
		LevelStatus.gameStatus.saveStates.Add(objectName);
	}
	
	public virtual void ResetState()
	{
		if (LevelStatus.gameStatus.arcadeMode)
		{
			if (PlayerPrefs.HasKey("counter" + name)) PlayerPrefs.DeleteKey("counter" + name);
			if (PlayerPrefs.HasKey(name)) PlayerPrefs.DeleteKey(name);
		}
		else
		{
			for (int i = 0; i < LevelStatus.gameStatus.levels.Length; i++)
			{
				if (PlayerPrefs.HasKey("counter" + i + name)) PlayerPrefs.DeleteKey("counter" + i + name);
				if (PlayerPrefs.HasKey(i + name)) PlayerPrefs.DeleteKey(i + name);
			}
		}
	}
}

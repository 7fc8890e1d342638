/*
 * Switches level objects on and off to match the current quest. Update polls
 * GameStatus.currQuestIndex each frame and calls HideShowObjects once per change, ignoring -1.
 * HideShowObjects activates and then deactivates that quest's lists, and also applies the endless
 * lists in endless mode. questObjects needs an entry for every quest index used.
 */
using UnityEngine;

[System.Serializable]
public class QuestObjects
{
	public GameObject[] objectsToActivate;
	public GameObject[] objectsToDeactivate;
}

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Quests and Level Objects")]
public class QuestsAndLevelObjects : MonoBehaviour 
{
	public QuestObjects[] questObjects = new QuestObjects[1];
	public GameObject[] endlessToActivate;
	public GameObject[] endlessToDeactivate;
	
	/// <summary>
	/// Starting at -1 makes the first valid quest index trigger HideShowObjects.
	/// </summary>
	private int currQuest = -1;

	public virtual void Update()
	{
		if (GameStatus.currQuestIndex != currQuest && GameStatus.currQuestIndex != -1)
		{
			currQuest = GameStatus.currQuestIndex;
			HideShowObjects();
		}
	}
	
	public virtual void HideShowObjects()
	{
		foreach (GameObject obj in questObjects[GameStatus.currQuestIndex].objectsToActivate) obj.SetActive(true);
		foreach (GameObject obj in questObjects[GameStatus.currQuestIndex].objectsToDeactivate) obj.SetActive(false);

		if (LevelStatus.gameStatus.endless)
		{
			if (endlessToActivate.Length != 0) foreach (GameObject obj in endlessToActivate) obj.SetActive(true);
			if (endlessToDeactivate.Length != 0) foreach (GameObject obj in endlessToDeactivate) obj.SetActive(false);
		}
	}
}

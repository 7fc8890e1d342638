/*
 * Holds serializable data for one quest: its level, its flags, its description and its timing.
 */
using UnityEngine;

[System.Serializable]
public class Quests
{
    public string level;
    public bool isMandatory;
    public bool activateNext;

    public string questDescription;

    public string questTask = string.Empty;
    public Texture questThumbnail;
    public float showTaskDelay = 6.0f;

    [HideInInspector]
    public QuestState questState = QuestState.NotActivated;
    [HideInInspector]
    public int number;
}

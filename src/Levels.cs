/*
 * Holds serializable data for one level: its scene name, an optional additional level, a
 * completion flag, menu text and images, and its quests.
 */
using UnityEngine;

[System.Serializable]
public class Levels
{
    public string level = "Level01";
    public string additionalLevel = string.Empty;
    public bool levelDone;

    public string levelDescription = "Tiberius Station";

    public string levelTask = string.Empty;
    public Texture levelThumbnail;
    public Texture2D loadFadeTexture;
    public Quests[] quests;
    public bool runFirstQuestOnStart;
}

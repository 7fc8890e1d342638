/*
 * Holds a quest's intro settings, which QuestStatus hands to the level's Intro: a movie or an
 * animated camera, its time, whether the player is hidden, and whether it plays when the quest starts.
 */
using UnityEngine;

[System.Serializable]
public class QuestIntro
{
	public IntroType introType = IntroType.NoIntro;
	public float introTime = 0.0f;						//seconds of the intro camera; 0 uses its animation's length
	public bool hidePlayer = true;
	public string iPhoneMoviePath = "QuestIntro.mp4";
	public bool introOnQuestStart = true;
	public Transform introCamera;
}

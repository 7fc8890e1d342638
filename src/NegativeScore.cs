/*
 * Holds LevelStatus's negative score rule: negative points (killed friends or citizens) add up in
 * GameStatus.negativeScore, and once they reach negativeScoreNeeded (below zero; zero turns the rule
 * off) the game is over with gameOverText. scoreInfoText is shown on each negative score.
 */
using UnityEngine;

[System.Serializable]
public class NegativeScore
{
	public int negativeScoreNeeded = 0;
	[System.NonSerialized] public int currNegativeScoreNeeded;	//the level's own value, kept when a quest sets another
	public string gameOverText = "Too many innocents killed";
	public string scoreInfoText = "Negative score";
}

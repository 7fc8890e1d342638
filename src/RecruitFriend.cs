/*
 * Lets the player recruit friends near him into a squad, up to recruits of them: a recruit follows
 * the player in formation and takes the squad commands of the pause menu. recruitDistance is the
 * follow distance of a friend that is not recruited.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Recruit Friend")]
public class RecruitFriend : MonoBehaviour
{
	public int recruits = 3;
	public float recruitDistance = 6;
	[HideInInspector] public bool activated = false;
	[System.NonSerialized] public List<FriendlyAI> recruitedFriends = new List<FriendlyAI>();
}

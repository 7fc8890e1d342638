/*
 * Lets the player recruit friends into a squad, up to recruits of them (a Trigger can change the
 * number): a friend joins when the player comes within recruitDistance of him. A recruit follows the
 * player at its offsetFromPlayer and takes the squad commands of the pause menu's recruits bar; the
 * menu's Dismiss gives him back recruitDistance as his follow distances. A friend the player is
 * already standing by (a dismissed one) joins again only after the player has left him and come back.
 * activated tells that a squad has been formed.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RecruitFriend : MonoBehaviour
{
	public int recruits = 3;											//how many friends may follow the player
	public float recruitDistance = 6;									//friends closer than this join the squad
	[HideInInspector] public bool activated = false;					//a squad has been formed
	[System.NonSerialized] public List<FriendlyAI> recruitedFriends = new List<FriendlyAI>();
	
	private List<FriendlyAI> nearFriends = new List<FriendlyAI>();		//friends within recruitDistance at the last check
	
	public virtual void Update()
	{
		List<FriendlyAI> near = new List<FriendlyAI>();
		
		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
		foreach (GameObject go in friends)
		{
			FriendlyAI friend = go.transform.root.GetComponent<FriendlyAI>();
			if (friend == null || !friend.enabled || near.Contains(friend))
				continue;
			if (Vector3.Distance(friend.transform.position, transform.position) < recruitDistance)
			{
				near.Add(friend);
				if (!friend.isRecruit && !nearFriends.Contains(friend) && Recruited() < recruits)
				{
					friend.isRecruit = true;
					recruitedFriends.Add(friend);
					activated = true;
				}
			}
		}
		
		nearFriends = near;
	}
	
	//number of living recruits; killed ones stay in the list as empty places
	
	int Recruited()
	{
		int count = 0;
		foreach (FriendlyAI friend in recruitedFriends)
			if (friend != null)
				count++;
		return count;
	}
}

/*
 * A trigger that acts when a following FriendlyAI with the expected lost-distance enters it. It
 * lifts the citizen, sends it to a new waypoint group, tightens its follow distances and awards
 * score to the player.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Misc/Save Citizen")]
public class SaveCitizen : MonoBehaviour
{
    public float requiredPlayerLostDist = 20;
    public float newPlayerLostDist = 3;
    public float newMinDistToPlayer = 2.5f;
    public float newMaxDistToPlayer = 3;
    public string newWaypointsName = "Shared";
    public int saveScore = 250;
    private CharacterController c;
    private FriendlyAI friend;

    public void OnTriggerEnter(Collider col)
    {
        friend = col.gameObject.GetComponent<FriendlyAI>();
        // Matching requiredPlayerLostDist makes this fire once per citizen, because the value is
        // changed to newPlayerLostDist below, unless the two are equal.
        if (friend != null && friend.playerDetected && friend.playerLostDistance == requiredPlayerLostDist)
        {
            c = friend.GetComponent<CharacterController>();
            // The controller is turned off so the position can be set directly, and
            // EnableController turns it back on one second later.
            c.detectCollisions = false;
            c.enabled = false;
            friend.transform.position = friend.transform.position + Vector3.up * 2 + transform.up * 2;
            StartCoroutine(EnableController(c));

            friend.waypointsGroupName = newWaypointsName;
            friend.NextWaypoint();

            friend.playerLostDistance = newPlayerLostDist;
            friend.minDistanceToPlayer = newMinDistToPlayer;
            friend.maxDistanceToPlayer = newMaxDistToPlayer;

            LevelStatus.player.InfoText("Citizen saved, money + " + saveScore);
            LevelStatus.player.levelStateMachine.LevelScore(saveScore, false);
        }
    }

    public IEnumerator EnableController(CharacterController c)
    {
        yield return new WaitForSeconds(1);
        c.enabled = true;
        c.detectCollisions = true;
    }
}

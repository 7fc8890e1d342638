// Stands in for the game's script on the third-party A* path finder: it answers a TargetPosition
// request on its own object with Path (the path's points, from its position to the target) and
// CurrentWaypoint (the next of them). Like the engine stand-in's NavMeshAgent, the path is straight.
using UnityEngine;

public class Pathnav : MonoBehaviour
{
	public void TargetPosition(Vector3 target)
	{
		SendMessage("Path", new Vector3[] { transform.position, target }, SendMessageOptions.DontRequireReceiver);
		SendMessage("CurrentWaypoint", target, SendMessageOptions.DontRequireReceiver);
	}
}

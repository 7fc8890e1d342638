// Stands in for the auto waypoint script of Unity's FPS tutorial, with the game's waypoint groups and
// pauseTime: every waypoint of the scene is in waypoints, each is connected to the waypoints of its group
// that it can see, and FindClosest finds the closest waypoint of a group.
using UnityEngine;
using System.Collections.Generic;

public class AutoWayPoint : MonoBehaviour
{
	public static List<AutoWayPoint> waypoints = new List<AutoWayPoint>();

	public string groupName = "Shared";
	public float pauseTime = 10.0f;
	[System.NonSerialized] public List<AutoWayPoint> connected = new List<AutoWayPoint>();

	public static AutoWayPoint FindClosest(Vector3 pos, string groupName)
	{
		AutoWayPoint closest = null;
		float closestDistance = Mathf.Infinity;
		foreach (AutoWayPoint cur in waypoints)
		{
			if (cur == null || cur.groupName != groupName)
				continue;
			float distance = Vector3.Distance(cur.transform.position, pos);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closest = cur;
			}
		}
		return closest;
	}

	public virtual void Awake()
	{
		waypoints.Add(this);
		RebuildWaypointList();
	}

	public virtual void OnDestroy()
	{
		waypoints.Remove(this);
		RebuildWaypointList();
	}

	static void RebuildWaypointList()
	{
		foreach (AutoWayPoint point in waypoints)
			point.RecalculateConnectedWaypoints();
	}

	void RecalculateConnectedWaypoints()
	{
		connected = new List<AutoWayPoint>();
		foreach (AutoWayPoint other in waypoints)
			if (other != this && other.groupName == groupName && !Physics.Linecast(transform.position, other.transform.position))
				connected.Add(other);
	}
}

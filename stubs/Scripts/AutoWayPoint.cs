// Stands in for the auto waypoint script of Unity's FPS tutorial, with the game's waypoint groups and
// pauseTime: every waypoint of the scene is in waypoints, each knows the waypoints connected to it,
// and FindClosest finds the closest waypoint of a group.
using UnityEngine;
using System.Collections.Generic;

public class AutoWayPoint : MonoBehaviour
{
	public static List<AutoWayPoint> waypoints = new List<AutoWayPoint>();

	public float pauseTime = 10.0f;
	[System.NonSerialized] public List<AutoWayPoint> connected = new List<AutoWayPoint>();

	public static AutoWayPoint FindClosest(Vector3 pos, string groupName)
	{
		return null;
	}
}

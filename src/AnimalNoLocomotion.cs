/*
 * AnimalAI's settings for an animal moved by plain animations instead of the locomotion system: those
 * of AINoLocomotion, with its standing, walk and run animations.
 */
using UnityEngine;

[System.Serializable]
public class AnimalNoLocomotion : AINoLocomotion
{
	public AnimationClip standingAnim;
	public AnimationClip walkAnim;
	public AnimationClip runAnim;
}

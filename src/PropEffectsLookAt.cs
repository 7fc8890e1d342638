/*
 * Turns the object to face the current camera every frame, pausing Update while it is not visible.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Prop Effects Look At")]
public class PropEffectsLookAt : MonoBehaviour 
{
	private Transform t;

	public void Start () 
	{
		t = transform;
	}
	
	public void Update () 
	{
		t.LookAt(LevelStatus.currCamera);
	}
	
	public void OnBecameVisible () 
	{
		this.enabled = true;
	}
	
	public void OnBecameInvisible () 
	{
		this.enabled = false;
	}
}

/*
 * Spins the object on each enabled axis at its own degrees-per-second rate, running only while a
 * renderer reports it visible.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Object Rotator")]
public class ObjectRotator : MonoBehaviour 
{
	public bool rotateAroundX;
	public float speedX = 45;
	public bool rotateAroundY = true;
	public float speedY = 45;
	public bool rotateAroundZ;
	public float speedZ = 45;
	
	private Transform t;

	public void Start () 
	{
		t = transform;
	}
	
	public void Update () 
	{		
		if(rotateAroundX)
			t.Rotate(speedX * Time.deltaTime, 0, 0);
		if(rotateAroundY)
			t.Rotate(0, speedY * Time.deltaTime, 0);
		if(rotateAroundZ)
			t.Rotate(0, 0, speedZ * Time.deltaTime);
	}
	
	/// <summary>
	/// These visibility callbacks need a Renderer on this object; they switch Update back on when
	/// it is seen.
	/// </summary>
	public void OnBecameVisible () 
	{
		this.enabled = true;
	}
	
	public void OnBecameInvisible () 
	{
		this.enabled = false;
	}
}

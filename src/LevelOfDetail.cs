/*
 * Shows or hides an object's renderer, along with its collider when one is cached, according to
 * whether the current camera is within activeDistance, and re-checks on a repeating timer while
 * the component is enabled.
 */
using UnityEngine;

using System.Collections;

[AddComponentMenu("Shooter Engine/Misc/LevelOfDetail")]
public class LevelOfDetail : MonoBehaviour 
{
	public float activeDistance = 100;
	public float updateInterval = 1;
	public bool checkOnEnable;

	public Transform thisTransform;
	public Renderer thisRenderer;
	public Collider thisCollider;

	public void Awake()
	{
		// A collider is looked up only when no transform was assigned and the object has no
		// rigidbody.
		if(thisTransform == null)
		{
			thisTransform = transform;

			if(thisCollider == null && rigidbody == null)
				thisCollider = gameObject.GetComponent<Collider>();
		}
		if(thisRenderer == null)
			thisRenderer = gameObject.GetComponent<Renderer>();
	}
	
	public void OnEnable ()
	{
		if(checkOnEnable)
			StartCoroutine(CheckOnEnable());
		else
		{
			// Without checkOnEnable the object starts hidden until the first timed check runs.
			thisRenderer.enabled = false;
			if(thisCollider != null)
				thisCollider.enabled = false;
		}

		// A random first delay spreads the checks from many objects across the interval.
		float time = Random.Range(0, updateInterval);
		InvokeRepeating("CheckLOD", time, updateInterval);
	}
	
	public IEnumerator CheckOnEnable ()
	{
		// Waits for a camera to exist and for level loading to finish before running the immediate
		// check.
		while(LevelStatus.currCamera == null)
			yield return LevelStatus.currCamera != null;
		while(Application.isLoadingLevel)
			yield return !Application.isLoadingLevel;
		
		CheckLOD();
	}

	public void CheckLOD ()
	{
		if(LevelStatus.currCamera == null)
			return;
		//check distance
		bool inRange = Vector3.Distance(thisTransform.position, LevelStatus.currCamera.position) < activeDistance;
		thisRenderer.enabled = inRange;
		if(thisCollider != null)
			thisCollider.enabled = inRange;
	}

	public void OnDisable ()
	{
		CancelInvoke(); 
	}
	
	public void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.gray;
		Gizmos.DrawWireSphere(transform.position, activeDistance);	
	}
}

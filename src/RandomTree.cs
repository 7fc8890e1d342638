/*
 * Gives a tree a random yaw, uniform scale and material once in Awake, and can optionally toggle
 * its renderer and collider by camera distance on a repeating timer.
 */
using UnityEngine;


[AddComponentMenu("Shooter Engine/Misc/Tree")]
public class RandomTree : MonoBehaviour 
{
	public float minScale = 1;
	public float maxScale = 2;
	public Material[] materials;
	public bool checkDistance;
	public float activeDistance = 100;
	public float updateInterval = 1;
	public Transform treeTransform;
	public Renderer treeRenderer;
	public Collider treeCollider;

	public void Awake () 
	{
		treeTransform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360, Vector3.up);
		// Multiplies the existing scale: for example, (1,1,1) with a roll of 1.5 becomes
		// (1.5,1.5,1.5).
		treeTransform.localScale = treeTransform.localScale * UnityEngine.Random.Range(minScale, maxScale);
		
		if(materials.Length != 0)
			treeRenderer.material = materials[UnityEngine.Random.Range(0, materials.Length)];
	}

	public void OnEnable ()
	{
		if (checkDistance)
		{
			treeRenderer.enabled = false;
			if(treeCollider != null)
				treeCollider.enabled = false;
			
			// The tree stays hidden until the first check, and a random start delay staggers
			// checks across trees.
			float time = Random.Range(0, updateInterval);
			InvokeRepeating("CheckLOD", time, updateInterval);
		}
	}
	
	public void CheckLOD ()
	{
		if(LevelStatus.currCamera == null)
			return;
		bool inRange = Vector3.Distance(treeTransform.position, LevelStatus.currCamera.position) < activeDistance;
		treeRenderer.enabled = inRange;
		if(treeCollider != null)
			treeCollider.enabled = inRange;
	}

	public void OnDisable ()
	{
		// Cancels only when OnEnable started the timer.
		if (checkDistance)
			CancelInvoke();
	}
}

/*
 * Spawns one randomly chosen pickup from dropPrefab when enabled as a ragdoll or when Detonate is
 * received, if a random roll passes the clamped probability, after delay seconds.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Level/Droppable")]
public class Droppable : MonoBehaviour {
	public bool isRagdoll = true;
	public DroppableMover[] dropPrefab;
	public float probability = 1.0f;
	public float initialOffsetY = 1.5f;
	public float delay = 3.0f;

	public void OnEnable() {
		if(isRagdoll) StartCoroutine(Drop());
	}

	public void Detonate() {
		StartCoroutine(Drop());
	}

	public IEnumerator Drop() {
		//Don't spawn anything if there is no drop set
		if(dropPrefab.Length != 0 && UnityEngine.Random.value <= Mathf.Clamp01(probability)) {
			if(delay > 0) yield return new WaitForSeconds(delay);
			Vector3 dir = UnityEngine.Random.onUnitSphere;
			// Folding y keeps the direction in the upper hemisphere; the pickup starts
			// initialOffsetY above the object in local space, nudged 0.5 units along it, and
			// bounces with strength 0.2 to 1.2.
			if(dir.y < 0) dir.y = -dir.y;
			Vector3 pos = transform.TransformPoint(Vector3.up * initialOffsetY) + dir * 0.5f;
			DroppableMover pickup = null;
			pickup = Spawner.Spawn(dropPrefab[UnityEngine.Random.Range(0, dropPrefab.Length)].gameObject, pos, Quaternion.identity).GetComponent<DroppableMover>();
			pickup.Bounce(dir * (UnityEngine.Random.value + 0.2f));
		}
	}
}

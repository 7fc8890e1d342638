/*
 * Multiplies the legacy particle emitter's sizes and all its velocities by one factor at start, so
 * a single effect can be shown larger or smaller with matching motion.
 */
using UnityEngine;

[System.Serializable]
public class ParticleScale : MonoBehaviour
{
	public float particleScale = 1;
	/// <summary>
	/// Runs once per instance, so each value is scaled once: factor 2 turns maxSize 1 into 2.
	/// </summary>
	public virtual void  Start (){
	particleEmitter.minSize = particleEmitter.minSize * particleScale;
	particleEmitter.maxSize = particleEmitter.maxSize * particleScale;
	particleEmitter.worldVelocity = particleEmitter.worldVelocity * particleScale;
	particleEmitter.localVelocity = particleEmitter.localVelocity * particleScale;
	particleEmitter.rndVelocity = particleEmitter.rndVelocity * particleScale;
	particleEmitter.angularVelocity = particleEmitter.angularVelocity * particleScale;
	particleEmitter.rndAngularVelocity = particleEmitter.rndAngularVelocity * particleScale;
	}
}

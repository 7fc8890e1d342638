using UnityEngine;
[System.Serializable]

[AddComponentMenu("Shooter Engine/Misc/Water Interactions")]

public class WaterInteractions  : MonoBehaviour {
	// Is water effect enabled?
	public bool on = false;
	
	// Particle emitter containers
	public Transform movementContainer;
	public Transform standingContainer;
	
	// Jump particle
	public GameObject jumpParticle;
	
	// Water immpact depth
	public float jumpImpactDepth = 0.4f;
	// Water immpact Velocity
	public float jumpImpactSpeed = 0.4f;
	
	// Impact sound
	public AudioClip waterImpactSound;
	// Jumping sound
	public AudioClip waterJumpingSound;
	
	// Animation blending speed
	public float fadeSpeed = 0.6f;
	
	// What water layers to use?
	public LayerMask waterLayers;
	// Controller water surface raycast offset
	public float charWaterlineOffset = -0.2f;
	
	/* Enable some more interactions than just surface standing/moving on rigidbodies */
	public bool advanced = false;
	public float objAboveWaterPart = 0.2f;
	public float waterGravity = 0.2f;
	public float waterDrag = 0.6f;
	public float waterAngularDrag = 0.15f;
	public bool noWaves = true;
	
	// World space position of the raycast
	[HideInInspector]
	public Vector3 raycastPos = Vector3.zero;
	// State flags
	[HideInInspector]
	public bool inWater = false;
	[HideInInspector]
	public bool underWater = false;
	[HideInInspector]
	public float waterDepth = 0;
	
	// Movement particle emitters array
	private ParticleEmitter[] movementEmitters;
	// Standing particle emitters array
	private ParticleEmitter[] standingEmitters;
	// Current emitter active
	private bool emitMovement = false;
	private bool emitStand = false;
	
	// Water Raycast above player
	private	RaycastHit hitAbove;
	// Water Raycast below player
	private	RaycastHit hitBelow;
	
	// Components
	private	CharacterController controller;
	private CharacterMotor cm;
	private Player player;
	private Transform tr;
	private Collider col;
	private Rigidbody[] rbs;
	
	// Player volume level
	private AudioSource movementAudio;
	
	// Character water surface collision height
	private	float characterHeight;
	// Character water surface collision height offset
	private	float characterOffset;
	private	bool grounded = false;
	private	bool jumped = false;
	private	bool emittedHit = false;
	private	float jumpTimer = 0;
	private bool adv = false;
	
	private Vector3 lastPositon;
	private Vector3 currentPosition;
	
	public void Start () {

		tr = transform.root;
		
		controller = tr.GetComponent<CharacterController>();
		
		if (controller != null) {
			cm = tr.GetComponent<CharacterMotor>();
			player = tr.GetComponent<Player>();
		}
		else if (advanced) {
			col = GetComponent<Collider>();
			rbs = tr.GetComponentsInChildren<Rigidbody>();
		}
		
		// Setup controller's water/surface varibles height
		if (col != null) {
			// Make sure objAboveWaterPart is 0 if antigravity is off
			if (waterGravity <= 0)
				objAboveWaterPart = 0;
			
			// If we don't have a problem with objAboveWaterPart being too big
			if (col.bounds.size.y-(col.bounds.size.y * Mathf.Clamp01(objAboveWaterPart))  > 0.02f) {
				characterHeight = col.bounds.size.y-(col.bounds.size.y * Mathf.Clamp01(objAboveWaterPart));
				characterOffset = (col.bounds.size.y*0.5f)-(col.bounds.size.y * Mathf.Clamp01(objAboveWaterPart));
				
			}
			else {
				characterHeight = 0.02f;
				characterOffset = (col.bounds.size.y*0.5f)-(col.bounds.size.y-characterHeight);	
			}
		}
		
		// Collect all components
		movementEmitters = movementContainer.GetComponentsInChildren<ParticleEmitter>();
		standingEmitters = standingContainer.GetComponentsInChildren<ParticleEmitter>();
		movementAudio = movementContainer.audio;
		movementAudio.volume = 0;
		
		if (!advanced || (controller != null) ||
		(col == null) || (rbs.Length == 0)) {
			adv = false;
		}
		else if (advanced && (col != null) &&
		(rbs.Length != 0)) {
			adv = true;
		}
	}
	
	public void Update () {
		// Audio fading on movement
		
		// If we are moving in water
		if (emitMovement) {
			// Cap volume at 0.65
			if (movementAudio.volume < 0.65f) {
				// If audio isn't playing, play it
				if (!movementAudio.isPlaying)
					movementAudio.Play();
				// Increase volume
				movementAudio.volume += Time.deltaTime * fadeSpeed;
			}
			else {
				movementAudio.volume = 0.65f;
			}
		}
		// Else if we are not moving in water fade audio out
		else {
			if (movementAudio.isPlaying) {
				if (movementAudio.volume > 0)
					// Decrease volume
					movementAudio.volume -= Time.deltaTime * fadeSpeed * 2;
				else
					movementAudio.Pause();
			}
		}

		/* If component is enabled and the advanced option is off */
		if (on && !adv) {
			Interactions();
		}
		
	}
	
	public void FixedUpdate ()
	{
		// Check if physics calls are needed for this update
		if (on && adv) {
			Interactions();
		}	
	}
	
	public void OnTriggerEnter (Collider col) {
		if (!col.CompareTag("Water") || on)
			return;
		
		// Enable this component only if there is water in the scene
		on = GameStatus.enableWaterEffects;
		// If we are touching the water area make sure the flag is set accordingly
		inWater = on;
		
		
		if (on && LevelStatus.underwaterScript != null) {
			if ((controller != null ? !cm.grounded : rbs != null && rbs.Length > 0 && rbs[0] != null && rbs[0].velocity.magnitude >= jumpImpactSpeed)) {
				// Adjust water level
				Vector3 wLevel = this.transform.position;
				wLevel.y = col.transform.position.y;
				// Emit splash particles
				EmitJumpParticles(true, wLevel);
			}
		}
	}
	
	// Functions which handles all of the interaction details
	public void Interactions () {
		// Makes sure that the raycasts won't be casted in pause or if that type of collider is in water
		if((Time.deltaTime==0)||(Time.timeScale==0) || !tr.gameObject.activeSelf)
		{
			return;
		}
		/* RAYCAST CHECKS */
		// Get the velocity of the character
		float velMag = 0;
		
		/* CONTROLLER */
		// If controller is on
		if (controller != null) {
			// Define height of raycast - setting it each frame so it could be changed on the fly
			characterHeight = controller.height+charWaterlineOffset;
			characterOffset = (controller.height*0.5f)+controller.center.y+charWaterlineOffset;
			
			// Calculate position of the raycast
			raycastPos = tr.position + new Vector3(0,characterOffset,0);
			Debug.DrawRay(raycastPos, -Vector3.up * characterHeight, Color.red);
			
			// Get velocity
			velMag = controller.velocity.magnitude;
			// Check if not in air
			grounded = cm.grounded;
			// If we are jumping
			if (player != null)
				jumped = Input.GetButtonDown ("Jump") || ( player.fpsAnim  != null ? player.fpsAnim.fpsJumping.doJump : player.tpsAnim.tpsJumping.doJump );
			
		}
		/* OR */
		/* COLLIDER BASED CONTROLLER */
		// If collider controller is on
		else if (col != null) {
			// Move the raycast up by the offset height of the controller to align it with the controller's feet
			raycastPos = col.bounds.center + new Vector3(0,characterOffset,0);
			Debug.DrawRay(raycastPos, -Vector3.up * characterHeight, Color.red);
			
			if (col.attachedRigidbody != null) {
				// Get velocity
				velMag = col.attachedRigidbody.velocity.magnitude;
				// Define if object has greater velocity than part of the water impact filter
				grounded = velMag < jumpImpactSpeed;
				// Define that object is jumped if it is still moving
				jumped = !grounded;
			}
			else {
				lastPositon = currentPosition;
				currentPosition = new Vector3(tr.position.x,0,tr.position.z);
				Vector3 displace = (currentPosition - lastPositon).normalized;
				
				velMag = displace.magnitude;
			}
		}
		
		/* Figure out jumping state */
		if (grounded) {
			jumpTimer = 0;
			emittedHit = false;
		}
		else {
			jumpTimer += Time.deltaTime;
		}
		
		/* Is there a water area above or below the player? */
		if (GameStatus.enableWaterEffects && Physics.Raycast (raycastPos, Vector3.up, out hitAbove, Mathf.Infinity, waterLayers) && hitAbove.collider.CompareTag("Water")) {
			// Set the underwater state
			underWater = true;
			
			// Send the event info to UnderwaterEffects
			if (LevelStatus.underwaterScript != null) LevelStatus.underwaterScript.waterLevel = hitAbove.point.y;
			
			if (adv) {
				foreach (Rigidbody rb in rbs) {
					if (rb != null) {
						// Disable gravity
						rb.useGravity = false;
						if (waterDrag > 0)
							rb.drag = waterDrag;
						if (waterAngularDrag > 0)
							rb.angularDrag = waterAngularDrag;
						
						// Calculate antigravity level
						rb.AddForce(new Vector3(0,-waterGravity*rb.mass,0));
					}
				}
			}
			
			ChangeMovementState(false);
			ChangeStandingState(false);
			
			Debug.DrawRay(raycastPos, Vector3.up * hitAbove.distance, Color.blue);
		}
		else {
			// No water area above us
			underWater = false;
		}
		
		// Is there a water area below the player and are we under the water level?
		if (GameStatus.enableWaterEffects && Physics.Raycast (raycastPos, -Vector3.up, out hitBelow, characterHeight, waterLayers) && hitBelow.collider.CompareTag("Water")) {
			// Set the inWater state
			inWater = true;
			
			// Send the event info to UnderwaterEffects
			if (LevelStatus.underwaterScript != null) LevelStatus.underwaterScript.waterLevel = hitBelow.point.y;
			
			// Calculate the water depth
			waterDepth = characterHeight-hitBelow.distance;
				
			if (adv && underWater) {
				if ((noWaves && waterGravity > 0) || (!noWaves && waterGravity > 0 && hitBelow.distance >= 0.02f)) {
					foreach (Rigidbody rb in rbs) {
						if (rb != null) {
							// Disable gravity
							rb.useGravity = false;
							if (waterDrag > 0)
								rb.drag = waterDrag;
							if (waterAngularDrag > 0)
								rb.angularDrag = waterAngularDrag;
							Vector3 velocity = rb.velocity;
							velocity.y = 0;
							rb.velocity = velocity;
						}
					}
				}
				else if (noWaves && hitBelow.distance <= 0.02f) {
					foreach (Rigidbody rb in rbs) {
						if (rb != null) {
							// Enable gravity
							rb.useGravity = true;
							rb.drag = 0;
							rb.angularDrag = 0.05f;
						}
					}
					underWater = false;
				}
			}
			else {
				if (adv) {
					foreach (Rigidbody rb in rbs) {
						if (rb != null) {
							// Enable gravity
							rb.useGravity = true;
							rb.drag = 0;
							rb.angularDrag = 0.05f;
						}
					}
				}
				underWater = false;
			}

			Debug.DrawRay(raycastPos, -Vector3.up * hitBelow.distance, Color.cyan);
			
			/* If we are touching anything else than player on the water ground */
			if (!grounded) {
				
				// Execute emit only if object had been falling for a short period or is significantly deep in the water
				if ((controller != null ? waterDepth > jumpImpactDepth : col != null) && !emittedHit && jumpTimer > 0.5f) {
					emittedHit = true;
					
					// Emit water splash
					EmitJumpParticles(true, hitBelow.point);
					
					ChangeMovementState(false);
					ChangeStandingState(false);
				}
			}
			/* If the player intentionally jumped */
			else if (jumped) {
				// Emit the "Jumped" sound since the player forced jumping
				EmitJumpParticles(false, hitBelow.point);
				
				ChangeMovementState(false);
				ChangeStandingState(false);
			}
			/* Check walking/standing while jump animation shouldn't be played */
			else if (grounded) {
				// If walking move particle emitters to the movePos raycast position
				if (velMag > 0.2f) {
					movementContainer.position = hitBelow.point;
					Vector3 movePos = movementContainer.position;
					movePos.y += 0.01f;
					movementContainer.position = movePos;

					ChangeMovementState(true);
					ChangeStandingState(false);
				}
				// Else if standing
				else {
					standingContainer.position = hitBelow.point;
					Vector3 standPos = standingContainer.position;
					standPos.y += 0.01f;
					standingContainer.position = standPos;
					
					ChangeMovementState(false);
					ChangeStandingState(true);
				}
			}
		}
		/* No water under or above player */
		else if (!underWater) {
			// Turn off emitters
			ChangeMovementState(false);
			ChangeStandingState(false);
			
			// Clear settings
			if (underWater || inWater) {
				if (adv) {
					foreach (Rigidbody rb in rbs) {
						if (rb != null) {
							// Enable gravity
							rb.useGravity = true;
							rb.drag = 0;
							rb.angularDrag = 0.05f;
						}
					}
				}
				waterDepth = 0;
				inWater = false;
				underWater = false;
			}
			
			on = false;
		}
	}
	
	// Splash particles for jumping over the water and for falling down in water
	public void EmitJumpParticles (bool impact, Vector3 splashPos) {
		// Improve position accuracy
		splashPos.y += 0.01f;
		
		GameObject drop = Spawner.Spawn(jumpParticle,splashPos,Quaternion.identity);
		
		// Play sound
		if (drop.audio != null) {
			if (impact)
				drop.audio.PlayOneShot(waterImpactSound,0.5f * AudioListener.volume);
			else
				drop.audio.PlayOneShot(waterJumpingSound,1 * AudioListener.volume);
		}
		
		ParticleEmitter emitter = null;
		for(int i = 0; i < drop.transform.childCount; i++)
		{
			emitter = drop.transform.GetChild(i).GetComponent<ParticleEmitter>();
			if(emitter == null)
			{
				continue;
			}
			// Disable automatic emit
			emitter.emit = false;
			// Manually emit
			emitter.Emit();
		}
		
		// Destroy the decal after the delay time
		TimedObjectDestructor timer = drop.AddComponent<TimedObjectDestructor>();
		timer.timeOut = 2;
	}
	
	// Functions for emitting particles based on player movement/standing state
	public void ChangeMovementState(bool emit) {
		// Check if it's already set
		if (emit == emitMovement)
			return;
		
		// Set new emitter state
		emitMovement = emit;
		
		// Change emitters states
		for (int i = 0; i<movementEmitters.Length; i++) {
			movementEmitters[i].emit = emit;
		}
	}
	
	public void ChangeStandingState(bool emit) {
		// Check if it's already set
		if (emit == emitStand)
			return;
		
		// Set new emitter state
		emitStand = emit;
		
		// Change emitters states
		for (int i = 0; i<standingEmitters.Length; i++) {
			standingEmitters[i].emit = emit;
		}
	}
	
	// Make sure that emitters are turned off
	public void OnDisable() {
		if ((movementEmitters == null) && (standingEmitters == null))
			return;
		
		int i;
		
		// Change emitters states
		for (i = 0; i<movementEmitters.Length; i++) {
			if(movementEmitters[i]!=null)
				movementEmitters[i].emit = false;
		}
		// Change emitters states
		for (i = 0; i<standingEmitters.Length; i++) {
			if(standingEmitters[i]!=null)
				standingEmitters[i].emit = false;
		}
	}
	
	public void OnDestroy() {
		if ((movementEmitters == null) && (standingEmitters == null))
			return;
		
		int i;
		
		// Change emitters states
		for (i = 0; i<movementEmitters.Length; i++) {
			if(movementEmitters[i]!=null)
				movementEmitters[i].emit = false;
		}
		// Change emitters states
		for (i = 0; i<standingEmitters.Length; i++) {
			if(standingEmitters[i]!=null)
				standingEmitters[i].emit = false;
		}
		
		// Destroy the container after the delay time
		if (movementContainer != null) {
			TimedObjectDestructor timer = movementContainer.gameObject.AddComponent<TimedObjectDestructor>();
			timer.timeOut = 2;
		}
		if (standingContainer != null) {
			TimedObjectDestructor timer2 = standingContainer.gameObject.AddComponent<TimedObjectDestructor>();
			timer2.timeOut = 2;
		}
	}
}

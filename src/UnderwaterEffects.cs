using UnityEngine;
[System.Serializable]

[AddComponentMenu("Shooter Engine/Misc/Underwater Effects")]

public class UnderwaterEffects : MonoBehaviour {
	// Level of water for comparison
	public float waterLevel;
	
	// Unserwater filters
	public string[] underwaterEffects = new string[] {"BlurEffect","TwirlEffect"};
	
	// Underwater post process surface mesh/quad
	public Renderer underwaterSurface;

	// Underwater audio
	public AudioClip uAudio;
	
	// Color of underwater fog
	public Color uColor = new Color(1f,1f,1f,1f);
	
	// Fog density
	public float uDensity = 0.05f;
	
	// Disable any available effects for underwater view for better performance
	public string[] disableEffects;
	
	// Water surface mesh/quad
	public Renderer waterSurface;
	
	// Out of water audio
	public AudioClip aAudio;
	
	// GameObject which holds the audio clips for above-water state
	public GameObject aAudioObject;
	
	// Current state
	[HideInInspector]
	public bool belowWater = true;
	
	// Initial default fog density and color
	private Color aColor= new Color(1f,1f,1f,1f);
	private float aDensity=0.008f;
	private FogMode aMode;
	// Offset amount
	private float offset;
	// Water surface transform scaler
	private Transform waterTransform;
	// Current camera
	private Transform currCamera;
	// Camera audio source component
	private AudioSource currAudio;
	// Effects and filters
	private MonoBehaviour uEffect,dEffect;
	// Child cameras
	private Camera[] cams;
	
	public void Start() {
		currCamera = LevelStatus.currCamera;
		currAudio = currCamera.GetComponent<AudioSource>();
		cams = currCamera.GetComponentsInChildren<Camera>(true);
		
		// Calculate the offset if water plane
		if (waterSurface != null) {
			waterTransform = waterSurface.transform;
			// Difference in m between water level and water plane
			offset = waterLevel-waterTransform.position.y;
			// Add it to the current posiiton
			waterLevel = waterTransform.position.y + offset;
		}
		
		// Send data to set initial sound of both and underwater/above water sound
		belowWater = waterLevel < currCamera.position.y;
		
		aDensity = RenderSettings.fogDensity;
		aColor = RenderSettings.fogColor;
		aMode = RenderSettings.fogMode;
	}
	
	public void Update(){
	
		/* Going up from under the surface */
	
		// If under water
		if ( belowWater ){
			
			//  Check if above ground now
			if ( currCamera.position.y > waterLevel ) {
				
				/* AUDIO */
				if (currAudio != null && aAudio != null) {
					currAudio.clip = aAudio;
					currAudio.loop = true;
					currAudio.Play();
				}
				else if (currAudio != null){
					currAudio.Stop();
				}
				
				/* AUDIO GAMEOBJECT SET TO NULL FOR OPTIMIZATIONS */
				if (aAudioObject != null)
					aAudioObject.SetActive(true);
				
				/* FOG */
				// Restore fog settings
				RenderSettings.fogMode = aMode;
				RenderSettings.fogDensity = aDensity;
				RenderSettings.fogColor = LevelStatus.skySystem != null ? LevelStatus.skySystem.currentFogColor : aColor;
			
				/* ENABLE/DISABLE FILTERS/EFFECTS FOR OPTIMIZATIONS */
				
				// Disable the underwater view filter(s)
				foreach (Camera cam in cams)
				{
					if (underwaterEffects.Length != 0)
					{
						foreach (string c in underwaterEffects) {
							uEffect = cam.GetComponent(c) as MonoBehaviour;
							if (uEffect != null) {
								uEffect.enabled = false;
							}
						}
					}
							
					// Loop through all disabled effects
					if (disableEffects.Length != 0) {
						foreach (string e in disableEffects) {
							dEffect = cam.GetComponent(e) as MonoBehaviour;
							if (dEffect != null) {
								// Enable whatever effect got disabled initially
								dEffect.enabled = GameStatus.enableEffects;
							}
						
						}
					}
				}
				
				// CHANGE SURFACES IF AVAILABLE
				if ((waterSurface != null) && (underwaterSurface != null)) {
					waterSurface.enabled = true;
					underwaterSurface.enabled = false;
				}
				// Player is above water
				belowWater = false;
			}
			
		}
		
		/* Going down to under the surface */
		
		// If above water
		if (!belowWater) {
			// Check if getting under water
			if (currCamera.position.y < waterLevel) {
				
				/* AUDIO */
				if (currAudio != null && uAudio != null) {
					currAudio.clip = uAudio;
					currAudio.loop = true;
					currAudio.Play();
				}
				else if (currAudio != null) {
					currAudio.Stop();
				}
				
				/* AUDIO GAMEOBJECT SET TO NULL FOR OPTIMIZATIONS */
				if (aAudioObject != null)
					aAudioObject.SetActive(false);
				
				/* FOG */
				RenderSettings.fogMode = FogMode.ExponentialSquared;
				RenderSettings.fogDensity = uDensity;
				RenderSettings.fogColor = LevelStatus.skySystem != null ? LevelStatus.skySystem.currentAmbientLight * uColor : uColor;
				
				/* ENABLE/DISABLE FILTERS/EFFECTS FOR OPTIMIZATIONS */
				
				// Enable the underwater view filter(s)
				foreach (Camera cam in cams)
				{
					
					if (underwaterEffects.Length != 0)
					{
						foreach (string c in underwaterEffects) {
							uEffect = cam.GetComponent(c) as MonoBehaviour;
							if (uEffect != null) {
								uEffect.enabled = GameStatus.enableEffects;
							}
						}
					}
					
					
					// Loop through all disabled effects
					if (disableEffects.Length != 0) {
						foreach (string e in disableEffects) {
							dEffect = cam.GetComponent(e) as MonoBehaviour;
							if (dEffect != null) {
								// Disable whatever effect got disabled initially
								dEffect.enabled = false;
							}
						
						}
					}
				}
				
				// CHANGE SURFACES IF AVAILABLE
				if ((waterSurface != null) && (underwaterSurface != null)) {
					waterSurface.enabled = false;
					underwaterSurface.enabled = true;
				}
				
				// Player is underwater
				belowWater = true;
			}
		}
	}
	
	// Script has to have this function called after the camera has been switched
	public void SwitchCamera (Transform newCamera) {
		if (currAudio != null)
			currAudio.Stop();
		// Update camera
		currCamera = newCamera;
		// Find camera AudioSource
		currAudio = newCamera.GetComponent<AudioSource>();
		// Find all camera components - used if any effects or filters are active
		cams = newCamera.GetComponentsInChildren<Camera>(true);
		
		// Send data to set initial sound of both and underwater/above water sound
		belowWater = waterLevel < currCamera.position.y;
	}
}

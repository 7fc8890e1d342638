/*
 * Runs a day–night cycle on a skydome. time goes from 0 to 1 over dayInterval seconds. Each frame
 * it turns the sun and moon lights, spins the cloud mesh and blends two sky textures chosen by the
 * quarter of the day. From sampled textures it also sets ambient light, fog color, cloud tint and
 * sun color. Awake sets the light angles through SetTime before parenting the billboards to the
 * lights, so they orbit with them. GetTime turns a day fraction into a clock string.
 */
using UnityEngine;

[System.Serializable]
public class MobileSkySystem : MonoBehaviour
{
	public float scaleFactor = 1000.0f;
	
	/// <summary>
	/// Seconds in a full day; time grows by deltaTime/dayInterval, so 1800 makes a day last 30
	/// minutes.
	/// </summary>
	public float dayInterval = 1800.0f;
	public float time = 0.4f; //On start
	public bool setRandomTimeOnStart = false;
	public float randomTimeMin = 0.0f;
	public float randomTimeMax = 1.0f;
	
	public Texture2D morningSky;
	public Texture2D afternoonSky;
	public Texture2D eveningSky;
	public Texture2D nightSky;
	
	public bool useSkyForEffects = false;
	
	/// <summary>
	/// Height in the sky textures where fog color is sampled; ambientCorrect is the height used for
	/// ambient light, and both are read at horizontal centre 0.5.
	/// </summary>
	public float pixelCorrect = 0.5f;
	public float ambientCorrect = 0.6f;
	
	public Texture2D customAmbientLight;
	public Texture2D customFogColor;
	
	public Texture2D customCloudsTint;
	/// <summary>
	/// Cloud tint alpha at or below which a new cloud texture may be picked, so the swap happens
	/// while the clouds are nearly invisible.
	/// </summary>
	public float changeCloudsMinAlpha = 0.0001f;
	
	public Texture2D[] clouds;
	public Transform cloudsMesh;
	
	public float cloudsSpeed = 0.333f;
	
	public Transform clearSkyMesh;
	
	public Texture2D sunColorGradient;
	
	public Transform sunBillboard;
	public Transform sunDirectLight;
	public Vector3 sunStartAngles = new Vector3(-90, 270, 0);
	
	public Transform moonBillboard;
	public Transform moonDirectLight;
	public Vector3 moonStartAngles = new Vector3(90, 0, 0);
	
	public bool affectTerrain = false;
	
	[HideInInspector]
	public DayNightSounds soundsScript;
	[HideInInspector]
	public Color currentAmbientLight;
	[HideInInspector]
	public Color currentFogColor;
	[HideInInspector]
	public int day = 1;
	
	private Color mainColor;
	private Color secondColor;
	private Color lerpedColor = Color.gray;
	
	private Color aMainColor;
	private Color aSecondColor;
	private Color aLerpedColor = Color.gray;
	
	/// <summary>
	/// Day on which the cloud texture last changed; it is compared with day so the texture changes
	/// at most once per day.
	/// </summary>
	private int cloud = 0;

	private Renderer sr;
	private Renderer cr;

	/// <summary>
	/// Order matters here: SetTime must set the light angles before the billboards copy those
	/// rotations and are parented, or they would start out of step with the lights.
	/// </summary>
	public virtual void Awake () {
		//Get random time
		if(setRandomTimeOnStart)
    	time = Random.Range(randomTimeMin, randomTimeMax);
    
	    //Scale skydome
	    sr = clearSkyMesh.renderer;
	    cr = cloudsMesh.renderer;
	    
	    // Scales the whole dome; the billboards are later moved 0.9*scaleFactor from its centre.
	    transform.localScale = transform.localScale*scaleFactor;
		
		//Set direct light and sun/moon billboard in sky position
		sunDirectLight.position = clearSkyMesh.position;
		moonDirectLight.position = clearSkyMesh.position;
		SetTime(time);
		
		sunBillboard.position = clearSkyMesh.position;
		moonBillboard.position = clearSkyMesh.position;
		sunBillboard.rotation = sunDirectLight.rotation;
		moonBillboard.rotation = moonDirectLight.rotation;
		
		sunBillboard.parent = sunDirectLight;
		moonBillboard.parent = moonDirectLight;
		// After parenting, this local move pushes each billboard backward along its light's
		// forward axis, to the side the light shines from; with the default scale that is 900
		// units.
		sunBillboard.Translate(-Vector3.forward*scaleFactor*0.9f);
		moonBillboard.Translate(-Vector3.forward*scaleFactor*0.9f);
	}
	
	
	public virtual void Update () {
		
		//Time
		time += (Time.deltaTime/dayInterval);
		
		//When day is complete
		if(time > 1){
		// Wraps to 0 instead of subtracting 1, so any part beyond 1 is dropped.
		time = 0;
		//You can activate your events here
		day++;
		}
		
		//Rotate Directional Light
		float timeRotationSpeed = (Time.deltaTime / dayInterval);
		// The lights turn 360 degrees per dayInterval, the same rate at which time grows, so they
		// stay in step with SetTime's newTime*360 mapping.
		sunDirectLight.Rotate(Vector3.right*(timeRotationSpeed*360));
		moonDirectLight.Rotate(Vector3.right*(timeRotationSpeed*360));
		
		//Clouds
		cloudsMesh.Rotate(0, cloudsSpeed*Time.deltaTime, 0);
		
		//Interpolate sky colors
		float blend = time;

		// The day falls into four quarters: night to morning, morning to afternoon, afternoon to
		// evening, evening to night. Each quarter gives a blend from 0 to 1. Color.Lerp moves from
		// the first color toward the second by that blend.
		if(time < 0.25f){
		blend = time*4;
		sr.material.SetFloat("_Blend", blend);
		sr.material.SetTexture("_MainTex", nightSky);
		sr.material.SetTexture("_Texture2", morningSky);
		// Colors are read from the middle column of each sky texture at the chosen height and
		// mixed by the same blend, so fog and ambient follow the sky picture.
		if(useSkyForEffects){mainColor = nightSky.GetPixelBilinear(0.5f, pixelCorrect);
		secondColor = morningSky.GetPixelBilinear(0.5f, pixelCorrect);
		lerpedColor = Color.Lerp(mainColor, secondColor, blend);
		
		aMainColor = nightSky.GetPixelBilinear(0.5f, ambientCorrect);
		aSecondColor = morningSky.GetPixelBilinear(0.5f, ambientCorrect);
		aLerpedColor = Color.Lerp(aMainColor, aSecondColor, blend);}
		}
		else if(time < 0.5f){
		// Here the blend counts down: time 0.3 gives 1-(0.05*4)=0.8, mostly morning. It reaches 0
		// at time 0.5, which is pure afternoon, where the next quarter starts.
		blend = 1 - (time-0.25f)*4;
		sr.material.SetFloat("_Blend", blend);
		sr.material.SetTexture("_MainTex", afternoonSky);
		sr.material.SetTexture("_Texture2", morningSky);
			if(useSkyForEffects){
			mainColor = afternoonSky.GetPixelBilinear(0.5f, pixelCorrect);
			secondColor = morningSky.GetPixelBilinear(0.5f, pixelCorrect);
			lerpedColor = Color.Lerp(mainColor, secondColor, blend);
			
			aMainColor = afternoonSky.GetPixelBilinear(0.5f, ambientCorrect);
			aSecondColor = morningSky.GetPixelBilinear(0.5f, ambientCorrect);
			aLerpedColor = Color.Lerp(aMainColor, aSecondColor, blend);}
		}
		else if(time < 0.75f){
		blend = (time-0.5f)*4;
		sr.material.SetFloat("_Blend", blend);
		sr.material.SetTexture("_MainTex", afternoonSky);
		sr.material.SetTexture("_Texture2", eveningSky);
			if(useSkyForEffects){
			mainColor = afternoonSky.GetPixelBilinear(0.5f, pixelCorrect);
			secondColor = eveningSky.GetPixelBilinear(0.5f, pixelCorrect);
			lerpedColor = Color.Lerp(mainColor, secondColor, blend);
			
			aMainColor = afternoonSky.GetPixelBilinear(0.5f, ambientCorrect);
			aSecondColor = eveningSky.GetPixelBilinear(0.5f, ambientCorrect);
			aLerpedColor = Color.Lerp(aMainColor, aSecondColor, blend);}
		}
		else if(time < 1.0f){
		// The blend falls from 1, pure evening at 0.75, toward 0, pure night near 1, so the colors
		// join the first quarter, which starts at night.
		blend = 1 - (time-0.75f)*4;
		sr.material.SetFloat("_Blend", blend);
		sr.material.SetTexture("_MainTex", nightSky);
		sr.material.SetTexture("_Texture2", eveningSky);
			if(useSkyForEffects){
			mainColor = nightSky.GetPixelBilinear(0.5f, pixelCorrect);
			secondColor = eveningSky.GetPixelBilinear(0.5f, pixelCorrect);
			lerpedColor = Color.Lerp(mainColor, secondColor, blend);
			
			aMainColor = nightSky.GetPixelBilinear(0.5f, ambientCorrect);
			aSecondColor = eveningSky.GetPixelBilinear(0.5f, ambientCorrect);
			aLerpedColor = Color.Lerp(aMainColor, aSecondColor, blend);}
		}
		
		//Sun Color for Light and Clouds Tint
		float sunTextureBlend = time;
		float sunPixelCorrection = 0.5f;
		// The gradient's x axis is the day fraction; the same color tints the clouds and the sun
		// light.
		Color cloudsTintColor = sunColorGradient.GetPixelBilinear(sunTextureBlend, sunPixelCorrection);
		
		//Apply final ambient light
		currentAmbientLight = !useSkyForEffects ? customAmbientLight.GetPixelBilinear(time, 0.5f) : aLerpedColor;
		RenderSettings.ambientLight = currentAmbientLight;
		
		//Aply final horizon/fogs color
		currentFogColor = !useSkyForEffects ? customFogColor.GetPixelBilinear(time, 0.5f) : lerpedColor;
		// Below water, fog uses ambient light times the underwater color instead of the day's fog
		// color.
		RenderSettings.fogColor = (LevelStatus.underwaterScript != null && LevelStatus.underwaterScript.belowWater) ? currentAmbientLight * LevelStatus.underwaterScript.uColor : currentFogColor;
		
		//Apply final cloud tint
		Color finalCloudsTint = !useSkyForEffects ? customCloudsTint.GetPixelBilinear(time, 0.5f): cloudsTintColor;
		cr.material.SetColor("_TintColor", finalCloudsTint);
		
		//Change clouds texture in next day
		if(cloud < day && finalCloudsTint.a <= changeCloudsMinAlpha){
		// This runs only once per new day, and only when the tint alpha has fallen to
		// changeCloudsMinAlpha. The integer Random.Range excludes clouds.Length, so the index is
		// always valid.
		cr.material.SetTexture("_MainTex", clouds[Random.Range(0, clouds.Length)]);
		cloud = day;
		}
		
		
		//Apply sun color to direct light
		sunDirectLight.light.color = cloudsTintColor;
		// The sun light is on only while its billboard is above the dome centre, which is the day
		// half of its orbit.
		sunDirectLight.light.enabled = (GameStatus.enableLights && sunBillboard.position.y > clearSkyMesh.position.y);
		
		//Apply moon color to direct light
		moonDirectLight.light.enabled = (LevelStatus.player == null || !LevelStatus.player.flashlight || QualitySettings.GetQualityLevel() > 4) && GameStatus.enableLights && moonBillboard.position.y > clearSkyMesh.position.y;
		
		//Terrain
		if(affectTerrain && Terrain.activeTerrain)
			Terrain.activeTerrain.terrainData.wavingGrassTint = currentAmbientLight;
	}
	
	/// <summary>
	/// Sets the light angles straight from newTime at 360 degrees per day plus the start angles:
	/// time 0.5 turns the sun 180 degrees from sunStartAngles.
	/// </summary>
	public virtual void SetTime(float newTime){
		//Sun
		Vector3 sunAngles = sunStartAngles;
		sunAngles.x = sunAngles.x + (newTime*360);
		sunDirectLight.localEulerAngles = sunAngles;
		
		//Moon
		Vector3 moonAngles = moonStartAngles;
		moonAngles.x = moonAngles.x + (newTime*360);
		moonDirectLight.localEulerAngles = moonAngles;
		
		//Prevent clouds errors on change setTime to posterior
		if(newTime < time){
		// A time earlier than the current one counts as moving into the next day. The day count
		// and the cloud texture advance at once, and cloud is set equal to day, so Update won't
		// swap the texture again that day.
		day++;
		cr.material.SetTexture("_MainTex", clouds[Random.Range(0, clouds.Length)]);
		cloud = day;
		}
		
		// Assigned only after the comparison above, which needs the old value.
		time = newTime;
	
		//Update sounds if they exist
		if(soundsScript != null) soundsScript.SetupSounds();
	}
	
	//Get time of day
	public virtual string GetTime (float anyTime, bool showSeconds) {
		// A negative argument means the current time.
		if(anyTime < 0)
			anyTime = time;
		// The day fraction becomes seconds of a 24-hour day: 0.4 gives 34560 s, which is 9 hours,
		// 36 minutes and 0 seconds, shown as 09:36 or 09:36:00.
		float seconds = anyTime * 86400;
		float hours = Mathf.Floor(seconds / 3600);
		float minutes = Mathf.Floor((seconds % 3600) / 60);
		float secondsR = Mathf.Floor((seconds % 3600) % 60);
		// Each part below 10 gets a leading zero; seconds are added only when showSeconds is set.
		string final = ((hours >= 10)? hours + ":" : "0" + hours + ":")+((minutes >= 10)? minutes.ToString() : "0" + minutes)+((showSeconds)? ":"+((secondsR >= 10)? secondsR.ToString() : "0" + secondsR) : string.Empty);
		return final;
	}
}

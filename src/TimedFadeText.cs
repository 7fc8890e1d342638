/*
 * Shows a GUIText message for liveTime seconds, then smoothly fades its material alpha to zero
 * over fadeTime and clears the text. Fade starts the timer, Update moves from the static stage to
 * the fading stage by restarting the timer, and ResetText restores the original alpha and stops
 * counting. Without a material the component disables itself.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/GUI/Timed Fade Text")]
[RequireComponent(typeof(GUIText))]
public class TimedFadeText : MonoBehaviour {
	public float liveTime = 5.0f;
	public float fadeTime = 2.0f;
	//Store GUIText Component
	private GUIText gui;
	//Keep track of time
	private float time = 0;
	//Original alpha 
	private float startAlpha = 1;
	private bool isFading = false;
	private bool fade = false;

	public void Awake() {
		gui = GetComponent<GUIText>();
		//Requre valid material
		if(!gui.material) {
			Debug.Log("TimedFadeText script requires a material assigned to GUIText component!");
			enabled = false;
		}
		else startAlpha = gui.material.color.a;
	}
	//There are two stages to message: static and fading
	public void Update() {
		//Count time if allowed
		if(fade) time += Time.deltaTime;
		//Once fading stage been reached
		if(isFading) {
			//Stop displaying text when done fading
			if(time >= fadeTime) ResetText();
			// After ResetText on the last frame, time is 0, so the alpha computed here equals
			// startAlpha and the material returns to its original opacity; mid-fade with fadeTime
			// 2 and time 1.5, the fade value is 0.25.
			float alpha = CalculateAlpha();
			Color newColor = gui.material.color;
			newColor.a = alpha;
			gui.material.color = newColor;
		}
		//If display time has passed, but still not faded
		else if(time >= liveTime) {
			// Time restarts so the fading stage counts from zero toward fadeTime.
			isFading = true;
			time = 0;
		}
	}
	//Define Fade(string)
	public void Fade(string textToDisplay) {
		// Resetting first restarts both stages, even if an earlier message is still showing or
		// fading.
		ResetText();
		//Display text
		gui.text = textToDisplay;
		fade = true;
	}
	//To stop displaying text intead of destroying gameobject
	public void ResetText() {
		gui.text = string.Empty;
		Color newColor = gui.material.color;
		newColor.a = startAlpha;
		gui.material.color = newColor;
		fade = false;
		time = 0;
		isFading = false;
	}
	//Fade math is in separate function
	public float CalculateAlpha() {
		//Values 0 to 1 inicates transition progress
		float fadeValue = Mathf.Clamp01((fadeTime - time) / fadeTime);
		//Create smooth fade between start and end values
		return Mathf.SmoothStep(0, startAlpha, fadeValue);
	}
}

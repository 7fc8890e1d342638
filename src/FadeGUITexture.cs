/*
 * Fades a GUITexture's alpha between 0 and 0.5 over fadeDuration seconds; Fade must be called once
 * per frame because each call advances by Time.deltaTime, and timeLeft resets once an end is
 * reached.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent (typeof (GUITexture))]
[AddComponentMenu("Shooter Engine/GUI/Fade GUITexture")]

public class FadeGUITexture : MonoBehaviour{
	public float fadeDuration = 0.5F;
	
	private GUITexture gui;
	private float timeLeft;
	
	public virtual void Awake (){
		gui = GetComponent<GUITexture>();
		this.timeLeft = fadeDuration;
	}

	public virtual void Fade (  bool direction  ){
		if(direction){
			if(gui.color.a < 0.5F){
				timeLeft -=Time.deltaTime;
				var color = gui.color;
				// Alpha rises linearly as timeLeft falls; e.g. fadeDuration 0.5 with 0.25 s left
				// gives 0.5 − 0.25.
				color.a = 0.5F - timeLeft / fadeDuration * 0.5F;
				gui.color = color;
			}else{
				timeLeft = fadeDuration;
			}
		}else{
			if(gui.color.a > 0){
				timeLeft -=Time.deltaTime;
				var color = gui.color;
				color.a = timeLeft / fadeDuration * 0.5F;
				gui.color = color;
			}else{
				timeLeft = fadeDuration;
			}
		}
	}
}

using System;
using UnityEngine;

[System.Serializable]
[RequireComponent (typeof (GUIText))]
[AddComponentMenu("Shooter Engine/GUI/FPS Counter")]

public class FramesPerSecond : MonoBehaviour{
	public float updateInterval = 0.5f;
	public bool show = false;
	
	private GUIText gui;
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	public virtual void Start (){
		gui = GetComponent<GUIText>();
		timeleft = updateInterval;
	}

	public virtual void Update (){
		if(Input.GetKeyDown("0")) show =! show;
	
		if(show){
			// Update Interval
			timeleft -= Time.deltaTime;
			
			accum += Time.timeScale/Time.deltaTime;
			frames++;
			
			// Interval ended - Update GUI text and start new interval
			if(timeleft <= 0){
				// display two fractional digits (f2 format)
				gui.text = string.Empty + (accum/frames).ToString("f2");
				timeleft = updateInterval;
				accum = 0;
				frames = 0;
			}
		}else
			gui.text = String.Empty;
	}
}

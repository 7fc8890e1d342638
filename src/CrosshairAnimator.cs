/*
 * Resizes a centred crosshair every frame: it grows toward a size set by weapon inaccuracy while
 * the weapon is cooling down after firing, on the frame Crouch is pressed, while airborne or when
 * moving faster than 0.6, and shrinks back to minSize otherwise. The size is written as a square
 * pixel inset centred on the screen.
 */
using UnityEngine;
using System;

[System.Serializable]
[RequireComponent (typeof (GUITexture))]
[AddComponentMenu("Shooter Engine/GUI/Crosshair Animator")]

public class CrosshairAnimator : MonoBehaviour{
	public float minSize = 32;
	public float maxSize = 64;
	public float smoothTime = 0.15f;
	/// <summary>
	/// Static, so it holds the transform of whichever instance ran Start last.
	/// </summary>
	[NonSerialized] public static Transform t;
	
	private GUITexture gui;
	private Player player;
	private CharacterController controller;
	
	private UniversalGun weapon;
	
	private float crosshairSize;
	private float growingSize;
	private float animSpeed;

	public virtual void Start (){
		t = transform;
		gui = guiTexture;
		player = LevelStatus.player;
		controller = player.gameObject.GetComponent<CharacterController>();
		
		t.position = new Vector3(0.5f,0.5f,0);
		// Zero scale with a viewport-centre position makes the pixel inset alone set the on-screen
		// size.
		t.localScale = Vector3.zero;
		gui.pixelInset = new Rect(-minSize*0.5f,-minSize*0.5f,minSize,minSize);
	}

	public virtual void LateUpdate (){
		weapon = player.weapons[player.currentWeapon].weapon;
		if(weapon != null && weapon.nextFireTime >= Time.time || Input.GetButtonDown("Crouch") || !controller.isGrounded || (controller.velocity.magnitude > 0.6F)){
			// Grows maxSize by half the inaccuracy, taken as 1 with no weapon; e.g. maxSize 64 and
			// inaccuracy 0.5 give 64 + 64·0.5·0.5 = 80.
			growingSize = maxSize + maxSize * (weapon != null ? weapon.inaccuracy : 1) * 0.5F;
			
			// On the frame a shot is fired the size jumps straight to 125% of growingSize, e.g.
			// 100 for 80, with no smoothing.
			if(weapon != null && weapon.m_LastFrameShot == Time.frameCount)
				crosshairSize = growingSize + growingSize*0.25F;
			else if(weapon != null && weapon.nextFireTime >= Time.time && weapon.burstMode != BurstMode.Single)
				crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, growingSize, ref animSpeed, smoothTime);
			else
				crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, maxSize, ref animSpeed, smoothTime);
		}else
			crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, minSize, ref animSpeed, smoothTime); 
		
		gui.pixelInset = new Rect(-crosshairSize*0.5f,-crosshairSize*0.5f,crosshairSize,crosshairSize);
	}
}

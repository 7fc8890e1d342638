/*
 * Lets the player sleep at this spot, but only inside a window of the sky system's clock. A
 * repeating CheckLOD shows the touch object only when the camera is near, the clock is in the
 * window and no sleep is running. It also picks the object's material from the quest state.
 * Walking into the trigger, pressing Action with a clear line to the object, or tapping it shows a
 * dialog, an info text during a fight, or starts Sleep directly. Sleep walks the player here,
 * hides them, runs DoFade (which sets the clock while the screen is covered), then restores the
 * player, health and view, with busy blocking re-entry throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Go Sleep")]
public class GoSleep : MonoBehaviour
{
	/// <summary>
	/// Shown and hidden by CheckLOD; OnEnable hides it until the first check, and Update reacts to
	/// input only while it is active.
	/// </summary>
	public GameObject touchObject;
	public Material saveMaterial;
	public Material noSaveMaterial;
	public float updateInterval = 1.0f;
	public float activeDistance = 10.0f;
	public float touchDistance = 5.0f;
	public float playerHideDistance = 1.5f;
	public AudioClip playerHideSound;
	public AudioClip playerUnhideSound;
	/// <summary>
	/// Sleep window on the sky clock: the trigger allows sleep when time is at or past minSleepTime
	/// or at or before maxSleepTime, so with defaults 0.8 qualifies and 0.5 does not.
	/// </summary>
	public float minSleepTime = 0.75f;
	public float maxSleepTime = 0.333f;
	/// <summary>
	/// Only the first entry is shown when useDialog is false.
	/// </summary>
	public string[] enemyText;
	public string[] dialogText;
	public bool useDialog = false;
	public Texture2D fadeTexture;
	public Color fadeColor = Color.black;
	private Renderer render;
	/// <summary>
	/// True while Sleep runs; it blocks the trigger and input and keeps the touch object hidden.
	/// </summary>
	private bool busy = false;

	public virtual void OnEnable() 
	{
		if (touchObject != null)
		{
			render = touchObject.GetComponent<Renderer>();
			touchObject.SetActive(false);
			// A random start between 0 and updateInterval keeps many instances from checking on
			// the same frame.
			var updateOffset = UnityEngine.Random.Range(0, updateInterval);
			InvokeRepeating("CheckLOD", updateOffset, updateInterval);
		}
	}

	public virtual void OnDisable() 
	{
		// Stops the repeating CheckLOD; OnEnable starts it again.
		CancelInvoke();
	}

	public virtual void OnTriggerEnter( Collider col )
	{
		if (col.GetComponent<Player>() == null) return;
		if (busy) return;
		if (LevelStatus.skySystem.time >= minSleepTime || LevelStatus.skySystem.time <= maxSleepTime)
		{
			// During a fight sleep is refused: the dialog gets no target object, or the first
			// enemyText line is shown.
			if (LevelStatus.fight)
			{
				if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", enemyText, "Sleep", null);
				else LevelStatus.player.InfoText(enemyText[0]);
			}
			else
			{
				if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", dialogText, "Sleep", gameObject);
				else StartCoroutine(Sleep());
			}
		}
	}

	public virtual void Update() 
	{
		// Input is ignored unless CheckLOD has made the touch object active.
		if (touchObject == null || !touchObject.activeSelf || busy) return;
		var ray = new Ray();
		var hit = new RaycastHit();
		if (Input.touchCount == 0)
		{
			if (Input.GetButtonDown("Action") || LevelStatus.player.action) 
			{
				// The ray runs from the player toward the touch object and must hit that object
				// itself within touchDistance, so anything in between blocks it.
				ray = new Ray( LevelStatus.playerObject.transform.position , touchObject.transform.position-LevelStatus.playerObject.transform.position );
				if ( Physics.Raycast(ray, out hit, touchDistance) && hit.transform == touchObject.transform )
				{
					if (LevelStatus.fight) 
					{
						if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", enemyText, "Sleep", null);
						else LevelStatus.player.InfoText(enemyText[0]);
					}
					else
					{
						if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", dialogText, "Sleep", gameObject);
						else StartCoroutine(Sleep());
					}
				}
			}
		}
		else
		{
			// Each touch that began this frame is cast from the main camera; the first one that
			// hits the object acts and the loop stops.
			for (int i=0;i<Input.touchCount;i++)
			{
				if (Input.GetTouch(i).phase == TouchPhase.Began)
				{
					ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
					if ( Physics.Raycast(ray, out hit, touchDistance) && hit.collider == touchObject.collider )
					{
						if (LevelStatus.fight)
						{
							if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", enemyText, "Sleep", null);
							else LevelStatus.player.InfoText(enemyText[0]);
							break;
						}
						else
						{
							if (useDialog) LevelStatus.pauseMenu.Dialog("Go Sleep!", dialogText, "Sleep", gameObject);
							else StartCoroutine(Sleep());
							break;
						}
					}
				}
			}
		}
	}

	public virtual void CheckLOD()
	{
		if (LevelStatus.currCamera == null) return;
		// Distance is measured from the current camera, not from the player.
		float playerDist = Vector3.Distance( touchObject.transform.position , LevelStatus.currCamera.position );
		touchObject.SetActive( !busy && 
		                      playerDist < activeDistance && 
		                      (LevelStatus.skySystem.time > minSleepTime || LevelStatus.skySystem.time < maxSleepTime )
		                     );
		// Uses the same quest condition under which Sleep skips SetCurrKeys, so the material shows
		// whether sleeping here will also call it.
		render.material = (LevelStatus.gameStatus.IsAnyQuestActive() && !LevelStatus.gameStatus.endless) ? noSaveMaterial : saveMaterial;
	}

	public virtual IEnumerator Sleep()
	{
		busy = true;
		// Remembers whether the view was already third person; if Sleep forced it, first person is
		// restored after waking.
		bool wasTPSview = false;
		if (!LevelStatus.player.tpsCam.startThirdPerson) LevelStatus.player.tpsCam.startThirdPerson = true;
		else wasTPSview = true;
		TPSCamera.downSight = false;
		LevelStatus.player.tpsAnim.aim = false;
		// Waits until the player has been moved to within playerHideDistance of this spot.
		yield return StartCoroutine(LevelStatus.player.tpsAnim.MovePlayer(transform.position, playerHideDistance));
		if (audio && playerHideSound != null)
		{
			audio.clip = playerHideSound;
			audio.Play();
		}
		LevelStatus.player.HidePlayer(true);
		LevelStatus.player.tpsCam.gameObject.SetActive(true);
		LevelStatus.player.tpsCam.thdTarget.gameObject.SetActive(true);
		LevelStatus.player.tpsCam.ragdollCamera = true;
		LevelStatus.player.tpsCam.switchViews = false;
		yield return new WaitForSeconds(2);
		yield return StartCoroutine(DoFade());
		LevelStatus.player.InfoText(LevelStatus.skySystem.GetTime(-1, false));
		yield return new WaitForSeconds(2);
		// Turns the player to this object's yaw while keeping their pitch and roll.
		float desiredYrot = transform.rotation.eulerAngles.y;
		Quaternion rot = LevelStatus.player.transform.rotation;
		Vector3 eul = rot.eulerAngles;
		eul.y = desiredYrot;
		rot.eulerAngles = eul;
		LevelStatus.player.transform.rotation = rot;
		LevelStatus.player.tpsCam.ragdollCamera = false;
		LevelStatus.player.tpsCam.switchViews = true;
		if (audio && playerUnhideSound != null)
		{
			audio.clip = playerUnhideSound;
			audio.Play();
		}
		LevelStatus.player.HidePlayer(false);
		// Waking restores full health.
		LevelStatus.player.playerHealth.hitPoints = LevelStatus.player.playerHealth.maximumHitPoints;
		LevelStatus.player.BroadcastMessage("TurnOff",SendMessageOptions.DontRequireReceiver);
		if (!LevelStatus.gameStatus.IsAnyQuestActive() || LevelStatus.gameStatus.endless) LevelStatus.gameStatus.SetCurrKeys(!LevelStatus.gameStatus.endless);
		if (!wasTPSview) 
		{
			// Leaves third person only after a one second delay.
			yield return new WaitForSeconds(1);
			LevelStatus.player.tpsCam.startThirdPerson = false;
		}
		busy = false;

	}

	public virtual IEnumerator DoFade()
	{
		// A 1x1 texture in fadeColor is built only when none is assigned, and only that texture is
		// destroyed at the end.
		bool madeTexture = fadeTexture == null;
		if (madeTexture)
		{
			fadeTexture = new Texture2D(1, 1);
			fadeTexture.SetPixel(0, 0, fadeColor);
			fadeTexture.Apply();
		}
		GameObject fade = new GameObject("Fade");
		GUITexture gui = fade.AddComponent<GUITexture>();
		// Centred in viewport space so the full-screen overlay covers the view.
		fade.transform.position = new Vector3(0.5f, 0.5f, 1000);
		gui.texture = fadeTexture;
		GameStatus.fade = true;
		gui.color = new Color( gui.color.r , gui.color.g , gui.color.b , 0);
		float time = 0;
		while (time < LevelStatus.gameStatus.mainMenu.fadeTime)
		{
			time += Time.deltaTime;
			// Alpha rises linearly: with a fadeTime of 2, alpha is 0.5 after 1 second.
			gui.color = new Color( gui.color.r , gui.color.g , gui.color.b , Mathf.InverseLerp(0, LevelStatus.gameStatus.mainMenu.fadeTime, time) );
			yield return null;
		}
		gui.color = new Color( gui.color.r , gui.color.g , gui.color.b , 1 );
		yield return null;
		// While the screen is fully covered, time scaling is reset and the sky clock jumps to
		// maxSleepTime.
		LevelStatus.player.timeScaler.timeMultiplier = 1;
		Time.timeScale = 1;
		LevelStatus.skySystem.SetTime(maxSleepTime);
		time = 0;
		while (time < LevelStatus.gameStatus.mainMenu.fadeTime)
		{
			time += Time.deltaTime;
			// The swapped InverseLerp bounds make alpha fall from 1 to 0.
			gui.color = new Color( gui.color.r , gui.color.g , gui.color.b , Mathf.InverseLerp(LevelStatus.gameStatus.mainMenu.fadeTime, 0, time) );
			yield return null;
		}
		gui.color = new Color( gui.color.r , gui.color.g , gui.color.b , 0 );
		GameStatus.fade = false;
		yield return null;
		Destroy(fade);
		if (madeTexture) Destroy(fadeTexture);
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shooter Engine/Enemy/Character Damage")]
public class CharacterDamage : MonoBehaviour
{
	public float maximumHitPoints = 100.0f;					//backup maximum hit points
	public float hitPoints = 100.0f;						//the amount of hit points the gameobject has
	public bool regenerateHealth = true;					//if true, give back health when hp is above underwater damage point
	public float regeneratingSpeed = 2.0f;					//the speed of regeneration
	public bool underwaterDamage = true;					//if true, player takes damage when it's under water
	public float maxUnderwaterTime = 30.0f;					//amount of second before the player takes damge when it's under water
	public float underwaterDamageSpeed = 5.0f;				//the amount of hitpoints lose per frame underwater
	public Transform deadReplacement;						//should be the same type prefab, but destructed. Enemies will transform into this one
	public AudioClip painLittle;							//pain sound when damage is less than 20% of the max hit points
	public AudioClip painBig;								//pain sound when damage is more than 20% of the max hit points
	public AudioClip gaspLittle;							//gasp sound when boy has almost maximum amount of underwater time left
	public AudioClip gaspBig;								//gasp sound when the boy has almost reach maximum amount of damage while underwater
	public AudioClip[] dieSound;							//character sound when gameobject dies
	public bool respawn = false;							//respawn to character spawn point after X amount of seconds
	public float respawnTime = 5.0f;						//amount of second before respawn
	public int lives = 5;									//number of respanws until completely destroyed
	public bool isEnemy = true;								//is enemy?
	public bool isBoss = false;								//is boss?
	public int score = 0;									//an amount of points player receives if enemy is killed
	public bool showScoreInfo = false;						//should score info appear?
	
	[HideInInspector] public WaterInteractions waterScript;	//water scirpt, if gameobject has water controlles attached
	[HideInInspector] public FootPrints footprintsScript;	//footprints script, if gameobject has footprints script attached
	[HideInInspector] public bool inWater;					//is gameobject in water
	[HideInInspector] public bool underWater;				//is gameobject underwater
	[HideInInspector] public bool isDead;					//is gameobject dead?
	[HideInInspector] public float deathTime;				//amount of seconds to play death animation if it has one
	
	[HideInInspector] public GameObject respawnObject;		//object where to spawn character if killed
	
	private Transform t;									//this transform
	private Collider col;									//this collider
	private Transform player;								//player object
	private CharacterController controller;					//character controller
	
	private AudioSource[] aus;								//array of audio sources in children if character has several parts	
	private Behaviour[] coms;								//array of character's components
	private float underwaterTimer = 0;						//underwater countdown timer
	private float gotHitTimer = -1;							//got hit countdown timer
	private int weaponIndex								;	//weapon index used by npc
	private float vol;										//object audio source volume
	
	//----------
	// OnEnable
	//----------
	
	//this method is called, when object is enabled. 
	//we reseting hitpoints here, if character is just respawning
	//we also ignore collisions with player
	
    void OnEnable ()
	{
    	t = transform;
		col = GetComponent<Collider>();
		
		if (isDead == true)
		{
			hitPoints = maximumHitPoints;
			
			if (player != null)
				Physics.IgnoreCollision(player.root.collider, col, false);
			if (controller != null)
				controller.detectCollisions = true;
			
			isDead = false;
		}
	
		//return audio sources which were paused
		if (player != null)
		foreach (AudioSource source in aus)
			source.pitch = 1;
		
		StartCoroutine("CheckCollisions");
		
	}
	
	//-------
	// Start
	//-------
	
	//here we iniitializing controller, to get player, footprints and particles
	
	void Start() 
	{
		player = LevelStatus.playerObject.transform;
		controller = GetComponent<CharacterController>();
		
		waterScript = GetComponentInChildren<WaterInteractions>();
		footprintsScript = GetComponentInChildren<FootPrints>();
		
		aus = GetComponentsInChildren<AudioSource>(true);	
		
		vol = audio.volume;
	}
	
	//--------
	// Update
	//--------
	
	void Update()
	{
		//start water effects if it has any
		if (waterScript != null && GameStatus.enableWaterEffects)
		{
			inWater = waterScript.inWater;
			underWater = waterScript.underWater;
		}
		//if not, lets use underwater script for just underwater effect
		else if (LevelStatus.underwaterScript != null)
		{	
			//are we in water if position + some height is higher than water?
			inWater = (t.position.y < LevelStatus.underwaterScript.waterLevel);
			underWater = ((t.position.y + (controller != null ? controller.height * 0.5f + controller.center.y : 0)) < LevelStatus.underwaterScript.waterLevel);
		}
		
		//set footprints to last visited gameobject
		if (footprintsScript != null)
		{
			footprintsScript.inWater = inWater;
			footprintsScript.underWater = underWater;
		}
		
		//check regenerating and damage
		if (regenerateHealth || underwaterDamage) 
			UnderwaterDamage();
	}
	
	//----------
	// Messages
	//----------
	
	//this method is called to damage gameObject. It uses DamageInfo class variable now
	
	void ApplyDamage(DamageInfo damageInfo) 
	{
		//do damage calculation
		
		if (hitPoints <= 0 || isDead == true)
			return;
			
        hitPoints -= damageInfo.damage;
		hitPoints = Mathf.Clamp(hitPoints, 0, maximumHitPoints);
		
		//play sounds
		
		if (hitPoints < maximumHitPoints * 0.2f || damageInfo.damage > maximumHitPoints * 0.2f)
		{
			damageInfo.heavyDamage = true;
			
			if (painBig != null && Time.time > gotHitTimer)
			{
   				audio.PlayOneShot(painBig, ((1.0f / vol) * AudioListener.volume));
				gotHitTimer = Time.time + Random.Range(painBig.length*2, painBig.length*3);	
			}
		}
		else
		{
			damageInfo.heavyDamage = false;
			
			if (painLittle != null && Time.time > gotHitTimer)
			{
   				audio.PlayOneShot(painLittle, ((1.0f / vol) * AudioListener.volume));
				gotHitTimer = Time.time + Random.Range(painLittle.length*2, painLittle.length*3);	
			}
		}

		//play damage animation if it has one or continue on ragdoll status if dead
		if (hitPoints <= 0)
			SendMessage("Detonate", damageInfo);
		else if(damageInfo.direction != Vector3.zero)
			SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
	}
	
	//this method is logic behind drowning damage. Enemies also can be drown
	
	void UnderwaterDamage()
	{
		if (hitPoints <= 0 || isDead == true)
			return;
			
		//first lets check regenerating
		
		if (regenerateHealth)
		{
			// and if we can drown or we are not under water, lets regenerate health
			if (underwaterTimer < maxUnderwaterTime || !underWater)
			{
				//give back damage
				hitPoints += Time.deltaTime * regeneratingSpeed;
				//if we have already too much hit points, lets fix that
				hitPoints = Mathf.Clamp(hitPoints, 0, maximumHitPoints);
				
			}
			else if (underwaterDamage)
			{
				//Damage if we are under the water and have no air to breath
				if (underwaterDamage && underWater && underwaterTimer >= maxUnderwaterTime)
				{
					hitPoints -= Time.deltaTime * underwaterDamageSpeed;
					hitPoints = Mathf.Clamp(hitPoints, 0, maximumHitPoints);
					
					if (gaspBig != null && gaspLittle != null && Time.time > gotHitTimer)
					{
						//gasp
						if (hitPoints < maximumHitPoints * 0.2f)
						{
		   					audio.PlayOneShot(gaspBig, ((1.0f / vol) * AudioListener.volume));
		   					gotHitTimer = Time.time + Random.Range(gaspBig.length*2, gaspBig.length*3);
		   				}
		   				else
		   				{
		   					audio.PlayOneShot(gaspLittle, ((1.0f / vol) * AudioListener.volume));
		   					gotHitTimer = Time.time + Random.Range(gaspLittle.length*2, gaspLittle.length*3);
		   				}
					}
					
					SendMessage("Danger", SendMessageOptions.DontRequireReceiver);
					
					if (hitPoints <= 0)
						SendMessage("Detonate", new DamageInfo(0, Vector3.zero, DamageType.Water, true));
				}
			}
		}
		else //regenerate health is not set, so just do damage to player
		{
			//Damage if we are under the water and have no air to breath
			if (underwaterDamage && underWater && underwaterTimer >= maxUnderwaterTime)
			{
				hitPoints -= Time.deltaTime * underwaterDamageSpeed;
				hitPoints = Mathf.Clamp(hitPoints, 0, maximumHitPoints);
				
			if (gaspBig != null && gaspLittle != null && Time.time > gotHitTimer)
				{
					//gasp
					if (hitPoints < maximumHitPoints * 0.2f)
					{
			   			audio.PlayOneShot(gaspBig, ((1.0f / vol) * AudioListener.volume));
			   			gotHitTimer = Time.time + Random.Range(gaspBig.length*2, gaspBig.length*3);
			   		}
			   		else
			   		{
			   			audio.PlayOneShot(gaspLittle, ((1.0f / vol) * AudioListener.volume));
			   			gotHitTimer = Time.time + Random.Range(gaspLittle.length*2, gaspLittle.length*3);
			   		}
				}
				
				SendMessage("Danger", SendMessageOptions.DontRequireReceiver);
				
				if (hitPoints <= 0)
					SendMessage("Detonate", new DamageInfo(0, Vector3.zero, DamageType.Water, true));
			}
		}
		
		//count drowning timer
		
		if (underwaterDamage && underWater && underwaterTimer < maxUnderwaterTime)
		{
			underwaterTimer += Time.deltaTime;
		}
		else if (underwaterDamage && !underWater)
		{
			underwaterTimer = 0;
		}
	}
	
	//detonate method will select random audioclip and play death animation then transforms on ragdoll and set new transoforms
	
	IEnumerator Detonate(DamageInfo damageInfo)
	{
		//check dead bool
		if (isDead)
			yield break;
		
		//we are dead
		isDead = true;
		
		//remove from respawn objects list, unless we will respawn
		if (respawnObject != null && (!respawn || lives <= 1))
			respawnObject.SendMessage("RemoveEnemy", gameObject, SendMessageOptions.DontRequireReceiver);
		
		//increment enemies killed in game status
		if (isEnemy)
			GameStatus.enemiesKilled++;
		
		//increment bosses killed in game status
		if (isBoss)
			GameStatus.bossesKilled++;
		
		//increment total score
		if (LevelStatus.player != null)
			LevelStatus.player.levelStateMachine.LevelScore(score, showScoreInfo);
		
		//play dead clip not attached to object. this is so that the sound is not cut off by destroying it
		if (dieSound.Length != 0)
			LevelStatus.PlayAudioClip(dieSound[Random.Range(0,dieSound.Length)], 1.0f, 0.9f, 1.1f, t.position);
		
		//remove collider
		if (controller != null)
			controller.detectCollisions = false;

		//get player collider and ignore it
		if (player != null)
			Physics.IgnoreCollision(player.root.collider, col, true);

		//if we have played death animation
		if (damageInfo.damageType != DamageType.Explosion && damageInfo.direction != Vector3.zero)
		{
			SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
			
			//wait until animation is done
			yield return new WaitForSeconds(deathTime);
		}

		//select a deadReplacement, spawn it, copy position and particles from parent and detach children
	    if (deadReplacement != null)
	    {
			Transform bodyExploded = Spawner.Spawn(deadReplacement.gameObject, t.position, t.rotation).GetComponent<Transform>();
			CopyTransformsRecurse(t, bodyExploded);
			
			bodyExploded.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		}
		
		//destroy immidiately
		if (respawn == false)
		{
			Spawner.Destroy(gameObject);
			yield break;
		}
		
		//decrement spawns
		lives--;
		
		//destroy immidiately, if we had no lives
		if (lives <= 0)
		{
			Spawner.Destroy(gameObject);
			yield break;
		}
		
		else //=================================
		{ //this part is for respawning
		
		//hide the character
		HideCharacter(true);
		
		//move to random respawn point and reset hit points, copy controller
		t.position = Respawn.currentRespawn.transform.position;
		float yaw = Respawn.currentRespawn.transform.rotation.eulerAngles.y;
		
		Quaternion rotate = t.rotation;
		Vector3 euler = rotate.eulerAngles;
      	euler.y = yaw;
      	rotate.eulerAngles = euler;
      	
      	//apply the changed rotation to the transform
      	t.rotation = rotate;
		
		//wait
		yield return new WaitForSeconds(respawnTime);
		
		//here we check if player distance is still close then 1 meter to this character - if so, it gives player
		//a window to move away from this character before penetrating it. This happens when respawn is too close to the player still
		if (player != null)
		{
			Physics.IgnoreCollision(player.root.collider, col, true);
		
			float dist = Vector3.Distance(t.position, player.root.position);
		
			while (dist < 1.0f)
			{
				dist = Vector3.Distance(t.position, player.root.position);
				yield return null;
			}
		
			//the character is far away and ready to spawn	
			Physics.IgnoreCollision(player.root.collider, col, false);
		}
			
		//show character
		HideCharacter(false);
		
		//enable collider
		if (controller != null)
			controller.detectCollisions = true;
		
		//reset hit points
		hitPoints = maximumHitPoints;
		
		//play idle animation if it has one
		SendMessage("IsDead", SendMessageOptions.DontRequireReceiver);
		
		//select a weapon
		BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		
		//fire respawn effect
		StartCoroutine(Respawn.currentRespawn.FireEffect());
		
		//we are alive
		isDead = false;
		} //==================================
	}
	
	//-----------
	// Functions
	//-----------
	
	//this functions sets respawn object to this gameObject taken from spawner by sending message from respawn script
	
	void SetRespawn(GameObject respawn)
	{
		respawnObject = respawn;
	}
	
	//this method ignores collisions with characters standing too close until they move away
	
	public IEnumerator CheckCollisions()
 	{
    	List<Transform> gos = new List<Transform>();
    	List<Transform> closeOnes = new List<Transform>();

	    if (LevelStatus.playerObject != null)
	    	gos.Add(LevelStatus.playerObject.transform.root);
	    
	    GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
	    foreach(GameObject go in friends)
	    	gos.Add(go.transform.root);
	    
	    GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		foreach(GameObject go in enemies)
			gos.Add(go.transform.root);
	    
	    if (gos.Count == 0)
	    	yield break;
    	
    	foreach (Transform go in gos)
    	{
    		if (go != t)
    		if (go.collider != null)
    		{
    			Vector3 flatPosition  = go.position;
    			flatPosition.y = t.position.y;
				
    			if (Vector3.Distance(t.position, flatPosition) <= 1.0f)
    			{
					Physics.IgnoreCollision(go.collider, col, true);	
    				closeOnes.Add(go);
    			}
    		}
    	}
    	
    	if (closeOnes.Count == 0)
    		yield break;
    		
    	while (closeOnes.Count > 0)
    	{
    		for (int i = 0; i < closeOnes.Count; i++)
    		{
    			if (closeOnes[i] != null)
	    		{
	    			Vector3 flatPosition = closeOnes[i].position;
					flatPosition.y = t.position.y;
	    			
	    			if (Vector3.Distance(t.position, flatPosition) > 1.0f)
	    			{
	    				if (closeOnes[i].gameObject.activeSelf) 
	    					Physics.IgnoreCollision(closeOnes[i].collider, col, false);
	    				closeOnes.RemoveAt(i);
	    			}
	    			
	    		}
	    		else //otherwise remove
	    			closeOnes.RemoveAt(i);
    		}
    		
    		yield return new WaitForSeconds(0.3f);
    	}
 	}

	//this method is used to hide the character - for respawning
	
	public void HideCharacter(bool hide)
	{
		//save components first
		if (hide == true)
			coms = GetComponents<Behaviour>();
		
		//set objects off
		for (int i = 0; i < t.childCount; i++)
			t.GetChild(i).gameObject.SetActive(!hide);
		
		//for each component which is not this script	
		foreach(Behaviour component in coms)
			if (component != this)
				component.enabled = !hide;
	}
	
	//recursive method to copy all transforms on the chains
	
	public void CopyTransformsRecurse(Transform src, Transform dst) 
	{
		Collider dstCol = dst.GetComponent<Collider>();
		if (dstCol != null)
			if (src.gameObject.activeInHierarchy)
				Physics.IgnoreCollision(dstCol, col);
		
		dst.position = src.position;
    	dst.rotation = src.rotation;
    	
    	if (dst.renderer != null)
	    {
	    	//look for inactive pieces
	    	if (!src.gameObject.activeSelf)
	    		dst.gameObject.SetActive(false);
	    	else
	    		dst.renderer.material = src.renderer.material;
	    }
	    
    	for (int i=0; i<dst.childCount; i++) 
    	{
			Transform child = dst.GetChild(i);
			Transform curSrc = src.Find(child.name);
			
			if (curSrc != null) 
				CopyTransformsRecurse(curSrc, child);
		}
	}
	
	//this function selects weapon index
	
    void SelectWeapon(int index)
    {
    	weaponIndex = index;
    }
}

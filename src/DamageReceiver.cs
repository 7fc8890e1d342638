using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Enemy/Damage Receiver")]
public class DamageReceiver : MonoBehaviour 
{
	public float maximumHitPoints = 100.0f;					//hit points backup
	public float hitPoints = 100.0f;						//object's hit points
	
	public float brokenPoints = 10.0f;						//point where obstacle is damaged and breaks
	public GameObject brokenParticleEffect;					//particle effect that stops to broken pieces
	public AudioClip brokenSound;							//sound of flying metal
	public float brokenDelay = 10.0f;						//delay to show broken pieces
	public float detonationDelay = 0.0f;					//delay before detonation
	
	public AudioClip dieSound;								//sound of destruction
	public Transform explosion;								//explosion to detonate with
	public Vector3[] crewSpawnPoints;						//sub object spawn points
	public Transform[] crewPrefabs;							//sub object spawn objects
	public Transform deadReplacement;						//dead object to apla leave after detonation
	
	public bool isEnemy = true;								//enemy flag
	public bool isBoss = false;								//boss flag
	public int score = 0;									//player amount of score after killing enemy
	public bool showScoreInfo = false;						//score info shown?
	
	[HideInInspector] public bool isDead = false;			//died bool
	[HideInInspector] public GameObject respawnObject;		//object where to spawn character if killed
	
	private Transform t;									//this transform
	
	private AudioSource[] aus;								//array of audio sources in children if character has several parts
	private int weaponIndex;								//if dead replacement is weapon, select index
	private float vol;										//object audio source volume
	
	//----------
	// OnEnable
	//----------
	
	//this method is called, when object is enabled. 
	//we reseting hitpoints here, if character is just respawning
	
    void OnEnable ()
	{
		if (isDead == true)
		{
			hitPoints = maximumHitPoints;
			isDead = false;
		}
	
		//return audio sources which were paused
		if (t != null)
		foreach (AudioSource source in aus)
			source.pitch = 1;
	}
	
	//-------
	// Start
	//-------
	
	//here we initialize transform and audio sources
	
	void Start()
	{
		t = transform;
		
		aus = GetComponentsInChildren<AudioSource>(true);	
		
		if (audio != null) vol = audio.volume;
	}
	
	//----------
	// Messages
	//----------
	
	//this method is called to damage gameObject. It uses DamageInfo class variable now
	
	IEnumerator ApplyDamage(DamageInfo damageInfo) 
	{
		//do damage calculation
		
		if (hitPoints <= 0)
			yield break;
			
        hitPoints -= damageInfo.damage;

		//show broken effect
		if (hitPoints <= brokenPoints && hitPoints > 0)
		{
			//play sound if specified
			if (audio != null && brokenSound != null)
				audio.PlayOneShot(brokenSound, ((1.0f / vol) * AudioListener.volume));
			
			//get children emitters and emit
			if (brokenParticleEffect != null)
			{
				ParticleEmitter[] childEmitters = brokenParticleEffect.GetComponentsInChildren<ParticleEmitter>();
				foreach ( ParticleEmitter pe in childEmitters)
				{
					pe.emit = true;
				}
			}
			
			//spawn new
			if (isDead == false && crewPrefabs.Length > 0)
			{
				//mark as dead
				isDead = true;
				
				//disable script
				BroadcastMessage("Disable", SendMessageOptions.DontRequireReceiver);
				
				//give some time to show broken effect
				yield return new WaitForSeconds(3.0f);
				
				//iterate sub objects to spawn each one, set respawn object if any
				for (int i = 0; i < crewPrefabs.Length; i++)
				{
					//check if enemy count reached maximum
					if ((isEnemy || isBoss) ? (LevelStatus.maxEnemies <= 0 || LevelStatus.enemyAliveCount < LevelStatus.maxEnemies) :
						(LevelStatus.maxFriends <= 0 || LevelStatus.friendAliveCount < LevelStatus.maxFriends))
					{
						GameObject enemy = Spawner.Spawn(crewPrefabs[i].gameObject, t.TransformPoint(crewSpawnPoints[i]), Quaternion.identity);
						if (respawnObject != null)
							respawnObject.SendMessage("SetParams", enemy, SendMessageOptions.DontRequireReceiver);
					}
				}
				
				//give some time to show broken effect
				if (brokenDelay > 0) yield return new WaitForSeconds(brokenDelay);
			
				BroadcastMessage("DelayedDetonate");
			}

		}
		
		if (hitPoints <= 0)
			BroadcastMessage("DelayedDetonate");
	}
	
	//we delay detonation sometimes to let the death sound play
	
	IEnumerator DelayedDetonate()
	{
		//play sound if specified
		if (audio != null && dieSound != null)
			LevelStatus.PlayAudioClip(dieSound, 1.0f, 0.9f, 1.1f, t.position);
		
		//wait a delay time is specified
		if (detonationDelay > 0)
			yield return new WaitForSeconds(detonationDelay);
		
		SendMessage("Detonate");
	}
	
	//detonate method will spawn explosion, stop broken effect and replace the object with its dead replacement
	
	void Detonate()
	{
		//we are dead
		isDead = true;
		
		//remove from respawn objects list
		if (respawnObject != null)
			respawnObject.SendMessage("RemoveEnemy", gameObject, SendMessageOptions.DontRequireReceiver);
		
		//increment enemies killed in game status
		if (isEnemy)
			GameStatus.enemiesKilled++;
		
		//increment bosses killed in game status
		if (isBoss)
			GameStatus.bossesKilled++;
		
		//increment total score
		LevelStatus.player.levelStateMachine.LevelScore(score, showScoreInfo);
		
		//spawn explosion if any
		if (explosion != null)
			Spawner.Spawn(explosion.gameObject, t.position, t.rotation);

		//get children emitters and emit false
		if (brokenParticleEffect != null)
		{
			ParticleEmitter[] childEmitters = brokenParticleEffect.GetComponentsInChildren<ParticleEmitter>();
			foreach ( ParticleEmitter pe in childEmitters)
			{
				pe.emit = false;
			}
		}
		
		Spawner.Destroy(gameObject);
		
		//select a deadReplacement, spawn it, copy position and particles from parent and detach children
	    if (deadReplacement != null)
	    {
			Transform bodyExploded = Spawner.Spawn(deadReplacement.gameObject, t.position, t.rotation).GetComponent<Transform>();
			CopyTransformsRecurse(t, bodyExploded);
			bodyExploded.DetachChildren();
			
			bodyExploded.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//-----------
	// Functions
	//-----------
	
	//this functions sets respawn object to this gameObject taken from spawner by sending message from respawn script
	
	void SetRespawn(GameObject respawn)
	{
		respawnObject = respawn;
	}
	
	//recursive method to copy all transforms on the chains
	
	public static void CopyTransformsRecurse(Transform src, Transform dst) 
	{
		dst.position = src.position;
    	dst.rotation = src.rotation;
    	
    	for (int i=0; i<dst.childCount; i++) 
    	{
			Transform child = dst.GetChild(i);
			Transform curSrc = src.Find(child.name);
			
			if (curSrc != null) 
				CopyTransformsRecurse(curSrc, child);
				
			//detach children of pieces without particle emitters
			if (child.GetComponentInChildren<ParticleEmitter>() == null)
				child.DetachChildren();
		}
	}
	
	//this function selects weapon index
	
    void SelectWeapon(int index)
    {
    	weaponIndex = index;
    }
}

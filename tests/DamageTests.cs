using System.Collections.Generic;
using UnityEngine;
using Xunit;

// What the NPC's behaviour scripts are told by the damage scripts.
public class Heard : MonoBehaviour
{
	public List<string> said = new List<string>();
	void PlayDamageAnim(DamageInfo info) { said.Add("PlayDamageAnim " + info.damageType); }
	void Danger() { said.Add("Danger"); }
	void IsDead() { said.Add("IsDead"); }
	void Disable() { said.Add("Disable"); }
}

public class DamageTests : SceneTest
{
	// The level as the NPC scripts see it: LevelStatus's statics and the player's root.
	internal static GameObject Level(Vector3 playerAt)
	{
		LevelStatus.player = null; LevelStatus.underwaterScript = null; LevelStatus.skySystem = null;
		LevelStatus.maxEnemies = LevelStatus.maxFriends = LevelStatus.enemyAliveCount = LevelStatus.friendAliveCount = 0;
		GameStatus.enemiesKilled = GameStatus.bossesKilled = 0;
		GameStatus.enableWaterEffects = true;
		GameObject player = new GameObject("Player", typeof(CharacterController));
		player.tag = "Player";
		player.transform.position = playerAt;
		LevelStatus.playerObject = player;
		return player;
	}

	internal static CharacterDamage Npc(string name, Vector3 at)
	{
		GameObject go = new GameObject(name, typeof(CharacterController), typeof(AudioSource), typeof(CharacterDamage), typeof(Heard));
		go.tag = "Enemy";
		go.transform.position = at;
		return go.GetComponent<CharacterDamage>();
	}

	static List<string> Said(Component c) { return c.GetComponent<Heard>().said; }

	[Fact]
	public void NPC_damage_pain_and_drowning()
	{
		CharacterDamage npc = null;
		AudioClip little = new AudioClip("little", 0.1f), big = new AudioClip("big", 0.1f), gasp = new AudioClip("gasp", 0.1f);
		Load(() =>
		{
			Level(new Vector3(20, 0, 0));
			npc = Npc("Soldier", Vector3.zero);
			npc.painLittle = little; npc.painBig = big; npc.gaspLittle = npc.gaspBig = gasp;
			npc.maxUnderwaterTime = 1; npc.underwaterDamageSpeed = 50;
		});
		Host.Frames(1);
		AudioSource sound = npc.audio;
		DamageInfo hit = new DamageInfo(10, Vector3.forward, DamageType.Bullet, true);
		npc.SendMessage("ApplyDamage", hit);
		Assert.Equal(90, npc.hitPoints, 1);
		Assert.False(hit.heavyDamage);
		Host.Frames(20);
		npc.SendMessage("ApplyDamage", new DamageInfo(30, Vector3.zero, DamageType.Bullet, false));
		Assert.Equal(new[] { little, big }, sound.oneShots);
		Assert.Equal(new[] { "PlayDamageAnim Bullet" }, Said(npc));
		Host.Frames(50);
		Assert.InRange(npc.hitPoints, 61, 63);

		GameObject water = new GameObject("Water");
		water.SetActive(false);
		LevelStatus.underwaterScript = water.AddComponent<UnderwaterEffects>();
		LevelStatus.underwaterScript.waterLevel = 5;
		Host.Frames(49);
		List<string> heard = Said(npc);
		Assert.DoesNotContain("Danger", heard);
		Host.Frames(100);
		Assert.Contains("Danger", heard);
		Assert.Contains(gasp, sound.oneShots);
		Assert.False(npc);
		Assert.Equal(1, GameStatus.enemiesKilled);
		NoExceptions();
	}
}

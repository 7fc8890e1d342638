using UnityEngine;
using Xunit;

public class TriggerTests : SceneTest
{
	static Spawner Pool(GameObject prefab, int size)
	{
		Spawner spawner = new GameObject("Spawner").AddComponent<Spawner>();
		spawner.caches = new[] { new ObjectCache { prefab = prefab, cacheSize = size } };
		return spawner;
	}

	[Fact]
	public void Object_pool_Spawner()
	{
		GameObject bullet = Host.Prefab("Bullet"), rock = Host.Prefab("Rock");
		Load(() => Pool(bullet, 2));
		Host.Frames(1);
		GameObject a = Spawner.Spawn(bullet, Vector3.up, Quaternion.identity);
		GameObject b = Spawner.Spawn(bullet, Vector3.right, Quaternion.identity);
		Assert.NotSame(a, b);
		Assert.True(a.activeSelf && b.activeSelf);
		Assert.Equal(Vector3.right, b.transform.position);
		Spawner.Destroy(b);
		Assert.True(b);
		Assert.False(b.activeSelf);
		Assert.Same(b, Spawner.Spawn(bullet, Vector3.zero, Quaternion.identity));
		Assert.Same(a, Spawner.Spawn(bullet, Vector3.zero, Quaternion.identity));
		GameObject other = Spawner.Spawn(rock, Vector3.zero, Quaternion.identity);
		Assert.Equal("Rock(Clone)", other.name);
		Spawner.Destroy(other);
		Host.Frames(1);
		Assert.False(other);
		NoExceptions();
	}

	[Fact]
	public void Timed_removal_TimedObjectDestructor()
	{
		GameObject explosion = Host.Prefab("Explosion");
		GameObject grenade = null;
		Load(() =>
		{
			grenade = new GameObject("Grenade");
			new GameObject("Pin").transform.parent = grenade.transform;
			TimedObjectDestructor timer = grenade.AddComponent<TimedObjectDestructor>();
			timer.timeOut = 1f;
			timer.effect = explosion;
			timer.effectOrigin = grenade.transform;
			timer.detachChildren = true;
			timer.isProjector = true;
		});
		GameStatus.projectors = 5;
		Host.Frames(50);
		Assert.True(grenade);
		Host.Frames(2);
		Assert.False(grenade);
		Assert.NotNull(GameObject.Find("Pin"));
		Assert.Single(System.Array.FindAll(Object.FindObjectsOfType(typeof(Transform)), t => t.name == "Explosion(Clone)"));
		Assert.Equal(4, GameStatus.projectors);
		NoExceptions();
	}

	[Fact]
	public void Timed_removal_at_once_of_an_object_present_at_load_runs_once()
	{
		GameObject explosion = Host.Prefab("Explosion");
		Load(() =>
		{
			TimedObjectDestructor timer = new GameObject("Flash").AddComponent<TimedObjectDestructor>();
			timer.timeOut = 0f;
			timer.effect = explosion;
			timer.effectOrigin = timer.transform;
			timer.isProjector = true;
		});
		GameStatus.projectors = 1;
		Host.Frames(2);
		Assert.Null(GameObject.Find("Flash"));
		Assert.Single(System.Array.FindAll(Object.FindObjectsOfType(typeof(Transform)), t => t.name == "Explosion(Clone)"));
		Assert.Equal(0, GameStatus.projectors);
	}

	[Fact]
	public void Object_pool_recycles_the_oldest_and_replaces_destroyed_copies()
	{
		GameObject shell = Host.Prefab("Shell");
		shell.AddComponent<TimedObjectDestructor>().timeOut = 1f;
		Load(() => Pool(shell, 2));
		GameObject a = Spawner.Spawn(shell, Vector3.zero, Quaternion.identity);
		Host.Frames(25);
		GameObject b = Spawner.Spawn(shell, Vector3.zero, Quaternion.identity);
		Host.Frames(10);
		Assert.Same(a, Spawner.Spawn(shell, Vector3.zero, Quaternion.identity));
		Host.Frames(45);
		Assert.True(a.activeSelf);
		Assert.False(b.activeSelf);
		Object.Destroy(b);
		Host.Frames(1);
		GameObject c = Spawner.Spawn(shell, Vector3.zero, Quaternion.identity);
		Assert.True(c && c != a && c.activeSelf);
		NoExceptions();
	}
}

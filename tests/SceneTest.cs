// Every test starts from a fresh player (the engine stand-in is one global state, so tests run one at a
// time) and builds its tiny scene through the host API.
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
	protected SceneTest() { Host.Reset(); }

	// Registers the scene, loads it and returns; the objects made in build are live afterwards.
	protected static void Load(Action build)
	{
		Host.Scene("Test", build);
		Host.Load("Test");
	}

	protected static void NoExceptions() { Assert.Empty(Host.Exceptions); }
}

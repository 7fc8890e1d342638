// Every test starts from a fresh player (the engine stand-in is one global state, so tests run one at a
// time), with the game's static fields as the game starts them, and builds its tiny scene through the host API.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
	static readonly Dictionary<FieldInfo, object> statics = new Dictionary<FieldInfo, object>();

	protected SceneTest()
	{
		Host.Reset();
		if (statics.Count == 0)
			foreach (Type t in typeof(GameStatus).Assembly.GetTypes())
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly && !t.IsGenericTypeDefinition) statics[f] = f.GetValue(null);
		foreach (KeyValuePair<FieldInfo, object> s in statics) s.Key.SetValue(null, s.Value);
	}

	// Registers the scene, loads it and returns; the objects made in build are live afterwards.
	protected static void Load(Action build)
	{
		Host.Scene("Test", build);
		Host.Load("Test");
	}

	protected static void NoExceptions() { Assert.Empty(Host.Exceptions); }
}

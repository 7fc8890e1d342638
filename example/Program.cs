// The start: does the Unity player's part. It builds the game's scenes out of the real components
// (Scenes.cs), loads the first, runs frames and prints the text of the GUI controls each time they change,
// with what the game logged. It reads typed lines: frames N, press NAME, hold NAME, release NAME,
// axis NAME VALUE, click TEXT, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class Program
{
	static string shown = "";
	static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
	static int logged, frame;

	static int Main()
	{
		Host.PrefsFile = "game.prefs";
		Scenes.Register();
		Host.Load(Scenes.First);
		string line;
		while ((line = Console.ReadLine()) != null && !Host.QuitRequested)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, 2);
			string arg = words.Length > 1 ? words[1] : "";
			if (words[0] == "frames") for (int i = int.Parse(arg); i > 0 && !Host.QuitRequested; i--) Frame();
			else if (words[0] == "press") Host.Press(arg);
			else if (words[0] == "hold") Host.Hold(arg, true);
			else if (words[0] == "release") Host.Hold(arg, false);
			else if (words[0] == "axis") { int at = arg.LastIndexOf(' '); Host.Axis(arg.Substring(0, at), float.Parse(arg.Substring(at + 1), CultureInfo.InvariantCulture)); }
			else if (words[0] == "click") Host.Click(arg);
			else if (words[0] == "quit") break;
			else if (words[0] != "") Console.WriteLine("? frames N | press NAME | hold NAME | release NAME | axis NAME VALUE | click TEXT | quit");
		}
		Host.Broadcast("OnApplicationQuit", null);
		Print();
		foreach (Exception e in Host.Exceptions) Console.Error.WriteLine(e);
		return Host.Exceptions.Count > 0 ? 1 : 0;
	}

	static void Frame()
	{
		Host.Frames(1);
		Triggers();
		frame++;
		Print();
	}

	// The physics engine's part: a trigger that meets a solid collider, one of the two moving (a rigid body or
	// a character controller), sends OnTriggerEnter to both once.
	static void Triggers()
	{
		Collider[] all = (Collider[])UnityEngine.Object.FindObjectsOfType(typeof(Collider));
		HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
		foreach (Collider a in all)
			foreach (Collider b in all)
				if (a.enabled && a.isTrigger && b.enabled && !b.isTrigger && (Moves(a) || Moves(b)) && Meet(a.bounds, b.bounds))
				{
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
					if (now.Add(pair) && !touching.Contains(pair)) Host.Trigger(a.gameObject, b.gameObject);
				}
		touching = now;
	}

	static bool Moves(Collider c) { return c is CharacterController || c.attachedRigidbody != null; }

	static bool Meet(Bounds a, Bounds b)
	{
		return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
	}

	static void Print()
	{
		for (; logged < Host.Log.Count; logged++) Console.WriteLine("[log] " + Host.Log[logged]);
		List<string> texts = new List<string>();
		foreach (GuiControl c in Host.Controls) texts.Add("  " + c);
		string now = string.Join("\n", texts);
		if (now == shown) return;
		shown = now;
		Console.WriteLine("frame " + frame + " (" + Application.loadedLevelName + "):");
		if (now != "") Console.WriteLine(now);
	}
}

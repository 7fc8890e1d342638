// The start: does the Unity player's part. It builds the game's scenes out of the real components
// (Scenes.cs), loads the first, runs frames and prints the text of the GUI controls each time they change,
// with what the game logged. It reads typed lines: frames N, press NAME, click TEXT, quit.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Program
{
	static string shown = "";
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
			else if (words[0] == "click") Host.Click(arg);
			else if (words[0] == "quit") break;
			else if (words[0] != "") Console.WriteLine("? frames N | press NAME | click TEXT | quit");
		}
		Host.Broadcast("OnApplicationQuit", null);
		Print();
		foreach (Exception e in Host.Exceptions) Console.Error.WriteLine(e);
		return Host.Exceptions.Count > 0 ? 1 : 0;
	}

	static void Frame()
	{
		Host.Frames(1);
		frame++;
		Print();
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

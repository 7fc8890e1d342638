// Stands in for the UnityScript runtime library (UnityScript.Lang), which no package serves: the two calls
// that the game's decompiled scripts make.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public static class Extensions
	{
		public static int get_length(Array a) { return a.Length; }
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj) { return ((IEnumerable)obj).GetEnumerator(); }
	}
}

// Stand-in for UnityEngine.Application: level loading (taking effect at the end of the frame), platform and paths.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string sLoadedLevelName = "Title";
		static readonly List<string> sLevels = new List<string> { "Title" };
		static string Folder(string name)
		{
			string p = Path.Combine(Host.DataFolder, name);
			Directory.CreateDirectory(p);
			return p.Replace('\\', '/');
		}

		#region Levels
		public static string loadedLevelName { get { return sLoadedLevelName; } }
		public static void LoadLevel(string name) { Host.QueueLevel(name, false); }
		public static void LoadLevelAdditive(string name) { Host.QueueLevel(name, true); }
		public static float GetStreamProgressForLevel(string levelName) { return 1f; }

		// Levels are numbered in the order they are first loaded ("Title" is 0).
		internal static int LevelIndex(string name)
		{
			int i = sLevels.IndexOf(name);
			if (i < 0) { sLevels.Add(name); i = sLevels.Count - 1; }
			return i;
		}
		internal static void Reset()
		{
			sLoadedLevelName = "Title";
			OpenedURLs.Clear();
			ExternalCalls.Clear();
		}
		#endregion

		#region Platform
		/// <summary>A standalone player unless the host sets another platform.</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isWebPlayer { get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; } }
		public static string version { get; set; } = "1.0";
		public static string absoluteURL { get { return "file://" + dataPath + "/"; } }
		#endregion

		#region Paths
		public static string dataPath { get { return Folder("Data"); } }
		public static string persistentDataPath { get { return Folder("PersistentData"); } }
		#endregion

		/// <summary>URLs the code asked to open (nothing is opened).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
		/// <summary>Calls the code made to the page that hosts the game, as "Function(arg, ...)" (nothing is called).</summary>
		public static readonly List<string> ExternalCalls = new List<string>();
		public static void ExternalCall(string functionName, params object[] args) { ExternalCalls.Add(functionName + "(" + string.Join(", ", args) + ")"); Debug.Log("ExternalCall " + ExternalCalls[ExternalCalls.Count - 1]); }
	}
}

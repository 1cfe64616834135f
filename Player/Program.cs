// The host's part, standing in for the Unity player: it builds the objects each scene holds, runs the
// frame loop and turns lines typed on standard input into input ("click X Y", "key NAME", "wait N" frames).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public static class Program
{
	// Each scene's objects: (object name, component type names, "Type.field=value" inspector settings).
	// The scene files are not in the tree; these are the objects that the scenes' own code looks up.
	public static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]>
	{
		{ "Title", new[] {
			new[] { "Main Camera", "Camera" },
			new[] { "GameSettingComp", "GameSettingComp" },
			new[] { "SingletonService", "SingletonService", "SingletonService._Language=en" },
			new[] { "EssentialService", "EssentialService" },
			new[] { "LoadingSetup", "LoadingSetup" },
			new[] { "TitleMain", "TitleMain" } } },
		// GameFlow registers the tables (GameFlowMain's Awake) before the game services start.
		{ "GameFlow", new[] { new[] { "GameSingleton", "GameSingleton" }, new[] { "GameFlowMain", "GameFlowMain", "GameFlowMain.IsTestMode=false" } } },
		{ "Intro", Scene("IntroMain") },
		{ "Login", Game("LoginMain") },
		{ "CreatePlayerData", Game("CreatePlayerMain") },
		{ "Menu", Game("MenuMain") },
		{ "Battle", Game("BattleMain") },
		{ "Arena", Game("ArenaMain") },
		{ "TracePet", Game("TracePetMain") },
		{ "TeamSelector", Scene("TeamSelectorMain") },
		{ "Store", Scene("StoreMain") },
		{ "Prototype", Scene("PrototypeMain") },
		{ "Adventure", Scene("AdventureMain") },
		{ "test", Scene("TestMain") },
		{ "TestLayoutScene", Scene("TestMain") },
		{ "TestListbox", Scene("TestMain") },
		{ "testADV", Scene("TestAdvMain") },
		{ "CutsceneViewer", Scene("CutsceneViewerMain") },
		{ "AvatarViewer", new[] { new[] { "Main Camera", "Camera" }, new[] { "Avatar", "Animation" }, new[] { "AvatarViewerMain", "AvatarViewerMain" } } },
		{ "BattleCutsceneViewer", new[] { new[] { "Main Camera", "Camera" }, new[] { "BattleCutsceneViewerSingleton", "BattleCutsceneViewerSingleton" }, new[] { "BattleCutsceneViewerMain", "BattleCutsceneViewerMain" } } },
		{ "Benchmark", Scene("BenchmarkMain") },
		{ "UIEditor", Scene("UIEditorMain") },
		{ "ViewerFx", Scene("ViewerFxMain") },
		{ "ViewerUI", Scene("ViewerUIMain") },
	};

	static string[][] Scene(string type)
	{
		return new[] { new[] { "Main Camera", "Camera" }, new[] { type, type } };
	}

	// A scene of the game's flow also holds its scene services (GameEssential).
	static string[][] Game(string type)
	{
		return new[] { new[] { "Main Camera", "Camera" }, new[] { "GameEssential", "GameEssential" }, new[] { type, type } };
	}

	/// <summary>Creates the objects of the scene NAME; an unknown scene holds nothing.</summary>
	public static void LoadScene(string name)
	{
		string[][] objects;
		if (!Scenes.TryGetValue(name, out objects))
		{
			Debug.LogWarning("Player: scene '" + name + "' has no objects here");
			return;
		}
		foreach (string[] o in objects)
		{
			GameObject go = new GameObject(o[0]);
			if (o[0] == "Main Camera") go.tag = "MainCamera";
			// Inactive while its components are added, so the inspector settings are in place before Awake.
			go.SetActive(false);
			for (int i = 1; i < o.Length; i++)
			{
				string[] setting = o[i].Split('=');
				string typeName = setting[0].Split('.')[0];
				Type type = Type.GetType("UnityEngine." + typeName + ", UnityEngine") ?? Type.GetType(typeName + ", Game");
				if (type == null) { Debug.LogError("Player: no component type " + typeName); continue; }
				if (setting.Length == 1) { go.AddComponent(type); continue; }
				System.Reflection.FieldInfo field = type.GetField(setting[0].Substring(typeName.Length + 1));
				field.SetValue(go.GetComponent(type), field.FieldType.IsEnum ? Enum.Parse(field.FieldType, setting[1]) : Convert.ChangeType(setting[1], field.FieldType));
			}
			go.SetActive(true);
		}
	}

	public static int Main(string[] args)
	{
		string scene = "Title";
		int frames = int.MaxValue;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--scene") scene = args[++i];
			else if (args[i] == "--frames") frames = int.Parse(args[++i]);
		}

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() => { string l; while ((l = Console.In.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); });
		reader.IsBackground = true;
		reader.Start();

		Host.SceneLoader = LoadScene;
		if (scene != "Title") Application.LoadLevel(scene);
		else LoadScene(scene);

		int wait = 0;
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		for (int frame = 0; frame < frames; frame++)
		{
			string line;
			while (wait == 0 && lines.TryTake(out line))
			{
				string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 3 && w[0] == "click") Host.Click(float.Parse(w[1]), float.Parse(w[2]));
				else if (w.Length == 2 && w[0] == "key") Host.Key(w[1]);
				else if (w.Length == 2 && w[0] == "wait") wait = int.Parse(w[1]);
				else if (w.Length == 1 && w[0] == "quit") frames = frame;
				if (w.Length > 0 && w[0] != "wait") break;
			}
			if (wait > 0) wait--;
			Host.Frame();
			// Keeps the frames at their game-time pace, so replies of the game server arrive as they would.
			int ahead = (int)((frame + 1) * Host.FrameStep * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
		return 0;
	}
}

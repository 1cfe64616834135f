// The host's part, standing in for the Unity player: it builds the objects each scene holds, runs the
// frame loop and turns lines typed on standard input into input ("click X Y", "key NAME", "type TEXT", "wait N" frames).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public static class Program
{
	// The cheat console (CheatService's object, with its inspector list of commands; Type 1 is Limit, a fixed number of parameters).
	static readonly string[] Cheat = { "CheatService", "tag=Service_01", "CheatService", "CheatService.mInfo=" + Cheats };
	const string Cheats = "[{\"ButtonName\":\"Add Resource\",\"FunctionName\":\"AddResource\",\"Type\":1,\"Active\":true,\"Params\":["
		+ "{\"comment\":\"gem\",\"value\":\"100\"},{\"comment\":\"coin\",\"value\":\"1000\"},{\"comment\":\"action_point\",\"value\":\"10\"},{\"comment\":\"friend_point\",\"value\":\"10\"}]},"
		+ "{\"ButtonName\":\"Add Pet\",\"FunctionName\":\"AddPet\",\"Type\":1,\"Active\":true,\"Params\":[{\"comment\":\"pet_id\",\"value\":\"1002\"}]}]";

	// Each scene's objects: (object name, component type names, "Type.field=value" inspector settings).
	// The scene files are not in the tree; these are the objects that the scenes' own code looks up.
	public static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]>
	{
		{ "Title", new[] {
			new[] { "Main Camera", "Camera" },
			// The Android build's payment: Google Play (the iap rows' android product ids, through MobileSdkPlugin).
			new[] { "GameSettingComp", "GameSettingComp", "GameSettingComp._PaymentType=google" },
			new[] { "SingletonService", "SingletonService", "SingletonService._Language=en", "SingletonService._UseDownload=true", "SingletonService._IsUseTableAssets=true" },
			new[] { "EssentialService", "EssentialService" },
			new[] { "LoadingSetup", "LoadingSetup" },
			new[] { "TitleMain", "TitleMain" } } },
		// GameFlow registers the tables (GameFlowMain's Awake) before the game services start.
		{ "GameFlow", new[] { new[] { "GameSingleton", "GameSingleton" }, new[] { "GameFlowMain", "GameFlowMain", "GameFlowMain.IsTestMode=false" } } },
		{ "Intro", Scene("IntroMain") },
		{ "Login", Game("LoginMain") },
		{ "CreatePlayerData", Game("CreatePlayerMain") },
		{ "Menu", Game("MenuMain", Cheat) },
		{ "Battle", Game("BattleMain") },
		// BattleMain's additive arena (battle_scene_NNN, scene.battle_idx): the camera, team effect roots, seat anchors and the lucky-soul curves.
		{ "battle_scene_001", BattleScene() },
		// The arena's fights always use scene 15 (StageService.BattleSceneIndex).
		{ "battle_scene_015", BattleScene() },
		{ "Arena", Game("ArenaMain") },
		// The pursuit stage: TracePetManager is there before TracePetMain starts (its additive trace_pet_NNN_NN holds only art).
		{ "TracePet", Game("TracePetMain", new[] { "TracePetManager", "TracePetManager" }) },
		{ "TeamSelector", Scene("TeamSelectorMain") },
		{ "Store", Scene("StoreMain") },
		{ "Adventure", Scene("AdventureMain") },
		// The test build's GameFlow (--scene GameFlowTest): its scene buttons lead to the tool scenes below.
		{ "GameFlowTest", new[] { new[] { "GameSingleton", "GameSingleton" }, new[] { "GameFlowMain", "GameFlowMain", "GameFlowMain.IsTestMode=true" } } },
		{ "Prototype", Tool(new[] { "GameEssential", "GameEssential" }, new[] { "PrototypeMain", "PrototypeMain" }) },
		{ "test", TestScene() },
		{ "TestLayoutScene", TestScene(new[] { "GameEssential", "GameEssential" }, Cheat) },
		{ "TestListbox", TestScene() },
		{ "testADV", Tool(new[] { "TestAdvMain", "TestAdvMain" }) },
		{ "CutsceneViewer", Tool(new[] { "LoadingImage", "GUITexture" }, new[] { "CutsceneViewerMain", "CutsceneViewerMain", "CutsceneViewerMain._CutsceneFileName=cutscene_viewer", "CutsceneViewerMain._NextCutsceneDataList=[]",
			"CutsceneViewerMain._BattleMapName=battle_scene_001", "CutsceneViewerMain._SelfPlayerFileName=m_f001a", "CutsceneViewerMain._EnemyPlayerFileName=m_f001a" }) },
		{ "AvatarViewer", Tool(new[] { "Avatar", "Animation", "Animation.clip=idle_01", "AnimationPlayer" }, new[] { "AvatarViewerMain", "AvatarViewerMain", "AvatarViewerMain._AnimName=idle_01" }) },
		{ "BattleCutsceneViewer", Tool(new[] { "BattleCutsceneViewerSingleton", "BattleCutsceneViewerSingleton" }, new[] { "BattleCutsceneViewerMain", "BattleCutsceneViewerMain" }) },
		{ "Benchmark", Tool(new[] { "BenchmarkMain", "BenchmarkMain" }) },
		{ "UIEditor", Tool(new[] { "UIEditorMain", "UIEditorMain" }) },
		{ "ViewerFx", Tool(new[] { "ViewerFxMain", "ViewerFxMain", "ViewerFxMain._FxName=p_e_luckysoul001", "ViewerFxMain._F1=CreateFx", "ViewerFxMain._F2=StartFx" }) },
		{ "ViewerUI", Tool(new[] { "ViewerUIMain", "ViewerUIMain", "ViewerUIMain.LayoutFiles=TestUI" }) },
	};

	// A tool scene opened on its own also holds the services Title starts; when it is reached from the test
	// build's GameFlow, LoadScene leaves out the ones already kept from Title.
	static string[][] Tool(params string[][] objects)
	{
		List<string[]> list = new List<string[]> { new[] { "Main Camera", "Camera" }, new[] { "GameSettingComp", "GameSettingComp" }, new[] { "SingletonService", "SingletonService", "SingletonService._Language=en" }, new[] { "EssentialService", "EssentialService" } };
		list.AddRange(objects);
		return list.ToArray();
	}

	// A test scene: TestMain shows its layouts and drags the ListBox object's list (ListBoxComp) with the mouse.
	static string[][] TestScene(params string[][] more)
	{
		List<string[]> list = new List<string[]> { new[] { "Text", "GUIText" }, new[] { "Item1" }, new[] { "Item2" }, new[] { "ListBox", "ListBoxComp", "ListBoxComp.objects=Item1,Item2", "ListBoxComp.MinPos=-100", "ListBoxComp.MaxPos=100",
			"ListBoxComp.mPositionText=Text", "ListBoxComp.mFunctionText=Text", "ListBoxComp.mDistanceText=Text", "ListBoxComp.mIsFirstFingerText=Text", "ListBoxComp.mVText=Text", "ListBoxComp.mTText=Text", "ListBoxComp.mSText=Text" },
			new[] { "TestMain", "TestMain", "Cyterix.TouchService", "TestMain.LayoutFiles=TestUI", "TestMain.mObject=ListBox" } };
		list.AddRange(more);
		return Tool(list.ToArray());
	}

	/// <summary>The test build: Title, then GameFlow in test mode, with SingletonService's log upload button.</summary>
	public static void UseTestBuild()
	{
		Scenes["GameFlow"] = Scenes["GameFlowTest"];
		Scenes["Title"] = Array.ConvertAll(Scenes["Title"], o => o[0] != "SingletonService" ? o : new List<string>(o) { "SingletonService._IsTestModel=true" }.ToArray());
	}

	static string[][] Scene(string type)
	{
		return new[] { new[] { "Main Camera", "Camera" }, new[] { type, type } };
	}

	static string[][] BattleScene()
	{
		List<string[]> list = new List<string[]> { new[] { "Camera_01", "Camera" }, new[] { "Self_TeamFx" }, new[] { "Opponent_TeamFx" }, new[] { "fx_w_000" },
			new[] { "LuckySoul_Curve", "Curve" }, new[] { "LuckySoul_Curve/Point_0" }, new[] { "Root_LuckySoul_Curve" } };
		for (int i = 1; i <= 3; i++)
			foreach (string side in new[] { "Self_Pos_", "Opponent_Pos_" })
				list.AddRange(new[] { new[] { side + i }, new[] { side + i + "/Camera_Front_fx" } });
		return list.ToArray();
	}

	// A scene of the game's flow also holds its scene services (GameEssential).
	static string[][] Game(string type, params string[][] more)
	{
		List<string[]> list = new List<string[]> { new[] { "Main Camera", "Camera" }, new[] { "GameEssential", "GameEssential" }, new[] { type, type } };
		list.AddRange(more);
		return list.ToArray();
	}


	// The prefabs the code instantiates from Resources and then reads components of: the text mesh of
	// an EditText (one per anchor) and the quad batch of the GUI images. Blank otherwise.
	static void Prefabs()
	{
		if (Host.Assets.ContainsKey("prefab/GUIQuadMgr")) return;
		foreach (TextAnchor anchor in Enum.GetValues(typeof(TextAnchor)))
		{
			GameObject text = Host.NewPrefab("3D_Text_" + anchor);
			text.AddComponent<MeshRenderer>();
			TextMesh mesh = text.AddComponent<TextMesh>();
			mesh.anchor = anchor;
			mesh.font = new Font();
			Host.Assets["prefab/3D_Text_" + anchor] = text;
		}
		GameObject quads = Host.NewPrefab("GUIQuadMgr");
		quads.AddComponent<MeshFilter>();
		quads.AddComponent<MeshRenderer>();
		quads.AddComponent(Type.GetType("Cyterix.GUIQuadMgr, Game"));
		Host.Assets["prefab/GUIQuadMgr"] = quads;
		// The battle's cutscene prefabs (Package group): blank but for the MirrorPointComp that CutsceneService reaches into.
		foreach (string name in ("atk_01 atk_ultra atk_ultra_hurt skill_01 hurt_01 die revive clear clean_enemy open open_boss open_not_first_wave open_without_enemy win_wait_time"
			+ " reset_all_state reset_state_enemy reset_state_self ultra_skill_look_Self ultra_skill_look_Opponent boss_fly boss_fly_big lazy_Opponent lazy_Self_1 lazy_Self_2 lazy_Self_3"
			+ " combo_buff combo_buff_no_effect combo_hit combo_hit_no_effect combo_hurt combo_hurt_no_effect combo_recovery combo_recovery_no_effect"
			+ " turn_round_Self_1 turn_round_Self_2 turn_round_Self_3 turn_round_back_Self_1 turn_round_back_Self_2 turn_round_back_Self_3"
			+ " change_seat_inside_1 change_seat_inside_2 change_seat_inside_3 change_seat_outside_1 change_seat_outside_2 change_seat_outside_3"
			+ " coop_skill_look_Opponent_1 coop_skill_look_Opponent_2 coop_skill_look_Opponent_3 coop_skill_look_reset_Opponent_1 coop_skill_look_reset_Opponent_2 coop_skill_look_reset_Opponent_3").Split(' '))
		{
			GameObject cutscene = Host.NewPrefab("p_c_" + name);
			cutscene.AddComponent(Type.GetType("MirrorPointComp, Game"));
			Host.Assets["Package/p_c_" + name] = cutscene;
		}
		// The life-steal paths (GameCommon group) BattleEffectService takes from p_c_life_stolen: a Curve per seat pair, "LS_Curve_S1O2" and the like.
		GameObject stolen = Host.NewPrefab("p_c_life_stolen");
		foreach (string pair in new[] { "S1O1", "S1O2", "S1O3", "S2O1", "S2O2", "S2O3", "S3O1", "S3O2", "S3O3", "S1S2", "S1S3", "S2S3", "O1O2", "O1O3", "O2O3" })
		{
			GameObject path = Host.NewPrefab("LS_Curve_" + pair);
			path.transform.parent = stolen.transform;
			path.AddComponent(Type.GetType("Curve, Game"));
		}
		Host.Assets["GameCommon/p_c_life_stolen"] = stolen;
		// Each battle pet's root (p_SelfPlayer, p_OpponentPlayer, p_FriendPlayer), holding the effect dummies BattlePetEffectComp looks up.
		foreach (string side in new[] { "Self", "Opponent", "Friend" })
		{
			GameObject root = Host.NewPrefab("p_" + side + "Player");
			foreach (string dummy in new[] { "fx_s_t", "fx_s_m", "fx_s_d", "fx_camera_f_down", "fx_camera_f", "fx_camera_f_body", "camera_fx" })
				Host.NewPrefab(dummy).transform.parent = root.transform;
			Host.Assets["Scene/p_" + side + "Player"] = Host.Assets["common/p_" + side + "Player"] = root;
		}
		// The cutscene viewer's cutscene (a one-second Cutscene, its MirrorPointComp as the battle's), its
		// element pedestal (the child named after the file less "p_" that it shows, with the FxComponent it plays).
		GameObject viewer = Host.NewPrefab("cutscene_viewer");
		viewer.AddComponent(Type.GetType("MirrorPointComp, Game"));
		viewer.AddComponent<Cutscene>()._Duration = 1f;
		Host.Assets["Package/cutscene_viewer"] = viewer;
		GameObject pedestal = Host.NewPrefab("p_scene_pedestal_f001");
		GameObject shown = Host.NewPrefab("scene_pedestal_f001");
		shown.transform.parent = pedestal.transform;
		shown.AddComponent(Type.GetType("FxComponent, Game"));
		Host.Assets["ANIM/p_scene_pedestal_f001"] = pedestal;
		// The viewer's pet model, on its idle animation.
		GameObject model = Host.NewPrefab("m_f001a");
		model.AddComponent<Animation>().clip = (AnimationClip)Resources.Load("idle_01", typeof(AnimationClip));
		Host.Assets["ANIM/m_f001a"] = model;
		// The lucky soul's glow, whose FxComponent LuckySoulSystemUIComp sets up; the arena result's victory and smoke (ArenaBattleFinishUIComp), the tame page's flower (TamePetUIComp)
		// and a battle pet's defence and skill effects (BattlePetEffectComp, rescaled in a boss wave) likewise.
		foreach (string fx in new[] { "p_e_luckysoul001", "p_e_victory01", "p_e_smoke_0", "p_e_flower_01", "p_e_def001", "p_e_oth004" })
		{
			GameObject glow = Host.NewPrefab(fx);
			glow.AddComponent(Type.GetType("FxComponent, Game"));
			Host.Assets["Fx/" + fx] = glow;
		}
		// The gashapon result's reward effects (GashaponResultUIComp): p_e_gashapon_<grade> for a pet, p_e_treasure_h/l for an item, each an
		// FxComponent whose _GameObjects the page reads by position (1 and 2 show the icon, 3 and 4 the name and count).
		foreach (string fx in new[] { "p_e_gashapon_s", "p_e_gashapon_a", "p_e_gashapon_b", "p_e_gashapon_c", "p_e_gashapon_d", "p_e_gashapon_e", "p_e_treasure_h", "p_e_treasure_l" })
		{
			GameObject reward = Host.NewPrefab(fx);
			GameObject[] parts = new GameObject[5];
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = Host.NewPrefab(fx + "_" + i);
				parts[i].transform.parent = reward.transform;
				if (i == 1 || i == 2) parts[i].AddComponent<ParticleSystemRenderer>();
			}
			Component comp = reward.AddComponent(Type.GetType("FxComponent, Game"));
			comp.GetType().GetField("_GameObjects").SetValue(comp, parts);
			Host.Assets["Fx/" + fx] = reward;
		}
	}

	/// <summary>Creates the objects of the scene NAME; an unknown scene holds nothing.</summary>
	public static void LoadScene(string name)
	{
		Prefabs();
		string[][] objects;
		if (!Scenes.TryGetValue(name, out objects))
		{
			Debug.LogWarning("Player: scene '" + name + "' has no objects here");
			return;
		}
		foreach (string[] o in objects)
		{
			if (GameObject.Find(o[0]) != null) continue;
			// "Parent/Child" is a child of an object made before it.
			int slash = o[0].LastIndexOf('/');
			GameObject go = new GameObject(o[0].Substring(slash + 1));
			if (slash >= 0) go.transform.parent = GameObject.Find(o[0].Substring(0, slash)).transform;
			if (o[0] == "Main Camera") go.tag = "MainCamera";
			// Inactive while its components are added, so the inspector settings are in place before Awake.
			go.SetActive(false);
			for (int i = 1; i < o.Length; i++)
			{
				if (o[i].StartsWith("tag=")) { go.tag = o[i].Substring(4); continue; }
				string[] setting = o[i].Split('=', 2);
				string typeName = setting.Length == 1 ? setting[0] : setting[0].Substring(0, setting[0].LastIndexOf('.'));
				Type type = Type.GetType("UnityEngine." + typeName + ", UnityEngine") ?? Type.GetType(typeName + ", Game");
				if (type == null) { Debug.LogError("Player: no component type " + typeName); continue; }
				if (setting.Length == 1) { go.AddComponent(type); continue; }
				string member = setting[0].Substring(typeName.Length + 1);
				System.Reflection.FieldInfo field = type.GetField(member);
				if (field != null) field.SetValue(go.GetComponent(type), Value(field.FieldType, setting[1]));
				else type.GetProperty(member).SetValue(go.GetComponent(type), Value(type.GetProperty(member).PropertyType, setting[1]));
			}
			go.SetActive(true);
		}
	}

	// An inspector value: a scene object by name (or its component), an asset by name, JSON for a list of records, comma-separated items for an array.
	static object Value(Type t, string v)
	{
		if (t == typeof(GameObject)) return GameObject.Find(v);
		if (typeof(Component).IsAssignableFrom(t)) return GameObject.Find(v).GetComponent(t);
		if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return Resources.Load(v, t);
		if (v.StartsWith("[") || v.StartsWith("{")) return LitJson.JsonMapper.ToObject(v, t);
		if (t.IsArray) { string[] items = v.Split(','); Array a = Array.CreateInstance(t.GetElementType(), items.Length); for (int i = 0; i < items.Length; i++) a.SetValue(Value(t.GetElementType(), items[i]), i); return a; }
		return t.IsEnum ? Enum.Parse(t, v) : Convert.ChangeType(v, t);
	}

	public static int Main(string[] args)
	{
		string scene = "Title";
		int frames = int.MaxValue;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--scene") scene = args[++i];
			if (scene == "GameFlowTest") { UseTestBuild(); scene = "Title"; }
			else if (args[i] == "--frames") frames = int.Parse(args[++i]);
		}

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() => { string l; while ((l = Console.In.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); });
		reader.IsBackground = true;
		reader.Start();

		// The device's preferences (the saved account, options) are kept between runs.
		PlayerPrefs.File = System.IO.Path.Combine(Host.DataFolder, "PlayerPrefs.json");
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
				else if (w.Length == 2 && w[0] == "type") Host.Type(w[1]);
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

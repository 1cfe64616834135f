// Runs the game in-process as the Player does (the Player's own scene table), with the game server
// stand-in on a free loopback port. Each test that runs the game starts with Fresh.Run() (a new program's static state).
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class GameRun : IDisposable
	{
		public readonly GameServer.Server Server;
		readonly System.IO.StringWriter mLog = new System.IO.StringWriter();
		// Its writes lock the synchronized writer itself, so reading the log locks the same object.
		readonly System.IO.TextWriter mOut;
		readonly System.IO.TextWriter mConsole = Console.Out;
		readonly string[][] mTitle;

		/// <summary>Starts the server stand-in (unless withServer is false; its data from dataDir if given) and the Title scene.</summary>
		public GameRun(bool withServer = true, string scene = "Title", string dataDir = null)
		{
			Host.Reset();
			// Debug.Log and the server's log lines are kept for the test to read.
			mOut = System.IO.TextWriter.Synchronized(mLog);
			Console.SetOut(mOut);
			mTitle = Program.Scenes["Title"];
			if (withServer)
			{
				Server = new GameServer.Server(dataDir);
				int port = Server.Start(0);
				// The scene's inspector, as the Player sets it, also points the client at this run's server.
				List<string[]> title = new List<string[]>(mTitle);
				int setting = title.FindIndex(o => o[0] == "GameSettingComp");
				title[setting] = new List<string>(title[setting]) { "GameSettingComp._ServerIP=127.0.0.1", "GameSettingComp._ServerPort=" + port }.ToArray();
				Program.Scenes["Title"] = title.ToArray();
				// The config's download address (the server stand-in serves the downloads on its port) points at this run's server.
				string config = System.IO.File.ReadAllText(System.IO.Path.Combine(Host.RootFolder, "Resources", "Config", "config.xml"));
				Host.Assets["Config/config"] = new TextAsset(config.Replace("9339", port.ToString()));
			}
			Host.SceneLoader = Program.LoadScene;
			if (scene == "Title") Program.LoadScene(scene);
			else Application.LoadLevel(scene);
		}

		/// <summary>Runs frames until the condition holds (true) or maxFrames pass (false); frames keep real-time pace for the server's replies.</summary>
		public bool Until(Func<bool> condition, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Host.Frame();
				System.Threading.Thread.Sleep(5);
			}
			return condition();
		}

		/// <summary>The button's own click event, as a press and release on it raises it.</summary>
		public static void Press(string path)
		{
			string[] parts = path.Split(new[] { '/' }, 2);
			Cyterix.BaseUI ui = Cyterix.InstanceService<Cyterix.GuiService>.Instance.GetWidget(parts[0]);
			if (parts.Length > 1) ui = ui.GetChild(parts[1]);
			Cyterix.Button button = (Cyterix.Button)ui;
			button.OnMouseClick(button);
		}

		/// <summary>
		/// From a fresh run (or after a logout): the Login screen's own buttons log in (a demo login;
		/// on the first run the download question is answered OK) and the player data loads. True once
		/// the code has moved on to Menu or, for a new player, to CreatePlayerData.
		/// </summary>
		public bool Login()
		{
			// The screen takes input once the version check passed and the server list is loaded.
			if (!Until(() => Application.loadedLevelName == "Login" && Cyterix.InstanceService<Cyterix.GuiService>.Instance.GetWidget("LoginMainUI") != null
				&& !Cyterix.InstanceService<VersionService>.IsNull() && Cyterix.InstanceService<VersionService>.Instance.IsGameVersionRun
				&& CyterixNetwork.TableAssetManifest != null, 600)) return false;
			Until(() => false, 5);
			Press("LoginMainUI");
			if (Cyterix.InstanceService<LoginService>.Instance.LoginType == LoginType.none)
			{
				Press("LoginMainUI/LoginType/DemoLogin_Button");
				if (Cyterix.InstanceService<GameMessageBox>.Instance.IsVisible) Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
			}
			return Until(() => Application.loadedLevelName == "Menu" || Application.loadedLevelName == "CreatePlayerData", 1500);
		}

		/// <summary>
		/// Login(), then on a first run the create screen gives the name (the server adds the starting
		/// pets) and its "created" message is confirmed. True once Menu is loaded with the player's data.
		/// </summary>
		public bool LoginToMenu(string name = "Tester")
		{
			if (!Login()) return false;
			if (Application.loadedLevelName == "CreatePlayerData")
			{
				if (!Until(() => Cyterix.InstanceService<Cyterix.GuiService>.Instance.GetWidget("CreatePlayerUI") != null, 300)) return false;
				CreatePlayer(name);
				// The code's own "created" message, then its OK leads to Menu.
				if (!Until(() => PlayerDataService.Instance.SelfName == name && Cyterix.InstanceService<GameMessageBox>.Instance.IsVisible, 600)) return false;
				Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
				if (!Until(() => Application.loadedLevelName == "Menu", 1500)) return false;
			}
			return Until(() => PlayerDataService.Instance.SelfPlayerData != null && !string.IsNullOrEmpty(PlayerDataService.Instance.SelfName), 300);
		}

		/// <summary>The create screen: the name typed into its name box, then its create button.</summary>
		public static void CreatePlayer(string name)
		{
			Cyterix.BaseUI ui = Cyterix.InstanceService<Cyterix.GuiService>.Instance.GetWidget("CreatePlayerUI");
			((Cyterix.EditText)ui.GetChild("PlayerName_Panel/NameBg_Image/InputName_Text")).Text = name;
			Press("CreatePlayerUI/PlayerName_Panel/OK_Button");
		}

		public string Log { get { lock (mOut) return mLog.ToString(); } }

		public bool Logged(string text) { return Log.Contains(text); }

		public void Dispose()
		{
			Program.Scenes["Title"] = mTitle;
			Host.Assets.Remove("Config/config");
			Host.Reset();
			Console.SetOut(mConsole);
			if (Server != null) Server.Stop();
		}
	}
}

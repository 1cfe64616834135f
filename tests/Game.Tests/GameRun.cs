// Runs the game in-process as the Player does (the Player's own scene table), with the game server
// stand-in on a free loopback port. Tests share the engine's static state, so they run one at a time.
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
		readonly System.IO.TextWriter mConsole = Console.Out;
		readonly string[][] mTitle;

		/// <summary>Starts the server stand-in (unless withServer is false) and the Title scene.</summary>
		public GameRun(bool withServer = true, string scene = "Title")
		{
			Host.Reset();
			// Debug.Log and the server's log lines are kept for the test to read.
			Console.SetOut(System.IO.TextWriter.Synchronized(mLog));
			mTitle = Program.Scenes["Title"];
			if (withServer)
			{
				Server = new GameServer.Server();
				int port = Server.Start(0);
				// The scene's inspector points the client at this run's server.
				List<string[]> title = new List<string[]>(mTitle);
				title[title.FindIndex(o => o[0] == "GameSettingComp")] = new[] { "GameSettingComp", "GameSettingComp", "GameSettingComp._ServerIP=127.0.0.1", "GameSettingComp._ServerPort=" + port };
				Program.Scenes["Title"] = title.ToArray();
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

		public string Log { get { lock (mLog) return mLog.ToString(); } }

		public bool Logged(string text) { return Log.Contains(text); }

		public void Dispose()
		{
			Program.Scenes["Title"] = mTitle;
			Host.Reset();
			Console.SetOut(mConsole);
			if (Server != null) Server.Stop();
		}
	}
}

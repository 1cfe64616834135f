using System;
using System.Collections.Generic;
using Cyterix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ToolsTests
	{
		/// <summary>The test build (Title, GameFlow in test mode).</summary>
		static GameRun TestBuild()
		{
			Program.UseTestBuild();
			return new GameRun();
		}

		[Fact]
		public void CheatConsoleSendsItsParametersToTheServer()
		{
			if (Fresh.Run()) return;
			using (GameRun run = TestBuild())
			{
				// GameFlow's test buttons: "LoadScene", then TestLayoutScene (the tenth scene button), which holds the cheat console.
				Assert.True(run.Until(() => Application.loadedLevelName == "GameFlow" && GameObject.Find("GameFlowMain").GetComponent<GameFlowMain>().IsInited, 300), run.Log);
				Host.Click(1005, 708);
				run.Until(() => false, 3);
				Host.Click(1005, 458);
				Assert.True(run.Until(() => Application.loadedLevelName == "TestLayoutScene" && !CheatService.IsNull() && CheatService.Instance.IsInited, 300), run.Log);

				SmartFoxService sfs = InstanceService<SmartFoxService>.Instance;
				sfs.IP = "127.0.0.1";
				sfs.Port = run.Server.Port;
				sfs.ConnectToServer();
				run.Until(() => false, 20);
				sfs.LoginToServer("GameZone", "cheater", "pass", false);
				Assert.True(run.Until(() => run.Logged("GameServer: login cheater"), 200), run.Log);
				run.Until(() => false, 10);

				// Three clicks on the cheat button open the console: Add Resource (first row) sends its four
				// amounts, the coin one (second parameter row) typed anew in the input box; Add Pet (second
				// row) its pet id; OK runs the command and closes the console.
				OpenCheatConsole(run);
				Host.Click(440, 594);
				run.Until(() => false, 5);
				Host.Click(830, 520);
				run.Until(() => false, 5);
				Host.Click(640, 410);
				for (int i = 0; i < 4; i++) Host.Key("Backspace");
				Host.Type("7");
				Host.Click(540, 310);
				Host.Click(730, 110);
				Assert.True(run.Until(() => run.Logged("GameServer: cheat add resource 100,7,10,10"), 200), run.Log);
				OpenCheatConsole(run);
				Host.Click(440, 500);
				run.Until(() => false, 5);
				Host.Click(730, 110);
				Assert.True(run.Until(() => run.Logged("GameServer: cheat add pet 1002"), 200), run.Log);
				// The answers reach CheatService's handler, not LoadPlayerData's.
				run.Until(() => false, 10);
				Assert.DoesNotContain("Exception", run.Log);
			}
		}

		static void OpenCheatConsole(GameRun run)
		{
			// Clicks slower than a double click (0.3 s), all three within 3 s.
			for (int i = 0; i < 3; i++) { Host.Click(1270, 660); run.Until(() => false, 15); }
			Assert.True(InstanceService<GuiService>.Instance.GetWidget("CheatUI").IsVisible, run.Log);
		}

		[Theory]
		[InlineData("test")]
		[InlineData("TestListbox")]
		[InlineData("ViewerUI")]
		public void TestScenesStartOnTheirOwnAndLoadTheirLayouts(string scene)
		{
			using (GameRun run = new GameRun(withServer: false, scene: scene))
			{
				Assert.True(run.Until(() => !GuiService.IsNull() && InstanceService<GuiService>.Instance.GetWidget("Reward_List") is ListBox, 300), run.Log);
				// A drag with the mouse reaches TestMain's list (ListBoxComp) without a fault.
				Host.Click(200, 300);
				run.Until(() => false, 5);
				Assert.DoesNotContain("Exception", run.Log);
			}
		}

		[Fact]
		public void AvatarViewerPlaysItsAnimationOnP()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun(withServer: false, scene: "AvatarViewer"))
			{
				Assert.True(run.Until(() => GameObject.Find("AvatarViewerMain") != null && GameObject.Find("AvatarViewerMain").GetComponent<AvatarViewerMain>().IsInited, 300), run.Log);
				Animation avatar = GameObject.Find("Avatar").GetComponent<Animation>();
				Assert.False(avatar.IsPlaying("idle_01"));
				Host.Key("P");
				Assert.True(run.Until(() => avatar.IsPlaying("idle_01"), 10), run.Log);
			}
		}

		[Fact]
		public void TestBuildGameFlowButtonsLeadToThePrototypeScene()
		{
			if (Fresh.Run()) return;
			using (GameRun run = TestBuild())
			{
				Assert.True(run.Until(() => Application.loadedLevelName == "GameFlow" && GameObject.Find("GameFlowMain").GetComponent<GameFlowMain>().IsInited, 300), run.Log);
				// "LoadScene", then Prototype (the fifth scene button): its pet selector screen.
				Host.Click(1005, 708);
				run.Until(() => false, 3);
				Host.Click(1005, 583);
				Assert.True(run.Until(() => Application.loadedLevelName == "Prototype" && InstanceService<GuiService>.Instance.GetWidget("PetSelectorUI") != null, 300), run.Log);
				Assert.NotNull(InstanceService<GuiService>.Instance.GetWidget("PetSelectorUI").GetComponent<PetSelectorComp>());
			}
		}

		[Fact]
		public void BenchmarkButtonsRunTheirClientsAndPrintTheResults()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun(scene: "Benchmark"))
			{
				// The benchmark takes the server's address from SmartFoxService when it starts.
				Assert.True(run.Until(() => !SmartFoxService.IsNull(), 30), run.Log);
				InstanceService<SmartFoxService>.Instance.Port = run.Server.Port;
				Assert.True(run.Until(() => GameObject.Find("BenchmarkMain").GetComponent<BenchmarkMain>().IsInited, 300), run.Log);
				// Its OnGUI buttons, one under the other from the top left: Start_Login first, Buy_Item fifth.
				Host.Click(100, 695);
				Assert.True(run.Until(() => run.Logged("Benchmark finished: succeed 1/1"), 300), run.Log);
				Host.Click(100, 535);
				Assert.True(run.Until(() => run.Logged("GameServer: TransactionService/EVENT_BUY_STORE_ITEM") && run.Log.Split("Benchmark finished: succeed 1/1").Length == 3, 300), run.Log);
			}
		}

		[Fact]
		public void AStarFindsTheCheapestPathAroundAWall()
		{
			if (Fresh.Run()) return;
			// 0 is open ground, 5 a wall; the wall in column 1 leaves a gap at the bottom row.
			int[][] grid = { new[] { 0, 5, 0 }, new[] { 0, 5, 0 }, new[] { 0, 0, 0 } };
			AStar search = new AStar(grid, AStar.Constants.getDefaultConstants(), new AStar.Location(0, 0), new AStar.Location(0, 2));
			CyterixSTL.List<AStar.Node> path = search.AStarSearch(null);
			Assert.NotNull(path);
			string[] steps = Array.ConvertAll(path.ToArray(), n => n.location.x + "," + n.location.y);
			Assert.Equal(new[] { "0,0", "1,0", "2,0", "2,1", "2,2", "1,2", "0,2" }, steps);
		}
	}
}

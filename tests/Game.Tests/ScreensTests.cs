using System;
using System.Collections.Generic;
using System.Security;
using Cyterix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The menu, the world map, the adventure screens and the tutorial.</summary>
	public class ScreensTests
	{
		static IEnumerable<SecurityElement> All(SecurityElement e)
		{
			yield return e;
			if (e.Children != null)
				foreach (SecurityElement c in e.Children)
					foreach (SecurityElement d in All(c)) yield return d;
		}

		static MenuMainUIComp Menu { get { return MenuMainUIComp.Instance; } }

		/// <summary>A new player on the world map; tutorialDone leaves the tutorial mission out of the new account.</summary>
		static void ToWorldMap(GameRun run, bool tutorialDone)
		{
			// The new account starts with the tutorial mission only when asked (GameServer.NewPlayerTutorial).
			run.Server.NewPlayerTutorial = !tutorialDone;
			Assert.True(run.LoginToMenu(), run.Log);
			Assert.True(run.Until(() => Menu != null, 100), run.Log);
			run.Until(() => false, 10);
			// The menu reopens on the page left last (a static of MenuMainUIComp, kept between runs in this process).
			if (tutorialDone && Menu.CurrentPage != MenuMainUIComp.PageType.WorldMapUIVisible)
				Menu.ChangePage(MenuMainUIComp.PageType.WorldMapUIVisible, true);
			run.Until(() => false, 10);
		}

		/// <summary>World map, adventure button, fantasy-world gate: the place map.</summary>
		static void ToPlaceMap(GameRun run)
		{
			GameRun.Press("WorldMapUI_Panel/StartAdventure_Button");
			Assert.True(run.Until(() => Menu.CurrentPage == MenuMainUIComp.PageType.AreaSelectUIVisible, 200), run.Log);
			run.Until(() => false, 10);
			GameRun.Press("AreaSelectUI_Panel/Area_Panel/FantasyWorldGateway_Button");
		}

		/// <summary>A place button of the fantasy-world map, then its mission list's first mission.</summary>
		static void ToMissionContent(GameRun run, string placeButton, int missionId)
		{
			Assert.True(run.Until(() => Menu.CurrentPage == MenuMainUIComp.PageType.PlaceSelectUIVisible, 200), run.Log);
			run.Until(() => false, 10);
			GameRun.Press("PlaceSelectUI_Panel/PlaceSelectMap_Panel/" + placeButton);
			Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.MissionSelectUIVisible, 200), run.Log);
			run.Until(() => false, 10);
			ListBox list = (ListBox)InstanceService<GuiService>.Instance.GetWidget("MissionSelectUI_Panel").GetChild("MissionSelect_Panel/MissionList_Listbox");
			Assert.Equal(1, list.ItemCount);
			Assert.Equal(missionId, ((player_mission.row)list.ItemDataList[0]).mission_id);
			list.GetComponentsInChildren<ListItem>()[0].ItemExecute(missionId);
			Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.MissionContentUIVisible, 200), run.Log);
			run.Until(() => false, 10);
		}

		/// <summary>
		/// MenuMainUIComp opens each page by firing "&lt;PageType&gt;_Event" (and each sub-page by
		/// "&lt;SubPageType&gt;_Event"): the menu's layout, read by the game's own LayoutService, must hold
		/// an event for every page, and the components its screens name must exist.
		/// </summary>
		[Fact]
		public void MenuLayoutHoldsAnEventForEveryPageAndItsComponentsExist()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun(withServer: false))
			{
				Assert.True(run.Until(() => Application.loadedLevelName == "Login", 300), run.Log);
				SecurityElement menu = InstanceService<LayoutService>.Instance.LoadLayoutToXml("MenuMainUI").ToXml();
				HashSet<string> events = new HashSet<string>();
				foreach (SecurityElement e in All(menu))
					if (e.Tag == "Event") events.Add(e.Attribute("name"));
				foreach (string page in Enum.GetNames(typeof(MenuMainUIComp.PageType)))
					if (page != "None") Assert.Contains(page + "_Event", events);
				foreach (string page in Enum.GetNames(typeof(MenuMainUIComp.SubPageType)))
					if (page != "None") Assert.Contains(page + "_Event", events);

				foreach (string file in new[] { "MenuMainUI", "NormalityUI", "MainFunctionUI", "WorldMapUI", "AdventureUI", "AreaSelectUI", "PlaceSelectUI", "HumanWorldUI",
					"MissionSelectUI", "MissionListItem", "EliteMissionSelectUI", "EliteMissionListItem", "MissionContentUI", "AdventurePreparationUI", "ApTeamListItem", "ApFriendListItem", "AdvSystemMainUI", "AdvSystemTransitionsUI", "TeachDialogMainUI", "TeachMaskMainUI", "PetsChooseOne", "SubMenuUI", "PlayerInformationUI" })
				{
					SecurityElement xml = InstanceService<LayoutService>.Instance.LoadLayoutToXml(file).ToXml();
					foreach (SecurityElement e in All(xml))
						if (e.Tag == "Property" && (e.Attribute("key") == "Component" || e.Attribute("key") == "UserComp"))
							Assert.True(GuiService.GetType(e.Attribute("value")) != null, file + ": " + e.Attribute("value"));
				}
			}
		}

		/// <summary>The menu opens on the world map; its adventure button asks StartAdventure and opens the area page, the area behind an uncleared mission locked.</summary>
		[Fact]
		public void MenuOpensOnTheWorldMapAndTheAdventureButtonOpensTheAreas()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				ToWorldMap(run, true);
				// The player's icon opens the information window on the player's name.
				GameRun.Press("WorldMapUI_Panel/PlayerInfo_Panel/PetIcon_Button");
				run.Until(() => false, 10);
				BaseUI info = InstanceService<GuiService>.Instance.GetWidget("PlayerInformationUI_Panel");
				Assert.True(info.IsVisible, run.Log);
				Assert.Equal(InstanceService<PlayerDataService>.Instance.SelfName, ((EditText)info.GetChild("Bg_Image/PlayerName_Text")).Text);
				GameRun.Press("PlayerInformationUI_Panel/Bg_Image/Close_Button");
				GameRun.Press("WorldMapUI_Panel/StartAdventure_Button");
				Assert.True(run.Until(() => Menu.CurrentPage == MenuMainUIComp.PageType.AreaSelectUIVisible, 200), run.Log);
				Assert.True(run.Logged("GameServer: StageService/EVENT_START_ADVENTURE"), run.Log);
				// Area 3 opens after mission 10102, which a new player has not cleared; area 2 is open.
				Assert.Contains(3, InstanceService<StageService>.Instance.LockAreaList);
				Assert.DoesNotContain(2, InstanceService<StageService>.Instance.LockAreaList);
			}
		}

		/// <summary>
		/// The adventure: gate, place, mission, team and start: the place lists only its first mission (the
		/// next one opens once it is cleared), StartMission is answered and the Battle scene loads. The start page's
		/// Return first goes back to the mission page, whose Enter (a click: an Enter left off takes none) opens it again.
		/// </summary>
		[Fact]
		public void AdventureFromPlaceToMissionAndTeamStartsTheBattle()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				ToWorldMap(run, true);
				ToPlaceMap(run);
				ToMissionContent(run, "Place_03_Button", 10101);
				Assert.Equal(new[] { 10101 }, new List<int>(InstanceService<StageService>.Instance.MissionDictionary[101].Keys).ToArray());
				GameRun.Press("MissionContentUI_Panel/Frame_Panel/EnterMission_Button");
				Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.AdventurePreparationUIVisible, 300), run.Log);
				run.Until(() => false, 10);
				GameRun.Press("AdventurePreparationUI_Panel/Frame_Panel/Return_Button");
				run.Until(() => false, 10);
				Host.Click(930, 145);
				Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.AdventurePreparationUIVisible, 300), run.Log);
				run.Until(() => false, 10);
				GameRun.Press("AdventurePreparationUI_Panel/Frame_Panel/StartMission_Button");
				Assert.True(run.Until(() => Application.loadedLevelName == "Battle", 300), run.Log);
				Assert.True(run.Logged("GameServer: StageService/EVENT_START_MISSION"), run.Log);
				Assert.Equal(10101, InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id);
				// The menu's bar went with its scene (after MenuMainUIComp), and its handlers on the services with it.
				foreach (Delegate d in new Delegate[] { InstanceService<PlayerFriendService>.Instance.OnRefreshInviterCount, PlayerDataService.Instance.SelfPlayerData.OnPlayerLevelChange })
					if (d != null) Assert.DoesNotContain(d.GetInvocationList(), h => h.Target is MainFunctionUIComp);
			}
		}

		/// <summary>
		/// A blank spot of the mission content page, then of the mission list its Return goes back to, takes the
		/// click itself: no place button of the map beneath asks its missions.
		/// </summary>
		[Fact]
		public void ABlankSpotOfTheMissionPagesAsksNoOtherPlace()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				ToWorldMap(run, true);
				ToPlaceMap(run);
				ToMissionContent(run, "Place_03_Button", 10101);
				int asked = run.Log.Split("EVENT_GET_PLAYER_MISSION_LIST").Length;
				Host.Click(902, 446);
				run.Until(() => false, 30);
				GameRun.Press("MissionContentUI_Panel/Frame_Panel/Return_Button");
				Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.MissionSelectUIVisible, 200), run.Log);
				Host.Click(598, 250);
				run.Until(() => false, 30);
				Assert.Equal(asked, run.Log.Split("EVENT_GET_PLAYER_MISSION_LIST").Length);
			}
		}

		/// <summary>
		/// Not enough action points: entering a mission that costs more shows the code's own message and stays on the mission.
		/// It is reached after another place's list was left with the menu button, so that place's list is not the one shown.
		/// </summary>
		[Fact]
		public void EnteringAMissionWithoutEnoughActionPointsShowsTheMessage()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				ToWorldMap(run, true);
				ToPlaceMap(run);
				Assert.True(run.Until(() => Menu.CurrentPage == MenuMainUIComp.PageType.PlaceSelectUIVisible, 200), run.Log);
				run.Until(() => false, 10);
				GameRun.Press("PlaceSelectUI_Panel/PlaceSelectMap_Panel/Place_03_Button");
				Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.MissionSelectUIVisible, 200), run.Log);
				run.Until(() => false, 10);
				GameRun.Press("MainFunctionUI_Panel/Menu_Button");
				Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.None, 200), run.Log);
				// Place 102's mission 10201 costs 99 action points; a new player has 32.
				ToMissionContent(run, "Place_04_Button", 10201);
				GameRun.Press("MissionContentUI_Panel/Frame_Panel/EnterMission_Button");
				run.Until(() => false, 10);
				Assert.True(InstanceService<GameMessageBox>.Instance.IsVisible, run.Log);
				Assert.Equal(NameConvention.GetMessageStr(TextConfig.ActionPointNotEnough), ((EditText)InstanceService<GuiService>.Instance.GetWidget("GameMessageBox").GetChild("GameMessageBoxSkin/Message_Text")).Text);
				Assert.Equal(MenuMainUIComp.SubPageType.MissionContentUIVisible, Menu.CurrentSubPage);
				Assert.False(run.Logged("EVENT_START_MISSION"));
			}
		}

		/// <summary>
		/// Elite tries: the elite button lists elite mission 1001 (3 tries a day); its content shows
		/// 3/3 to a new player, and once the day's three clears are used entering is refused with the
		/// code's message and no StartMission, until a try is bought.
		/// </summary>
		[Fact]
		public void EliteMissionAllowsThreeTriesADay()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				ToWorldMap(run, true);
				ToPlaceMap(run);
				Assert.True(run.Until(() => Menu.CurrentPage == MenuMainUIComp.PageType.PlaceSelectUIVisible, 200), run.Log);
				run.Until(() => false, 10);
				GameRun.Press("PlaceSelectUI_Panel/EliteTrial_Button");
				Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible, 200), run.Log);
				run.Until(() => false, 10);
				ListBox list = (ListBox)InstanceService<GuiService>.Instance.GetWidget("EliteMissionSelectUI_Panel").GetChild("EliteMissions_Panel/EliteMission_Listbox");
				Assert.Equal(1, list.ItemCount);
				list.GetComponentsInChildren<ListItem>()[0].ItemExecute(1001);
				Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.MissionContentUIVisible, 200), run.Log);
				run.Until(() => false, 10);
				BaseUI content = InstanceService<GuiService>.Instance.GetWidget("MissionContentUI_Panel");
				Assert.Equal("3/3", ((EditText)content.GetChild("Frame_Panel/RemainingNumberImage/RemainingNumber_Text")).Text);

				// Three clears today, as the server's MissionEnd counts them.
				StageService stages = InstanceService<StageService>.Instance;
				stages.GetMissionById(1001).clear_count = 3;
				InstanceService<VipService>.Instance.OnRefreshChallengeNumber();
				Assert.Equal("0/3", ((EditText)content.GetChild("Frame_Panel/RemainingNumberImage/RemainingNumber_Text")).Text);
				GameRun.Press("MissionContentUI_Panel/Frame_Panel/EnterMission_Button");
				run.Until(() => false, 10);
				Assert.True(InstanceService<GameMessageBox>.Instance.IsVisible, run.Log);
				Assert.Equal(NameConvention.GetMessageStr(TextConfig.ReachedMaximumNumberOfChallenge), ((EditText)InstanceService<GuiService>.Instance.GetWidget("GameMessageBox").GetChild("GameMessageBoxSkin/Message_Text")).Text);
				Assert.False(run.Logged("EVENT_START_MISSION"));

				// A try bought from the page: its last box, closed by a click over the mission's reward buttons, leaves the page working.
				GameRun.Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
				GameRun.Press("MissionContentUI_Panel/Frame_Panel/RemainingNumberImage/BuyEliteTrialChallengeNumber_Button");
				run.Until(() => false, 5); // the OK/Cancel box puts its buttons back in its first frame, as a person sees it before a tap
				GameRun.Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
				Assert.True(run.Until(() => stages.CurrentPlayerMission.vip_elite_count == 1, 300), run.Log);
				Host.Click(640, 260);
				run.Until(() => false, 10);
				Host.Click(930, 145);
				Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.AdventurePreparationUIVisible, 300), run.Log);
			}
		}

		/// <summary>
		/// The next day (past the server's daily reset, midnight UTC) elite mission 1001's tries are back: the
		/// account's row, its three tries and a bought one used yesterday, shows 3/3 on its page, and the mission
		/// still counts as cleared before (no new mission on its place).
		/// </summary>
		[Fact]
		public void EliteMissionTriesComeBackTheNextDay()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				ToWorldMap(run, true);
				int yesterday = (int)DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeSeconds();
				run.Server.SyncPlayerTables(tables => tables["player_mission"] = new List<System.Text.Json.Nodes.JsonObject> { new System.Text.Json.Nodes.JsonObject
				{
					["id"] = 9001, ["mission_id"] = 1001, ["star"] = 3, ["clear_count"] = 3, ["clear_date"] = yesterday,
					["vip_elite_count"] = 1, ["vip_elite_date"] = yesterday, ["state"] = 0, ["_start_left_time"] = 0, ["_end_left_time"] = 0,
				} });
				ToPlaceMap(run);
				Assert.True(run.Until(() => Menu.CurrentPage == MenuMainUIComp.PageType.PlaceSelectUIVisible, 200), run.Log);
				Assert.Equal(0, InstanceService<StageService>.Instance.PlaceNewMissionCountDictionary[1]);
				run.Until(() => false, 10);
				GameRun.Press("PlaceSelectUI_Panel/EliteTrial_Button");
				Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible, 200), run.Log);
				run.Until(() => false, 10);
				ListBox list = (ListBox)InstanceService<GuiService>.Instance.GetWidget("EliteMissionSelectUI_Panel").GetChild("EliteMissions_Panel/EliteMission_Listbox");
				list.GetComponentsInChildren<ListItem>()[0].ItemExecute(1001);
				Assert.True(run.Until(() => Menu.CurrentSubPage == MenuMainUIComp.SubPageType.MissionContentUIVisible, 200), run.Log);
				run.Until(() => false, 10);
				Assert.Equal("3/3", ((EditText)InstanceService<GuiService>.Instance.GetWidget("MissionContentUI_Panel").GetChild("Frame_Panel/RemainingNumberImage/RemainingNumber_Text")).Text);
			}
		}

		/// <summary>
		/// The tutorial: a new player's tutorial mission starts by itself once the place map opens: it is
		/// sent with the tutorial team, its story dialog and Teach step are kept for the battle, and the Battle scene loads.
		/// </summary>
		[Fact]
		public void TutorialMissionStartsOnThePlaceMapAndLeadsToItsBattle()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				ToWorldMap(run, false);
				// On the world map the tutorial waits for the place map; a menu reopened elsewhere starts it at once.
				if (Menu != null && Menu.CurrentPage == MenuMainUIComp.PageType.WorldMapUIVisible)
					ToPlaceMap(run);
				Assert.True(run.Until(() => Application.loadedLevelName == "Battle", 300), run.Log);
				Assert.True(run.Logged("GameServer: StageService/EVENT_START_MISSION"), run.Log);
				Assert.Equal(TeachService.TeachFirstBattleMissionId, InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id);
				Assert.Equal(TeachService.TeachMissionTeam, InstanceService<BattleContentService>.Instance.BattlePlayerTeamID);
				// Event 1 (Dialog) went on to the chain's Battle event, its Dialog and Teach events kept for the battle.
				Assert.Equal(MissionEventType.Battle, Singleton<MissionEventService>.Instance.CurrentMissionEvent.type);
			}
		}

		/// <summary>
		/// The tutorial's step order: in its battle the mission's story dialog (adv_story_map
		/// group 1) plays first, then its Teach event: the wait for the first wave (teach 1), the
		/// tutorial dialog of teach_dialog group 1 (teach 2), the mask of group 2 (teach 3), then the
		/// starter pet choice (teach 4).
		/// </summary>
		[Fact]
		public void TutorialStepsRunInOrderInItsBattle()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				List<int> steps = new List<int>();
				GameUIEvent.OnTriggerTeach += (missionId, teachId) => steps.Add(teachId);
				ToWorldMap(run, false);
				if (Menu != null && Menu.CurrentPage == MenuMainUIComp.PageType.WorldMapUIVisible)
					ToPlaceMap(run);
				Assert.True(run.Until(() => Application.loadedLevelName == "Battle", 300), run.Log);
				Assert.Empty(steps);
				Assert.True(run.Until(() => InstanceService<GuiService>.Instance.GetWidget("AdvSystemMainUI") != null && InstanceService<GuiService>.Instance.GetWidget("AdvSystemMainUI").IsVisible, 600), run.Log);
				Assert.Equal("Elder", ((EditText)InstanceService<GuiService>.Instance.GetWidget("AdvSystemMainUI/talkbox/speaker")).Text);
				for (int i = 0; i < 20 && steps.Count == 0; i++)
				{
					GameRun.Press("AdvSystemMainUI/next");
					run.Until(() => false, 5);
				}
				Assert.Equal(new[] { 1 }, steps.ToArray());
				TeachService teach = InstanceService<TeachService>.Instance;
				Assert.True(run.Until(() => teach.CurrentTeach != null && teach.CurrentTeach.id == 2, 900), run.Log);
				Assert.Equal(BattlePeriodType.TeachDialog, InstanceService<BattleService>.Instance.CurrentPeriodType);
				// The fight waits behind the dialog: the wave's start effect ends once, so nothing sets the Battle period again.
				run.Until(() => false, 30);
				Assert.Equal(BattlePeriodType.TeachDialog, InstanceService<BattleService>.Instance.CurrentPeriodType);
				BaseUI dialog = InstanceService<GuiService>.Instance.GetWidget("TeachDialog_Panel");
				Assert.True(run.Until(() => dialog.IsVisible && ((EditText)dialog.GetChild("talkbox/dialogue")).Text.StartsWith("Your partner"), 100), run.Log);
				for (int i = 0; i < 20 && teach.CurrentTeach.id == 2; i++)
				{
					GameRun.Press("TeachDialog_Panel/next");
					run.Until(() => false, 5);
				}
				Assert.Equal(3, teach.CurrentTeach.id);
				Assert.True(run.Until(() => InstanceService<GuiService>.Instance.GetWidget("TeachMask_Panel") != null, 100), run.Log);
				GameRun.Press("TeachMask_Panel/next");
				// Then the starter choice (teach 4, custom): the pets of mission events 51-53, the middle one
				// first; confirming keeps its index for the victory report.
				Assert.True(run.Until(() => InstanceService<GuiService>.Instance.GetWidget("PetsChooseOne_Panel") != null, 100), run.Log);
				run.Until(() => false, 5);
				Assert.Equal("Rain Sprite", ((EditText)InstanceService<GuiService>.Instance.GetWidget("PetsChooseOne_Panel/Name_Panel/MonsterName_Text")).Text);
				GameRun.Press("PetsChooseOne_Panel/PetDetail_Panel/Confirm_Button");
				Assert.Equal(1, (int)teach.TeachSelectIndex);
				Assert.Equal(new[] { 1, 2, 3, 4 }, steps.ToArray());
				Assert.Equal(52, Singleton<MissionEventService>.Instance.RealCurrentMissionEvent.id);
			}
		}
	}
}

using System.Collections.Generic;
using Cyterix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BattleTests
	{
		/// <summary>
		/// Logs in, then starts mission 10101 (one Battle event: one wave of three npc pets) as the mission
		/// screen does; the periods the battle enters are recorded from the first one on.
		/// </summary>
		static List<BattlePeriodType> EnterBattle(GameRun run, int missionId = 10101)
		{
			Assert.True(run.LoginToMenu() && run.Until(() => GameMessageBox.Instance != null, 300), run.Log);
			StageService.Instance.CurrentPlayerMission = new player_mission.row { mission_id = missionId };
			StageService.Instance.SendStartMissionRequest(1, missionId);
			Assert.True(run.Until(() => Application.loadedLevelName == "Battle" && !BattleService.IsNull(), 600), run.Log);
			List<BattlePeriodType> periods = new List<BattlePeriodType>();
			BattleService.Instance.OnChangePeriodHandle += periods.Add;
			return periods;
		}

		static bool InBattlePeriod(List<BattlePeriodType> periods)
		{
			return periods.Contains(BattlePeriodType.Battle) && BattlePetOf(BattleSide.Opponent, 1) != null;
		}

		static BattlePetComp BattlePetOf(BattleSide side, int seat)
		{
			BattlePetComp pet = BattleService.Instance.GetBattlePet(side, seat);
			return pet != null && pet.PetData != null ? pet : null;
		}

		static buff.row Buff(int id)
		{
			return SkillService.Instance.GetBuff(id);
		}

		/// <summary>The reward pages' Close buttons, each once it shows and takes clicks: the second page closes to the Menu.</summary>
		static void CloseRewardPages(GameRun run)
		{
			foreach (string page in new[] { "BattleEndRewardFirstUI_Panel", "BattleEndRewardSecondUI_Panel" })
			{
				Button close = null;
				Assert.True(run.Until(() => Shown(page) && (close = (Button)GuiService.Instance.GetWidget(page).GetChild("Close_Button")).IsVisible && close.IsEnableMouseEvent && close.OnMouseClick != null, 1500), run.Log);
				close.OnMouseClick(close);
			}
			Assert.True(run.Until(() => Application.loadedLevelName == "Menu" && GameMessageBox.Instance != null, 600), run.Log);
		}

		[Fact]
		public void AMissionsBattleRunsItsPeriodsToTheEndThenMissionEndShowsTheRewardPages()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				List<BattlePeriodType> periods = EnterBattle(run);
				Assert.True(run.Until(() => run.Server.BattleLog.Contains("MissionEnd"), 3000), run.Log);
				Assert.True(run.Until(() => GuiService.Instance.GetWidget("BattleEndRewardFirstUI_Panel") != null, 300), run.Log);
				Assert.True(GuiService.Instance.GetWidget("BattleEndRewardFirstUI_Panel").IsVisible);

				// Prepare, create the wave, enter, fight (attacks, and the ultra skill once the energy is full), then end and close.
				Assert.Equal(new[] { BattlePeriodType.PrepareBattle, BattlePeriodType.CreatePet, BattlePeriodType.EnterBattle, BattlePeriodType.Battle }, periods.GetRange(0, 4));
				Assert.Contains(BattlePeriodType.Attack, periods);
				Assert.Equal(new[] { BattlePeriodType.BattleEnd, BattlePeriodType.BattleClosing }, periods.GetRange(periods.Count - 2, 2));
				Assert.True(BattleService.Instance.IsWin);
				Assert.All(BattleService.Instance.OpponentBattlePetList.FindAll(p => p.PetData != null), p => Assert.True(p.IsDead));
				// The lucky souls are asked for before the battle and reported after it, before MissionEnd.
				List<string> log = run.Server.BattleLog;
				Assert.True(log.IndexOf("AskLuckySoul") < log.IndexOf("BattleVictoryReport") && log.IndexOf("BattleVictoryReport") < log.IndexOf("MissionEnd"), string.Join(",", log));
				Assert.Equal(100, StageService.Instance.MissionEndData.rewardinfo[0].count);
			}
		}

		/// <summary>Mission 10102's second event is a boss battle (a 2002 between two 2001): its wave enters in the boss period (EnterBattle rescales the pets for it), fights, and the battle runs to its end.</summary>
		[Fact]
		public void ABossWaveRunsToTheBattlesEnd()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				List<BattlePeriodType> periods = EnterBattle(run, 10102);
				Assert.True(run.Until(() => BattleService.Instance.IsBossPeriod, 3000), run.Log);
				periods.Clear();
				Assert.True(run.Until(() => periods.Contains(BattlePeriodType.BattleClosing), 3000), run.Log);
				Assert.Equal(BattlePeriodType.EnterBattle, periods[0]);
				Assert.Contains(BattlePeriodType.Attack, periods);
			}
		}

		[Fact]
		public void GivingUpLosesTheBattleReportsItAndGoesBackToTheMenuWithoutMissionEnd()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				List<BattlePeriodType> periods = EnterBattle(run);
				Assert.True(run.Until(() => InBattlePeriod(periods), 600), run.Log);
				GameRun.Press("BattleMainUI/Battle_BgPanel/Menu_Button");
				Assert.True(GuiService.Instance.GetWidget("BattleMenuUI_Panel").IsVisible);
				GameRun.Press("BattleMainUI/BattleMenuUI_Panel/Bg_Image/GiveUpBattle_Button");
				GameRun.Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
				Assert.True(run.Until(() => Application.loadedLevelName == "Menu", 900), run.Log);
				Assert.False(BattleContentService.Instance == null);
				Assert.Contains("BattleFailed", run.Server.BattleLog);
				Assert.DoesNotContain("MissionEnd", run.Server.BattleLog);
				Assert.Contains(BattlePeriodType.BattleClosing, periods);
			}
		}

		[Fact]
		public void ABuffChangesTheStatUntilItsTimeRunsOut()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				List<BattlePeriodType> periods = EnterBattle(run);
				Assert.True(run.Until(() => InBattlePeriod(periods), 600), run.Log);
				BattlePetComp pet = BattlePetOf(BattleSide.Self, 1);
				// Buff 2: defence -30% for 3 seconds on a front seat.
				pet.AddBuff(null, Buff(2), BattlePetOf(BattleSide.Opponent, 1), BaseBattleBuff.TriggerType.Skill, 0);
				Assert.True(run.Until(() => pet.GetBuffDef() == -30, 5), run.Log);
				Assert.True(pet.IsHasDebuffState);
				// The debuff keeps its effect while its time (3 s on a front seat, counted while the pet's
				// turn gauge runs) goes down, and goes when the time is up.
				BaseBattleBuff debuff = pet.BuffList[2];
				Assert.Equal(3f, debuff.DestoryTime);
				float left = 3f;
				Assert.True(run.Until(() =>
				{
					// The opponents are kept alive, so the fight (and with it the countdown) does not end first.
					foreach (BattlePetComp opponent in BattleService.Instance.OpponentBattlePetList)
						if (opponent.PetData != null) opponent.Hp = opponent.MaxHP;
					if (!pet.BuffList.ContainsKey(2)) return true;
					Assert.Equal(-30f, pet.GetBuffDef());
					Assert.True(debuff.DestoryCountdownTime <= left);
					left = debuff.DestoryCountdownTime;
					return false;
				}, 1500), run.Log);
				Assert.InRange(left, 0f, 0.1f);
				Assert.Equal(0f, pet.GetBuffDef());
				Assert.False(pet.IsHasDebuffState);
			}
		}

		[Fact]
		public void DebuffImmunityKeepsASkillsDebuffOffAndDispelTakesALandedOneAway()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				List<BattlePeriodType> periods = EnterBattle(run);
				Assert.True(run.Until(() => InBattlePeriod(periods), 600), run.Log);
				BattlePetComp self = BattlePetOf(BattleSide.Self, 1);
				BattlePetComp opponent = BattlePetOf(BattleSide.Opponent, 1);
				// Skill 1006 puts buff 2 (defence -30%) on the pet it hits.
				PetSkill debuffSkill = new PetSkill { skill_row = SkillService.Instance.GetSkill(1006) };

				self.AddBuff(null, Buff(3), self, BaseBattleBuff.TriggerType.Skill, 0);
				Assert.True(run.Until(() => self.IsImmnuity(ImmnuityType.debuff), 5), run.Log);
				Assert.False(self.OnHit(opponent, debuffSkill, new[] { new AtkData { isHit = true } }));
				run.Until(() => false, 2);
				Assert.Equal(0, self.GetBuffDef());

				Assert.True(opponent.OnHit(self, debuffSkill, new[] { new AtkData { isHit = true } }));
				Assert.True(run.Until(() => opponent.GetBuffDef() == -30, 5), run.Log);
				opponent.AddBuff(null, Buff(4), self, BaseBattleBuff.TriggerType.Skill, 0);
				Assert.True(run.Until(() => opponent.GetBuffDef() == 0, 5), run.Log);
				Assert.False(opponent.IsHasDebuffState);
			}
		}

		/// <summary>
		/// The damages a pet's attack with the skill deals to the target, from BattlePetComp's own formula
		/// (OnFight; the effects that would play it are held back); misses are dropped.
		/// </summary>
		static HashSet<int> Damages(BattlePetComp attacker, BattlePetComp target, skill.row skillRow)
		{
			typeof(BattlePetComp).GetField("mAttackSkill", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(attacker, new PetSkill { skill_row = skillRow });
			BattlePetComp.OnFightFunPtr handle = attacker.OnFightHandle;
			attacker.OnFightHandle = null;
			HashSet<int> damages = new HashSet<int>();
			for (int i = 0; i < 200; i++)
			{
				AtkData hit = attacker.OnFight(new[] { target })[0][0];
				if (hit.isHit) damages.Add(hit.value);
			}
			attacker.OnFightHandle = handle;
			return damages;
		}

		/// <summary>The values ceil(base * rand / 100) for the shipped random range 90..110 (miscellaneous 1029, 1030).</summary>
		static HashSet<int> Spread(float baseDamage)
		{
			HashSet<int> values = new HashSet<int>();
			for (int r = 90; r <= 110; r++) values.Add(Mathf.CeilToInt(baseDamage * (r / 100f)));
			return values;
		}

		[Fact]
		public void AMagicAttacksDamageFollowsTheStatsAndTheElementAdvantage()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				List<BattlePeriodType> periods = EnterBattle(run);
				Assert.True(run.Until(() => InBattlePeriod(periods), 600), run.Log);
				// The opponent's front pet attacks the player's (pet 1001, Fire).
				BattlePetComp attacker = BattlePetOf(BattleSide.Opponent, 1);
				BattlePetComp target = BattlePetOf(BattleSide.Self, 1);
				skill.row magic = SkillService.Instance.GetSkill(1002);
				Assert.Equal(skill.SkillATKType.magic, magic.atk_type);
				Assert.Equal(Element.None, magic.element);

				// damage = ceil(MATK / (DEF * (defending ? 2 : 1)) * (atk_base + 1 * LV / 1) * ELM * rand%), from the
				// miscellaneous rows 1024-1030: MagicAtk_Para 1 and 1, suppress 1.5, resist 0.75, defence 2, rand 90..110.
				int matk = System.Math.Max(1, attacker.PetData.MAtk + (int)(attacker.PetData.MAtk * attacker.GetBuffMag() / 100f) + (int)attacker.GetBuffMagPoint());
				int def = System.Math.Max(1, target.PetData.Def + (int)(target.PetData.Def * target.GetBuffDef() / 100f) + (int)target.GetBuffDefPoint());
				float power = matk / (def * (target.IsDef ? 2f : 1f)) * (magic.atk_base + 1f * attacker.PetData.Level / 1);
				HashSet<int> neutral = Damages(attacker, target, magic);
				Assert.NotEmpty(neutral);
				Assert.Subset(Spread(power * (1f + attacker.PetData.GetElementAtk(Element.None) - target.PetData.GetElementDef(Element.None))), neutral);

				// The same skill in the element one step before the target's has the advantage: x1.5.
				Element element = target.PetData.Element == Element.Fire ? Element.Water : (Element)((int)target.PetData.Element - 1);
				Assert.True(element >= Element.Fire, target.PetData.Element.ToString());
				skill.row advantaged = new skill.row { id = magic.id, target = magic.target, direction = magic.direction, range = magic.range, atk_base = magic.atk_base,
					count = magic.count, hit = magic.hit, atk_type = magic.atk_type, type = magic.type, level = magic.level, element = element };
				HashSet<int> strong = Damages(attacker, target, advantaged);
				Assert.NotEmpty(strong);
				Assert.Subset(Spread(power * (1.5f + attacker.PetData.GetElementAtk(element) - target.PetData.GetElementDef(element))), strong);
				Assert.True(System.Linq.Enumerable.Min(strong) > System.Linq.Enumerable.Max(neutral));
			}
		}

		[Fact]
		public void ALuckySoulPickedInBattleIsReportedAndPaidWithTheMissionEnd()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				List<BattlePeriodType> periods = EnterBattle(run);
				// The souls of each wave come from AskLuckySoul before the battle; one flies in during the fight and is picked.
				Assert.True(run.Until(() => run.Server.BattleLog.Contains("AskLuckySoul") && BattleService.Instance.GetLuckSoulCreate(1) != null, 300), run.Log);
				Button soul = null;
				Assert.True(run.Until(() => (soul = (Button)GuiService.Instance.GetWidget("LuckySoulSystemUI_Panel").GetChild("LuckySoul")).IsEnable && soul.IsVisible, 1500), run.Log);
				soul.OnMousePress(soul);
				Assert.Equal(new[] { 1 }, StageService.Instance.LuckySoulContent.ToArray());
				Assert.True(run.Until(() => StageService.Instance.MissionEndData.lucky_soul_type != null, 3000), run.Log);
				Assert.Equal(new[] { 1 }, StageService.Instance.MissionEndData.lucky_soul_type);
				Assert.Equal(new[] { 10 }, StageService.Instance.MissionEndData.lucky_soul_value);
				// The second reward page flies the soul's coins in, then closes to the Menu.
				CloseRewardPages(run);
			}
		}

		/// <summary>
		/// A battle that raises the player's level (the mission's exp a whole level's worth): after its exp the
		/// second reward page waits on the level-up window (old and new level, old and new max action points),
		/// whose OK closes it into the rest of the page, which then closes to the Menu.
		/// </summary>
		[Fact]
		public void ABattleThatRaisesThePlayersLevelShowsTheLevelUpWindowThenTheRestOfTheRewardPage()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				run.Server.MissionExp = 200;
				EnterBattle(run);
				Button close = null;
				Assert.True(run.Until(() => Shown("BattleEndRewardFirstUI_Panel") && (close = (Button)GuiService.Instance.GetWidget("BattleEndRewardFirstUI_Panel").GetChild("Close_Button")).IsVisible && close.IsEnableMouseEvent && close.OnMouseClick != null, 3000), run.Log);
				close.OnMouseClick(close);
				Assert.True(run.Until(() => Shown("PlayerLevelUp_Panel"), 1500), run.Log);
				BaseUI window = GuiService.Instance.GetWidget("PlayerLevelUp_Panel").GetChild("LevelUpPanel");
				Assert.Equal("1", ((EditText)window.GetChild("SourceLevel_Image/SourceLevel_Text")).Text);
				Assert.Equal("2", ((EditText)window.GetChild("SourceLevel_Image/DestinationLevel_Image/DestinationLevel_Text")).Text);
				Assert.Equal("32", ((EditText)window.GetChild("ApTitle_Image/SourceAp_Text")).Text);
				Assert.Equal("34", ((EditText)window.GetChild("ApTitle_Image/SourceAp_Text/DestinationAp_Text")).Text);
				run.Until(() => false, 60);
				close = (Button)GuiService.Instance.GetWidget("BattleEndRewardSecondUI_Panel").GetChild("Close_Button");
				Assert.False(close.IsVisible);
				GameRun.Press("PlayerLevelUp_Panel/LevelUpPanel/OK_Button");
				Assert.False(Shown("PlayerLevelUp_Panel"));
				Assert.True(run.Until(() => close.IsVisible && close.IsEnableMouseEvent, 600), run.Log);
				close.OnMouseClick(close);
				Assert.True(run.Until(() => Application.loadedLevelName == "Menu", 600), run.Log);
			}
		}

		/// <summary>
		/// Action points come back on the server as the client counts them: one each restore period (resource
		/// row 3) since the last restore, here a period and 10 s ago on the server, so the mission's start
		/// answers that point less the mission's 5, and the rest of the period for the client's countdown.
		/// </summary>
		[Fact]
		public void AnActionPointRestoredOnTheServerSinceItsLastRestoreReachesTheClient()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.LoginToMenu() && run.Until(() => GameMessageBox.Instance != null, 300), run.Log);
				PlayerResource ap = PlayerDataService.Instance.GetPlayerResource(ResourceType.action_point);
				int period = ((resource.row)InstanceService<TableService>.Instance.GetTable(typeof(resource)).Find(3)).GetRestoreTimeToSecond();
				run.Server.SyncPlayerTables(tables => { tables["player_misc"][0]["action_point"] = 20; tables["player_misc"][0]["action_point_update"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - period - 10; });
				StageService.Instance.CurrentPlayerMission = new player_mission.row { mission_id = 10101 };
				StageService.Instance.SendStartMissionRequest(1, 10101);
				Assert.True(run.Until(() => ap.Value == 16, 300), run.Log);
				Assert.InRange(ap.RemainTime, period - 20, period - 10);
				run.Until(() => false, 60);
				Assert.Equal(16, ap.Value);
				// The countdown as many periods overdue as there is room below the max (the game asleep that long): one point more is due than fits, and the points stop at the max.
				ap.SetRemainTime(-(ap.MaxValue - 16) * period);
				Assert.True(run.Until(() => ap.Value != 16, 5), run.Log);
				Assert.Equal(ap.MaxValue, ap.Value);
			}
		}

		/// <summary>The world map's adventure, the fantasy world, the elite button and its mission 1001's page, as a player opens them.</summary>
		static void ToEliteMission(GameRun run)
		{
			MenuMainUIComp menu = null;
			Assert.True(run.Until(() => (menu = MenuMainUIComp.Instance) != null && GameMessageBox.Instance != null, 300), run.Log);
			run.Until(() => false, 10);
			if (menu.CurrentPage != MenuMainUIComp.PageType.WorldMapUIVisible) menu.ChangePage(MenuMainUIComp.PageType.WorldMapUIVisible, true);
			foreach (string button in new[] { "WorldMapUI_Panel/StartAdventure_Button", "AreaSelectUI_Panel/Area_Panel/FantasyWorldGateway_Button", "PlaceSelectUI_Panel/EliteTrial_Button" })
			{
				run.Until(() => false, 10);
				GameRun.Press(button);
			}
			Assert.True(run.Until(() => menu.CurrentSubPage == MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible, 200), run.Log);
			run.Until(() => false, 10);
			((ListBox)GuiService.Instance.GetWidget("EliteMissionSelectUI_Panel").GetChild("EliteMissions_Panel/EliteMission_Listbox")).GetComponentsInChildren<ListItem>()[0].ItemExecute(1001);
			Assert.True(run.Until(() => menu.CurrentSubPage == MenuMainUIComp.SubPageType.MissionContentUIVisible, 200), run.Log);
			run.Until(() => false, 10);
		}

		/// <summary>
		/// Elite mission 1001, its one wave a boss, won with no pet lost is worth three stars, which opens
		/// its raid on its page: the raid spends the account's one raid ticket and the mission's action points
		/// and pays the mission's rewards (its group: 200 coins), which the reward page shows; with no ticket
		/// left the page refuses the next raid itself (50453).
		/// </summary>
		[Fact]
		public void AnEliteMissionWonWithThreeStarsIsRaidedFromItsPageForATicketAndActionPoints()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.LoginToMenu(), run.Log);
				ToEliteMission(run);
				BaseUI raids = GuiService.Instance.GetWidget("MissionContentUI_Panel").GetChild("Frame_Panel/RaidsLeftUpBg");
				Assert.False(raids.IsVisible);
				StageService.Instance.SendStartMissionRequest(1, 1001);
				Assert.True(run.Until(() => !BattleService.IsNull() && BattleService.Instance.IsBossPeriod && BattleService.Instance.CurrentPeriodType == BattlePeriodType.Battle, 1500), run.Log);
				Assert.True(run.Until(() => run.Server.BattleLog.Contains("MissionEnd") && !StageService.Instance.IsWaitMissionEndResponse, 3000), run.Log);
				Assert.Equal(3, StageService.Instance.MissionEndData.evaluation);
				CloseRewardPages(run);
				ToEliteMission(run);
				raids = GuiService.Instance.GetWidget("MissionContentUI_Panel").GetChild("Frame_Panel/RaidsLeftUpBg");
				Assert.True(raids.IsVisible);
				long coins = System.Convert.ToInt64(PlayerDataService.Instance.GetSelfResource(ResourceType.coin));
				long ap = System.Convert.ToInt64(PlayerDataService.Instance.GetSelfResource(ResourceType.action_point));
				GameRun.Press("MissionContentUI_Panel/Frame_Panel/RaidsLeftUpBg/Raids_Button");
				Assert.True(run.Until(() => Shown("BattleEndRewardSecondUI_Panel"), 600), run.Log);
				EditText coin = (EditText)GuiService.Instance.GetWidget("BattleEndRewardSecondUI_Panel").GetChild("Content_Panel/Coin_Image/Coin_EditText");
				Assert.True(run.Until(() => coin.Text == "+200", 600), coin.Text);
				Assert.Equal(coins + 200, System.Convert.ToInt64(PlayerDataService.Instance.GetSelfResource(ResourceType.coin)));
				Assert.Equal(ap - 5, System.Convert.ToInt64(PlayerDataService.Instance.GetSelfResource(ResourceType.action_point)));
				Assert.Equal(0L, System.Convert.ToInt64(PlayerDataService.Instance.GetSelfResource(ResourceType.raids_ticket)));
				Button close = null;
				Assert.True(run.Until(() => (close = (Button)GuiService.Instance.GetWidget("BattleEndRewardSecondUI_Panel").GetChild("Close_Button")).IsVisible && close.IsEnableMouseEvent, 600), run.Log);
				close.OnMouseClick(close);
				Assert.False(StageService.Instance.IsRaids);
				GameRun.Press("MissionContentUI_Panel/Frame_Panel/RaidsLeftUpBg/Raids_Button");
				Assert.Equal(NameConvention.GetMessageStr(TextConfig.RaidsTicketNotEnough), ((EditText)GuiService.Instance.GetWidget("GameMessageBox/GameMessageBoxSkin").GetChild("Message_Text")).Text);
				Assert.Single(run.Server.BattleLog.FindAll(c => c == "Raids"));
			}
		}

		static bool Shown(string widget)
		{
			BaseUI ui = GuiService.Instance.GetWidget(widget);
			return ui != null && ui.IsVisible;
		}

		/// <summary>
		/// Mission 10401's one event is a chase: the TracePet scene asks StartTrace, whose pet is the one the
		/// chase event names (battle group 1: 2001) at the probability of the mission's m_chase reward row (80),
		/// its rule panel's OK starts the game, skip and OK end it, the tame page opens on that pet, its tame
		/// button asks TamePet and the result shows; the mission then ends with its reward pages, whose rewards
		/// bring the tamed pet into the pet list.
		/// </summary>
		[Fact]
		public void AChaseMissionsTraceAndTameReachTheServerAndShowTheirResults()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.LoginToMenu() && run.Until(() => GameMessageBox.Instance != null, 300), run.Log);
				StageService.Instance.CurrentPlayerMission = new player_mission.row { mission_id = 10401 };
				StageService.Instance.SendStartMissionRequest(1, 10401);
				Assert.True(run.Until(() => Application.loadedLevelName == "TracePet" && Shown("TracePetUI") && TracePetManager.Instance.State == TraceGameState.ReadyCountDown, 900), run.Log);
				Assert.Equal(2001, TracePetManager.Instance.TracePet.id);
				GameRun.Press("TracePetUI/GameRule_Panel/Ok_Button");
				Assert.True(run.Until(() => TracePetManager.Instance.State == TraceGameState.StartGame, 300), run.Log);
				GameRun.Press("TracePetUI/Skip_Button");
				GameRun.Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
				Assert.True(run.Until(() => Shown("TamePetUI_Panel"), 600), run.Log);
				Assert.Equal("80 %", ((EditText)GuiService.Instance.GetWidget("TamePetUI_Panel").GetChild("UseItemBG_Image/Tame_Button/TameProbability_EditText")).Text);
				int pets = PlayerPetService.Instance.PetDataList.Count;
				GameRun.Press("TamePetUI_Panel/UseItemBG_Image/Tame_Button");
				Assert.True(run.Until(() => Shown("TamePetResult"), 600), run.Log);
				Assert.Equal(new[] { "StartTrace", "TamePet" }, run.Server.BattleLog.FindAll(c => c == "StartTrace" || c == "TamePet"));
				Assert.True(run.Until(() => run.Server.BattleLog.Contains("MissionEnd") && Shown("BattleEndRewardFirstUI_Panel"), 900), run.Log);
				// The server's seeded roll (first of the run) is under 80: the pet is tamed and comes with the rewards.
				Assert.True(run.Logged("tame of pet 2001 at 80 %: True"), run.Log);
				Assert.Equal(pets + 1, PlayerPetService.Instance.PetDataList.Count);
				Assert.Contains(PlayerPetService.Instance.PetDataList.Values, p => p.PetId == 2001);
			}
		}

		/// <summary>The tutorial's chosen starter (an Integer) goes in the victory report as its number, which the server reads.</summary>
		[Fact]
		public void TheTutorialsStarterChoiceIsWrittenAsItsNumber()
		{
			if (Fresh.Run()) return;
			System.Collections.Hashtable message = new BattleVictoryReportRequest { teach_select_index = 2 }.ToHashTable();
			object index = message[CyterixMessageObject.TransformMessageValue("teach_select_index", CyterixMessageObject.TransformType.Encrypt)];
			Assert.Equal("2", CyterixMessageObject.TransformMessageValue((string)index, CyterixMessageObject.TransformType.Decrypt));
		}
	}
}

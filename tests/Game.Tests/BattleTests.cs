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
			}
		}

		[Fact]
		public void ARaidClearsTheMissionThreeTimesAndPaysItsRewards()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.LoginToMenu() && run.Until(() => GameMessageBox.Instance != null, 300), run.Log);
				long coins = System.Convert.ToInt64(PlayerDataService.Instance.GetSelfResource(ResourceType.coin));
				StageService.Instance.CurrentPlayerMission = new player_mission.row { mission_id = 10101 };
				bool completed = false;
				StageService.Instance.OnPlayerMissionsComplete += (row, ui, raids) => completed = raids;
				// What the raid page's button sends.
				StageService.Instance.SendRaidsRequest(3);
				// The result comes back as a MissionEndResponse marked as a raid.
				Assert.True(run.Until(() => completed, 600), run.Log);
				Assert.Contains("Raids", run.Server.BattleLog);
				Assert.Equal(3, StageService.Instance.MissionEndData.rewardinfo.Length);
				Assert.Equal(coins + 300, System.Convert.ToInt64(PlayerDataService.Instance.GetSelfResource(ResourceType.coin)));
				Assert.Equal("Menu", Application.loadedLevelName);
			}
		}

		[Fact]
		public void ATraceStartsAndATameIsAnsweredByTheServer()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				List<BattlePeriodType> periods = EnterBattle(run);
				Assert.True(run.Until(() => InBattlePeriod(periods), 600), run.Log);
				// What TracePetManager calls when the chase begins: the server names the pet and its chance.
				int tracePet = 0;
				float chance = 0;
				StageService.Instance.OnStartTrace = (pet, probability) => { tracePet = pet; chance = probability; };
				StageService.Instance.StartTrace(11);
				Assert.True(run.Until(() => tracePet != 0, 300), run.Log);
				Assert.Equal(2001, tracePet);
				Assert.Equal(100f, chance);
				// What the tame screen's button calls: the request with the items used, then the server's result.
				bool? tamed = null;
				TamePetService.Instance.OnTameResult = result => tamed = result;
				TamePetService.Instance.TamePet(new int[0], new int[0], 50, 11);
				Assert.True(run.Until(() => tamed != null, 300), run.Log);
				Assert.True(tamed.Value);
				Assert.Equal(new[] { "StartTrace", "TamePet" }, run.Server.BattleLog.FindAll(c => c == "StartTrace" || c == "TamePet"));
			}
		}
	}
}

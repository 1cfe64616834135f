// Friends, invite codes, letters, daily reward, ranking, contest, promotions, profile, arena and the
// server-pushed messages: each job through the game's own services and screens against the
// server stand-in, whose made-up players are Rival (9001, invite code 900100001, room for friends)
// and Scout (9002, friend list full); both have invited every new player.
using System;
using System.Linq;
using Cyterix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SocialTests
	{
		const int Rival = 9001;
		const int Scout = 9002;

		/// <summary>Logs a new player in and waits for the menu (GameRun.LoginToMenu).</summary>
		static GameRun Start()
		{
			GameRun run = new GameRun();
			Assert.True(run.LoginToMenu(), run.Log);
			// The menu's scene services (GameEssential) and its screen are up.
			Assert.True(run.Until(() => !DailyRewardService.IsNull() && DailyRewardService.Instance.IsInited && MenuMainUIComp.Instance != null, 300), run.Log);
			return run;
		}

		static PlayerFriendService Friends { get { return InstanceService<PlayerFriendService>.Instance; } }
		static PlayerData Self { get { return InstanceService<PlayerDataService>.Instance.SelfPlayerData; } }

		/// <summary>The text of the open message box, or null when none is open.</summary>
		static string Message()
		{
			GameObject text = GameObject.Find("Message_Text");
			if (text == null || !InstanceService<GameMessageBox>.Instance.IsVisible) return null;
			return ((EditText)text.GetComponent<Widget>().BaseUI).Text;
		}

		static bool Says(string text) { return Message() != null && Message().Contains(text); }

		/// <summary>A widget of the menu's pages by its name.</summary>
		static BaseUI Widget(string name) { return InstanceService<GuiService>.Instance.GetWidget(name); }

		static int Sent(GameRun run, string command)
		{
			return run.Log.Split('\n').Count(l => l.Contains("GameServer: ") && l.TrimEnd().EndsWith("/" + command));
		}

		static void Accept(GameRun run, int inviter)
		{
			Assert.True(run.Until(() => Friends.InviterBasicInfos.Any(i => i.account_id == inviter) || Friends.LoadSocialData(), 300), run.Log);
			Assert.True(run.Until(() => Friends.InviterBasicInfos.Any(i => i.account_id == inviter), 300), run.Log);
			Friends.AcceptInvite(inviter);
		}

		#region Rules
		[Fact]
		public void AFriendTakesOneGiftADayAndASecondGiftTakesTheRefusalPath()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				Accept(run, Rival);
				Assert.True(run.Until(() => Friends.FriendBasicInfos.Any(f => f.account_id == Rival && f.can_send_gift), 300), run.Log);
				int ap = Self.PlayerMisc.action_point;

				Friends.SendGiftToFriend(Rival);
				Assert.True(run.Until(() => !Friends.FriendBasicInfos.First(f => f.account_id == Rival).can_send_gift, 300), run.Log);
				Assert.Equal(ap + 1, Self.PlayerMisc.action_point);

				InstanceService<GameMessageBox>.Instance.Hide();
				Friends.SendGiftToFriend(Rival);
				Assert.True(run.Until(() => Says("60016"), 300), run.Log);
				Assert.Equal(ap + 1, Self.PlayerMisc.action_point);
				Assert.Equal(1, Friends.TotalFriendCount);
			}
		}

		[Fact]
		public void APlayerWhoseFriendListIsFullCannotBeAcceptedNorInvited()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				Accept(run, Scout);
				Assert.True(run.Until(() => Says(Singleton<TextService>.Instance.GetText(TextConfig.InviterFriendCountReachMax)), 300), run.Log);
				Assert.Empty(Friends.FriendBasicInfos);
				Assert.Contains(Friends.InviterBasicInfos, i => i.account_id == Scout);

				InstanceService<GameMessageBox>.Instance.Hide();
				Friends.InviteToBecomeFriend(Scout);
				Assert.True(run.Until(() => Says(Singleton<TextService>.Instance.GetText(TextConfig.InviterFriendCountReachMax)), 300), run.Log);
				Assert.Equal(0, Friends.TotalFriendCount);
			}
		}

		[Fact]
		public void ALetterRewardIsTakenOnceThenAllTheRestTogether()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				PlayerLetterService letters = InstanceService<PlayerLetterService>.Instance;
				// The world map's mail button opens the letter page, which loads and lists the letters.
				Assert.True(run.Until(() => Widget("WorldMapUI_Panel") != null && Widget("WorldMapUI_Panel").IsVisible, 300), run.Log);
				GameRun.Press("WorldMapUI_Panel/Mail_Button");
				Assert.True(run.Until(() => Widget("PlayerLetterUI_Panel") != null && ((ListBox)Widget("PlayerLetterUI_Panel").GetChild("PlayerLetter_Listbox")).ItemCount == 4, 300), run.Log);
				Assert.Equal(4, letters.TotalLetterCount);
				player_letter.row first = letters.PlayerLetterRows.First(l => l.reward_count > 0);
				int coin = Self.PlayerMisc.coin, gem = Self.PlayerMisc.gem;

				letters.GetPlayerLetterReward(first.id);
				Assert.True(run.Until(() => letters.TotalLetterCount == 3, 300), run.Log);
				Assert.DoesNotContain(first, letters.PlayerLetterRows);
				Assert.True(Self.PlayerMisc.coin > coin || Self.PlayerMisc.gem > gem);

				// The same letter again: already taken, the code's error path, nothing given.
				int coinAfter = Self.PlayerMisc.coin;
				letters.GetPlayerLetterReward(first.id);
				Assert.True(run.Until(() => Says("60042"), 300), run.Log);
				Assert.Equal(coinAfter, Self.PlayerMisc.coin);

				InstanceService<GameMessageBox>.Instance.Hide();
				GameRun.Press("PlayerLetterUI_Panel/BottomBg_Image/GetAllButton");
				Assert.True(run.Until(() => letters.TotalLetterCount == 1, 300), run.Log);
				Assert.All(letters.PlayerLetterRows, l => Assert.Equal(0, l.reward_count));

				// Nothing left to take: the server refuses and the list stays.
				letters.GetAllPlayerLetterReward();
				Assert.True(run.Until(() => Sent(run, "EVENT_GET_ALL_PLAYER_LETTER_REWARD") == 2, 300), run.Log);
				run.Until(() => false, 20);
				Assert.Equal(1, letters.TotalLetterCount);
				Assert.Single(letters.PlayerLetterRows);
			}
		}

		[Fact]
		public void TheDailyRewardIsGivenOnceADay()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				Assert.Equal(1, Self.CanGetDailyReward);
				int coin = Self.PlayerMisc.coin;
				// The menu opens the daily reward window; its confirm button takes the reward.
				Assert.True(run.Until(() => Widget("DailyRewardWindow_Panel") != null && Widget("DailyRewardWindow_Panel").IsVisible && ((ListBox)Widget("DailyRewardWindow_Panel").GetChild("RewardContent_Panel/Reward_List")).ItemCount > 0, 300), run.Log);
				GameRun.Press("DailyRewardWindow_Panel/RewardContent_Panel/Confirm_Button");
				Assert.True(run.Until(() => Self.CanGetDailyReward == 0, 300), run.Log);
				Assert.Equal(coin + 100, Self.PlayerMisc.coin);
				Assert.Equal(1, Self.PlayerMisc.get_daily_reward_count);
				// The claimed day's effect opens the reward window; its confirm button closes both windows.
				BaseUI daily = Widget("DailyRewardWindow_Panel"), window = ReceiveRewardWindowComp.Instance().GetComponent<BaseUI>();
				Assert.True(run.Until(() => window.IsVisible, 100), run.Log);
				Button ok = (Button)window.GetChild("Bg_Panel/Confirm_Button");
				ok.OnMouseClick(ok);
				Assert.True(run.Until(() => !daily.IsVisible, 100), run.Log);

				InstanceService<DailyRewardService>.Instance.GetDailyReward();
				// The server refuses the second claim the same day; nothing more is given.
				Assert.True(run.Until(() => Sent(run, "EVENT_GET_DAILY_REWARD") == 2, 300), run.Log);
				run.Until(() => Says(Singleton<TextService>.Instance.GetText(60034)), 100);
				Assert.Equal(coin + 100, Self.PlayerMisc.coin);
				Assert.Equal(1, Self.PlayerMisc.get_daily_reward_count);
			}
		}

		/// <summary>The daily reward window, its reward window and the promotions take a click on a blank spot of theirs: the world map's adventure button beneath answers only once they are closed.</summary>
		[Fact]
		public void TheMenuWindowsTakeTheClicksOnTheirBlankSpots()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				BaseUI ads = null;
				Assert.True(run.Until(() => Widget("DailyRewardWindow_Panel") != null && Widget("DailyRewardWindow_Panel").IsVisible, 300), run.Log);
				Host.Click(640, 400);
				run.Until(() => false, 10);
				Host.Click(640, 100);
				Assert.True(run.Until(() => ReceiveRewardWindowComp.Instance() != null && ReceiveRewardWindowComp.Instance().GetComponent<BaseUI>().IsVisible, 300), run.Log);
				Host.Click(640, 400);
				run.Until(() => false, 10);
				Host.Click(640, 230);
				Assert.True(run.Until(() => (ads = Widget("ActiveAdsUI_Panel")) != null && ads.IsVisible, 300), run.Log);
				run.Until(() => false, 10);
				Host.Click(640, 400);
				run.Until(() => false, 30);
				Assert.Equal(0, Sent(run, "EVENT_START_ADVENTURE"));
				Host.Click(1040, 110);
				Assert.True(run.Until(() => !ads.IsVisible, 60), run.Log);
				run.Until(() => false, 10);
				Host.Click(640, 400);
				Assert.True(run.Until(() => Sent(run, "EVENT_START_ADVENTURE") == 1, 300), run.Log);
			}
		}

		/// <summary>
		/// A grant past its resource row's max_count, as the client's AddSelfResource takes it: the daily
		/// reward's 100 coins stop at the max (60103), the invite code's 10 gems are not added but mailed in a
		/// resource_full letter; both stay so on the server (its player_misc pushed again).
		/// </summary>
		[Fact]
		public void AGrantPastItsMaxStopsThereOrIsMailedAsTheClientsRuleSays()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				TableService.Table resources = InstanceService<TableService>.Instance.GetTable(typeof(resource));
				int coinMax = ((resource.row)resources.Find((int)ResourceType.coin)).max_count, gemMax = ((resource.row)resources.Find((int)ResourceType.gem)).max_count;
				run.Server.SyncPlayerTables(tables => { tables["player_misc"][0]["coin"] = coinMax - 50; tables["player_misc"][0]["gem"] = gemMax - 5; }, "player_misc");
				Assert.True(run.Until(() => Self.PlayerMisc.coin == coinMax - 50 && Self.PlayerMisc.gem == gemMax - 5, 300), run.Log);

				Assert.True(run.Until(() => Widget("DailyRewardWindow_Panel") != null && Widget("DailyRewardWindow_Panel").IsVisible && ((ListBox)Widget("DailyRewardWindow_Panel").GetChild("RewardContent_Panel/Reward_List")).ItemCount > 0, 300), run.Log);
				GameRun.Press("DailyRewardWindow_Panel/RewardContent_Panel/Confirm_Button");
				Assert.True(run.Until(() => Self.CanGetDailyReward == 0, 300), run.Log);
				Assert.True(run.Logged("daily reward 100 of resource 2 (error 60103)"), run.Log);

				InstanceService<InviteCodeService>.Instance.SendInviteCode("900100001");
				Assert.True(run.Until(() => Self.PlayerMisc.inputted_invite_code == "900100001", 300), run.Log);
				Assert.Equal(gemMax - 5, Self.PlayerMisc.gem);

				run.Server.SyncPlayerTables(tables => { }, "player_misc");
				Assert.True(run.Until(() => Self.PlayerMisc.coin == coinMax, 300), run.Log);
				Assert.Equal(gemMax - 5, Self.PlayerMisc.gem);

				PlayerLetterService letters = InstanceService<PlayerLetterService>.Instance;
				Assert.True(run.Until(() => Widget("WorldMapUI_Panel") != null && Widget("WorldMapUI_Panel").IsVisible, 300), run.Log);
				GameRun.Press("WorldMapUI_Panel/Mail_Button");
				Assert.True(run.Until(() => letters.TotalLetterCount == 5, 300), run.Log);
				Assert.Contains(letters.PlayerLetterRows, l => l.letter_type == player_letter.row.LetterType.resource_full && l.reward_id == (int)ResourceType.gem && l.reward_count == 10);
			}
		}

		[Fact]
		public void OwnSearchCodeAndEmptyNameSendNothing()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				// The player's own invite code is "your own code", and nothing is sent.
				InstanceService<InviteCodeService>.Instance.SearchPlayerByInviteCode(Self.CurrentPlayerData.invite_code);
				Assert.True(run.Until(() => Says(Singleton<TextService>.Instance.GetText(TextConfig.InviteCodeIsSelf)), 60), run.Log);
				InstanceService<GameMessageBox>.Instance.Hide();
				// The change-name page's OK with no name typed: the length message, nothing sent.
				MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.ChangePlayerNameVisible, true);
				Assert.True(Widget("ChangePlayerNameUI_BgPanel").IsVisible);
				GameRun.Press("ChangePlayerNameUI_BgPanel/Bg_Image1/OK_Button");
				Assert.True(run.Until(() => Says(NameConvention.GetMessageStr((int)Language.UI.Lang_NickNameLengthError, false)), 60), run.Log);
				run.Until(() => false, 20);
				Assert.Equal(0, Sent(run, "EVENT_SEARCH_PLAYER_BY_INVITE_CODE"));
				Assert.Equal(0, Sent(run, "EVENT_CHANGE_PLAYER_INFO"));
			}
		}
		#endregion

		#region Jobs
		[Fact]
		public void FriendsAreListedSearchedInvitedAcceptedRejectedDetailedAndDeleted()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				// The menu's community button, then the inviter tab: both made-up players have invited.
				GameRun.Press("MainFunctionUI_Panel/Community_Button");
				Assert.True(run.Until(() => Widget("CommunityUI_Panel") != null && Widget("CommunityUI_Panel").IsVisible, 100), run.Log);
				GameRun.Press("CommunityUI_Panel/Bottom_Image/Inviter_Btn");
				Assert.True(run.Until(() => Widget("InviterUI_Panel") != null && ((ListBox)Widget("InviterUI_Panel").GetChild("InviterListbox")).ItemCount == 2, 300), run.Log);
				GameRun.Press("CommunityUI_Panel/Bottom_Image/Back_Btn");

				PlayerFriendService.playerFriendBasicInfo found = null;
				InstanceService<InviteCodeService>.Instance.OnSearchPlayerEnd = info => found = info;
				InstanceService<InviteCodeService>.Instance.SearchPlayerByInviteCode("900100001");
				Assert.True(run.Until(() => found != null, 300), run.Log);
				Assert.Equal(Rival, found.account_id);

				Friends.InviteToBecomeFriend(Rival);
				Assert.True(run.Until(() => Says(Singleton<TextService>.Instance.GetText(TextConfig.SuccessSendFriendInvite)), 300), run.Log);
				InstanceService<GameMessageBox>.Instance.Hide();

				Accept(run, Rival);
				Assert.True(run.Until(() => Friends.TotalFriendCount == 1 && Friends.FriendBasicInfos.Any(f => f.account_id == Rival), 300), run.Log);
				Friends.RejectInvite(Scout);
				Assert.True(run.Until(() => Friends.InviterBasicInfos.Count == 0, 300), run.Log);

				PlayerFriendService.playerFriendBasicInfo detail = null;
				Friends.OnReceiveFriendDetailInfoEnd += info => detail = info;
				Friends.GetPlayerDetailInfo(Rival, CommunityUIComp.CommunityPageType.friend);
				Assert.True(run.Until(() => detail != null, 300), run.Log);
				Assert.Equal("900100001", detail.invite_code);
				// The community page, opened above, shows it on its friend info page.
				Assert.Equal("Rival", ((EditText)Widget("FriendInfoUI_Panel").GetChild("PlayerName_Text")).Text);

				Friends.DeleteFriend(Rival);
				Assert.True(run.Until(() => Friends.TotalFriendCount == 0 && Friends.FriendBasicInfos.Count == 0, 300), run.Log);
			}
		}

		/// <summary>
		/// A player's page takes the clicks on its own area: opened over the inviter list (a tab first shown after the
		/// page was built), a click on its blank spot over the first row's Accept sends nothing; its Return still closes it.
		/// </summary>
		[Fact]
		public void APlayersPageOverTheInviterListKeepsABlankSpotClickFromTheRowBeneath()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				GameRun.Press("MainFunctionUI_Panel/Community_Button");
				Assert.True(run.Until(() => Widget("CommunityUI_Panel") != null && Widget("CommunityUI_Panel").IsVisible, 100), run.Log);
				// The page is built over the friend tab, then left with its Return.
				Friends.GetPlayerDetailInfo(Scout, CommunityUIComp.CommunityPageType.friend);
				Assert.True(run.Until(() => Widget("FriendInfoUI_Panel") != null && Widget("FriendInfoUI_Panel").IsVisible, 300), run.Log);
				run.Until(() => false, 5);
				Host.Click(1240, 680);
				Assert.True(run.Until(() => !Widget("FriendInfoUI_Panel").IsVisible, 30), run.Log);
				GameRun.Press("CommunityUI_Panel/Bottom_Image/Inviter_Btn");
				Assert.True(run.Until(() => ((ListBox)Widget("InviterUI_Panel").GetChild("InviterListbox")).ItemCount == 2, 300), run.Log);
				run.Until(() => false, 5);
				// The first row's CharacterInfo opens Rival's page over the list.
				Host.Click(720, 560);
				Assert.True(run.Until(() => Widget("FriendInfoUI_Panel").IsVisible, 300), run.Log);
				run.Until(() => false, 5);
				Host.Click(900, 560);
				run.Until(() => false, 30);
				Assert.Equal(0, Sent(run, "EVENT_ACCEPT_INVITE"));
				Assert.True(Widget("FriendInfoUI_Panel").IsVisible);
			}
		}

		/// <summary>
		/// Logs out, then in as the device's saved account (a new one, named Second, when empty) to the menu: the
		/// session's client refuses the first try of another account (ACC_CHANGE, to the login page), the second logs in.
		/// </summary>
		static void LoginAs(GameRun run, string account)
		{
			Assert.True(run.Until(() => CyterixService.IsStartEnd, 300), run.Log);
			InstanceService<LoginService>.Instance.LogoutGame();
			Assert.True(run.Until(() => Application.loadedLevelName == "Login" && Widget("LoginMainUI") != null, 300), run.Log);
			Singleton<OptionService>.Instance.SetOption(MobileSdkPlugin.GetDeviceIdentifier(), OptionService.Option.account, account);
			int refused = Application.ExternalCalls.Count;
			run.Until(() => false, 5);
			GameRun.Press("LoginMainUI");
			Assert.True(run.Until(() => Application.ExternalCalls.Skip(refused).Contains("OnLoginResponse(ACC_CHANGE)"), 600), run.Log);
			Assert.True(run.LoginToMenu("Second"), run.Log);
			Assert.True(run.Until(() => MenuMainUIComp.Instance != null, 300), run.Log);
		}

		static string SavedAccount() { return Singleton<OptionService>.Instance.GetOption(MobileSdkPlugin.GetDeviceIdentifier(), OptionService.Option.account, ""); }

		[Fact]
		public void TwoAccountsSeeADeleteAndARejectFromTheOtherSide()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				int first = PlayerDataService.Instance.AccountId;
				string firstAccount = SavedAccount();
				LoginAs(run, "");
				int second = PlayerDataService.Instance.AccountId;
				string secondAccount = SavedAccount(), secondCode = Self.CurrentPlayerData.invite_code;
				Friends.InviteToBecomeFriend(first);
				Assert.True(run.Until(() => Says(Singleton<TextService>.Instance.GetText(TextConfig.SuccessSendFriendInvite)), 300), run.Log);

				// The first accepts, deletes the second, and invites it.
				LoginAs(run, firstAccount);
				Accept(run, second);
				Assert.True(run.Until(() => Friends.TotalFriendCount == 1, 300), run.Log);
				Friends.DeleteFriend(second);
				Assert.True(run.Until(() => Friends.TotalFriendCount == 0, 300), run.Log);
				Friends.InviteToBecomeFriend(second);
				Assert.True(run.Until(() => Says(Singleton<TextService>.Instance.GetText(TextConfig.SuccessSendFriendInvite)), 300), run.Log);

				// The second no longer lists the first as a friend, and rejects its invite.
				LoginAs(run, secondAccount);
				// (with the strangers: the friend list of this session's earlier account is not due a reload yet)
				Assert.True(Friends.LoadSocialData(true, true, true));
				Assert.True(run.Until(() => Friends.IsLoadedFriendData && Friends.InviterBasicInfos.Any(i => i.account_id == first), 300), run.Log);
				Assert.Equal(0, Friends.TotalFriendCount);
				Assert.Empty(Friends.FriendBasicInfos);
				Friends.RejectInvite(first);
				Assert.True(run.Until(() => !Friends.InviterBasicInfos.Any(i => i.account_id == first), 300), run.Log);

				// The first may invite the second again.
				LoginAs(run, firstAccount);
				PlayerFriendService.playerFriendBasicInfo found = null;
				InstanceService<InviteCodeService>.Instance.OnSearchPlayerEnd = info => found = info;
				InstanceService<InviteCodeService>.Instance.SearchPlayerByInviteCode(secondCode);
				Assert.True(run.Until(() => found != null, 300), run.Log);
				Assert.False(found.is_invited_or_be_invited_or_friend);
			}
		}

		[Fact]
		public void AnInviteCodeIsEnteredAndItsRewardTaken()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				int gem = Self.PlayerMisc.gem;
				InstanceService<InviteCodeService>.Instance.SendInviteCode("900100001");
				Assert.True(run.Until(() => Self.PlayerMisc.inputted_invite_code == "900100001", 300), run.Log);
				Assert.Equal(gem + 10, Self.PlayerMisc.gem);

				InstanceService<InviteCodeService>.Instance.GetInviteReward(1);
				Assert.True(run.Until(() => Self.PlayerMisc.receive_invite_reward == "1", 300), run.Log);
			}
		}

		[Fact]
		public void TheRankingShows()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				RankingService ranking = InstanceService<RankingService>.Instance;
				bool done = false;
				ranking.OnRankingListFinish = () => done = true;
				ranking.AskRankingList(RankingType.ByTotal, 0, 9, true);
				Assert.True(run.Until(() => done, 300), run.Log);
				Assert.Equal(3, ranking.GetSelfRank(RankingType.ByTotal));
				Assert.Equal("Rival", ranking.Ranking[0, 0].game_id);
				// The losses tab is in order of losses: Scout (5-15) before Rival (30-10).
				done = false;
				ranking.AskRankingList(RankingType.ByLose, 0, 9, true);
				Assert.True(run.Until(() => done, 300), run.Log);
				Assert.Equal("Scout", ranking.Ranking[(int)RankingType.ByLose, 0].game_id);
			}
		}

		/// <summary>The world map's Contest button opens the contest page, its Close hides it again and the world map beneath takes the clicks (its adventure button answers); a bottom-bar page hides it too; reopened, its Join loads the Battle.</summary>
		[Fact]
		public void JoiningAContestLoadsTheBattle()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				int ap = Self.PlayerMisc.action_point;
				// The contest page shows the pet in the first battle position: the main pet.
				Assert.Same(InstanceService<PlayerPetService>.Instance.SelfMainPet, Self.EquipPetList[1]);
				// The day's first Menu: the daily reward taken, its reward window and the promotions closed.
				BaseUI ads = null, contest = null;
				Assert.True(run.Until(() => Widget("DailyRewardWindow_Panel") != null && Widget("DailyRewardWindow_Panel").IsVisible, 300), run.Log);
				Host.Click(640, 100);
				Assert.True(run.Until(() => ReceiveRewardWindowComp.Instance() != null && ReceiveRewardWindowComp.Instance().GetComponent<BaseUI>().IsVisible, 300), run.Log);
				Host.Click(640, 230);
				Assert.True(run.Until(() => (ads = Widget("ActiveAdsUI_Panel")) != null && ads.IsVisible, 300), run.Log);
				Host.Click(1040, 110);
				Assert.True(run.Until(() => !ads.IsVisible, 60), run.Log);
				// The world map's Contest button opens the page, its Close hides it and the adventure button beneath answers.
				Host.Click(1160, 320);
				Assert.True(run.Until(() => (contest = Widget("ContestUI_Panel")) != null && contest.IsVisible, 60), run.Log);
				Host.Click(1160, 630);
				Assert.True(run.Until(() => !contest.IsVisible, 60), run.Log);
				Host.Click(640, 400);
				Assert.True(run.Until(() => MenuMainUIComp.Instance.CurrentPage == MenuMainUIComp.PageType.AreaSelectUIVisible, 300), run.Log);
				run.Until(() => false, 10);
				MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.WorldMapUIVisible, true);
				run.Until(() => false, 10);
				// A bottom-bar page (the team page) hides it, and the world map shown again leaves it hidden.
				Host.Click(1160, 320);
				Assert.True(run.Until(() => contest.IsVisible, 60), run.Log);
				Host.Click(95, 50);
				Assert.True(run.Until(() => MenuMainUIComp.Instance.CurrentPage == MenuMainUIComp.PageType.TeamSelectorUIVisible, 90), run.Log);
				MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.WorldMapUIVisible, true);
				run.Until(() => false, 10);
				Assert.False(contest.IsVisible);
				// Back on the world map, the page opens again and its Join joins.
				Host.Click(1160, 320);
				Assert.True(run.Until(() => contest.IsVisible, 60), run.Log);
				Host.Click(640, 220);
				Assert.True(run.Until(() => Application.loadedLevelName == "Battle", 300), run.Log);
				Assert.Equal(Rival, InstanceService<PlayerDataService>.Instance.EnemyPlayerData.CurrentPlayerData.account_id);
			}
		}

		[Fact]
		public void PromotionsAreUpdatedFromTheServer()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				ActiveAdService ads = InstanceService<ActiveAdService>.Instance;
				ads.SetupNewestAdsActiveCountDown(0);
				Assert.True(run.Until(() => ads.CanEnableActiveAds, 100), run.Log);
				ads.ShowActiveAds();
				Assert.True(run.Until(() => ads.RefreshAndGetShowingList().Count == 1, 300), run.Log);
				Assert.Equal("Summer event", ads.RefreshAndGetShowingList()[0].title);
				// The menu's promotions window shows it.
				Assert.True(run.Until(() => Widget("ActiveAdsUI_Panel") != null && Widget("ActiveAdsUI_Panel").IsVisible && ((ListBox)Widget("ActiveAdsUI_Panel").GetChild("ActiveAds_ListBox")).ItemCount == 1, 100), run.Log);
				// Its Close closes it.
				BaseUI list = Widget("ActiveAdsUI_Panel");
				GameRun.Press("CloseButton");
				Assert.True(run.Until(() => !list.IsVisible, 30), run.Log);
			}
		}

		[Fact]
		public void TheNameIsChangedAndTheMusicOptionKept()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				// The player info's change name: a click outside the box, on the info's Close beneath, does nothing;
				// the name typed and confirmed goes out with the info's Close; here for a player without a main pet, which the code allows.
				Assert.True(run.Until(() => Widget("WorldMapUI_Panel") != null && Widget("WorldMapUI_Panel").IsVisible, 300), run.Log);
				InstanceService<PlayerDataService>.Instance.SelfPlayerData.MainPetId = 0;
				GameRun.Press("WorldMapUI_Panel/PlayerInfo_Panel/PetIcon_Button");
				run.Until(() => false, 10);
				GameRun.Press("PlayerInformationUI_Panel/Bg_Image/ChangePlayerName_Button");
				run.Until(() => false, 10);
				Host.Click(1005, 575);
				run.Until(() => false, 10);
				Assert.True(Widget("PlayerInformationUI_Panel").IsVisible, run.Log);
				Host.Click(640, 440);
				run.Until(() => false, 5);
				Host.Type("Newname");
				run.Until(() => false, 5);
				GameRun.Press("ChangePlayerNameUI_BgPanel/Bg_Image1/OK_Button");
				Assert.True(run.Until(() => Message() != null, 30), run.Log);
				GameRun.Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
				GameRun.Press("PlayerInformationUI_Panel/Bg_Image/Close_Button");
				Assert.True(run.Until(() => InstanceService<PlayerDataService>.Instance.SelfName == "Newname", 300), run.Log);
				Assert.True(run.Logged("now Newname"));
				Assert.DoesNotContain("Exception", run.Log);

				// The settings page's music button turns the music off.
				MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.SystemSettingUIVisible);
				Assert.True(Widget("SystemSettingUI_Panel").IsVisible);
				GameRun.Press("SystemSettingUI_Panel/BackgroundMusicTitle_Image/BackgroundMusicOnOff_Button");
				Assert.False(InstanceService<GameAudioService>.Instance.IsPlayBackgroundMusic);
			}
		}

		[Fact]
		public void TheArenaShowsItsDataRankingAndOpponentsAndStartsAFight()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				Application.LoadLevel("Arena");
				Assert.True(run.Until(() => Application.loadedLevelName == "Arena" && !ArenaDataService.IsNull() && ArenaDataService.Instance.IsReady, 300), run.Log);
				ArenaService arena = InstanceService<ArenaService>.Instance;
				Assert.Equal(3, arena.SelfRank);
				Assert.Equal(3, arena.TotalRank);
				Assert.Equal(new[] { "Rival", "Scout" }, arena.OpponentPlayers.Where(o => o != null).Select(o => o.Nickname));
				// Rank 3 of 3 is past both fixed tiers (1 and 2) and inside the 50% tier: floor(50% of 3) + 2 = 3.
				Assert.Equal(3, ArenaDataService.Instance.GetRankReward().id);

				System.Collections.ICollection ranked = null;
				arena.OnGetRankData = list => ranked = list;
				arena.GetAllRankData();
				Assert.True(run.Until(() => ranked != null, 300), run.Log);
				Assert.Equal(3, arena.TotalRankDataCount);

				int tickets = ArenaDataService.Instance.ArenaTicket;
				ArenaDataService.Instance.SelectedOpponent = arena.OpponentPlayers[0];
				arena.SendBattleRequest(arena.OpponentPlayers[0], 1);
				// A team of fewer than six asks first; OK goes on.
				Assert.True(run.Until(() => InstanceService<GameMessageBox>.Instance.IsVisible, 60), run.Log);
				Cyterix.Button ok = (Cyterix.Button)GameObject.Find("Ok_Button").GetComponent<Widget>().BaseUI;
				ok.OnMouseClick(ok);
				Assert.True(run.Until(() => Application.loadedLevelName == "Battle", 300), run.Log);
				Assert.Equal(tickets - 1, InstanceService<PlayerDataService>.Instance.GetPlayerResource(ResourceType.arena_ticket).Value);

				// Given up from the battle menu, the fight ends as a loss: its result page counts the point and coin change, then Close leads back to the arena.
				Assert.True(run.Until(() => run.Logged("ChangePeriodImmediate BattlePeriod"), 600), run.Log);
				int coin = Self.PlayerMisc.arena_coin;
				GameRun.Press("BattleMainUI/Battle_BgPanel/Menu_Button");
				GameRun.Press("BattleMainUI/BattleMenuUI_Panel/Bg_Image/GiveUpBattle_Button");
				GameRun.Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
				Assert.True(run.Until(() => Widget("ArenaBattleFinishUI_Panel") != null && Widget("ArenaBattleFinishUI_Panel").GetChild("Close_Button").IsVisible, 300), run.Log);
				Assert.False(arena.IsWin);
				Assert.Equal(coin + 2, Self.PlayerMisc.arena_coin);
				// The page counted the server's point change (none: a new player has no points to lose) and coins.
				Assert.Equal("0", ((EditText)Widget("ArenaBattleFinishUI_Panel").GetChild("ArenaPoint_Image/AddPoint_Text")).Text);
				Assert.Equal("2", ((EditText)Widget("ArenaBattleFinishUI_Panel").GetChild("ArenaCoin_Image/Coin_Text")).Text);
				// Battle messages are asked again once their interval has passed: back in the arena, they list that fight, lost to Rival.
				Self.PlayerMisc.arena_battle_msg = 0;
				GameRun.Press("ArenaBattleFinishUI_Panel/Close_Button");
				Assert.True(run.Until(() => Application.loadedLevelName == "Arena", 300), run.Log);
				Assert.True(run.Until(() => Widget("ArenaBattleMessage_Panel") != null && Widget("ArenaBattleMessage_Panel").IsVisible && ((ListBox)Widget("ArenaBattleMessage_Panel").GetChild("BattleMsg_Listbox")).ItemCount == 1, 300), run.Log);
				Assert.Equal("1", ((EditText)Widget("ArenaBattleMessage_Panel").GetChild("InfoBG_Image/LoseCount_Text")).Text);
				Assert.Equal("Rival", ArenaDataService.Instance.BattleMessage.GetBattleMsgPlayer(ArenaDataService.Instance.BattleMessage.Historys[0].account_id).nickname);
			}
		}

		/// <summary>
		/// Rival's page from the community page, then one's own and Rival's from the Arena: the main pet opens its detail page each time,
		/// whose Close goes back to the page; on one's own, Train does nothing there (no team page) and Lock, then Close, sends the lock, which the next login reads.
		/// </summary>
		[Fact]
		public void APetOfAPlayersPageOpensItsDetailInTheArenaAfterTheCommunity()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				GameRun.Press("MainFunctionUI_Panel/Community_Button");
				int self = PlayerDataService.Instance.AccountId, mainPet = Self.MainPetId;
				foreach (int account in new[] { Rival, self, Rival })
				{
					string scene = account == self ? "Arena" : Application.loadedLevelName;
					if (account == self) Application.LoadLevel("Arena");
					Assert.True(run.Until(() => Application.loadedLevelName == scene && Widget(scene == "Menu" ? "CommunityUI_Panel" : "ArenaMain_Panel") != null, 300), run.Log);
					Friends.GetPlayerDetailInfo(account, CommunityUIComp.CommunityPageType.search, account == Rival ? "Rival" : PlayerDataService.Instance.SelfName, account == Rival ? 12 : 1);
					Assert.True(run.Until(() => Widget("FriendInfoUI_Panel") != null && Widget("FriendInfoUI_Panel").IsVisible, 300), run.Log);
					Cyterix.Button pet = (Cyterix.Button)Widget("FriendInfoUI_Panel").GetChild("MainPet_button");
					pet.OnMousePress(pet);
					Assert.True(run.Until(() => Widget("CommunityDetailInformation3_Panel") != null && Widget("CommunityDetailInformation3_Panel").IsVisible, 60), run.Log);
					Assert.Equal(account == Rival ? "10" : "1", ((EditText)Widget("CommunityDetailInformation3_Panel").GetChild("Information_Panel/Data_Panel/DataContent_Panel/Exp_ProgressBar/LV_Value_EditText")).Text);
					if (account == self)
					{
						GameRun.Press("CommunityDetailInformation3_Panel/BottomBg_Image/Train_Btn");
						GameRun.Press("CommunityDetailInformation3_Panel/Information_Panel/Data_Panel/AdditionalFunctionBg/Lock_Btn");
						Assert.True(run.Until(() => Widget("CommunityDetailInformation3_Panel").GetChild("Information_Panel/Data_Panel/AdditionalFunctionBg/Lock_Btn/Lock_Image").IsVisible, 10), run.Log);
						Assert.Equal(1, InstanceService<PlayerPetService>.Instance.GetPetData(mainPet).PlayerPetRow.is_lock);
					}
					GameRun.Press("CommunityDetailInformation3_Panel/BottomBg_Image/Close_Button");
					Assert.True(run.Until(() => Widget("FriendInfoUI_Panel") != null && Widget("FriendInfoUI_Panel").IsVisible, 60), run.Log);
				}
				Assert.True(run.Until(() => Sent(run, "EVENT_LOCK_PLAYER_PET") == 1, 300), run.Log);
				InstanceService<LoginService>.Instance.LogoutGame();
				Assert.True(run.Until(() => Application.loadedLevelName == "Login", 300), run.Log);
				Assert.True(run.LoginToMenu(), run.Log);
				Assert.Equal(1, InstanceService<PlayerPetService>.Instance.GetPetData(mainPet).PlayerPetRow.is_lock);
			}
		}

		[Fact]
		public void PushedTablesUpdateThePlayerAndAForcedLogoutIsShown()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Start())
			{
				run.Server.SyncPlayerTables(tables => tables["player_misc"][0]["coin"] = 4321, "player_misc");
				Assert.True(run.Until(() => Self.PlayerMisc.coin == 4321, 300), run.Log);

				run.Server.ForceLogout("force_logout");
				Assert.True(run.Until(() => Says("force_logout"), 300), run.Log);
			}
		}
		#endregion
	}
}

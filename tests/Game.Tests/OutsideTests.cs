using System.Linq;
using Cyterix;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The real-money purchase and the platform sign-in parts of the login.</summary>
	public class OutsideTests
	{
		/// <summary>The message box's text while it shows, else null.</summary>
		static string ShownMessage()
		{
			GameMessageBox box = InstanceService<GameMessageBox>.Instance;
			BaseUI text = InstanceService<GuiService>.Instance.GetWidget("GameMessageBox");
			text = text == null ? null : text.GetChild("GameMessageBoxSkin/Message_Text");
			return box == null || !box.IsVisible || text == null ? null : ((EditText)text).Text;
		}

		static int Gems()
		{
			return (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.gem);
		}

		static iap.row IapRow(int id)
		{
			return (iap.row)InstanceService<TableService>.Instance.GetTable(typeof(iap)).Find(id);
		}

		/// <summary>Opens the deposit page with the menu header's gem button; its list once it holds a row per iap row.</summary>
		static ListBox OpenDeposit(GameRun run)
		{
			run.Until(() => GameObject.Find("BuyGem_Button") != null, 100);
			GameRun.Press("NormalityUI_Panel/Gem_Image/BuyGem_Button");
			ListBox list = null;
			int rows = InstanceService<TableService>.Instance.GetTable(typeof(iap)).Count;
			run.Until(() =>
			{
				DepositUIComp deposit = Object.FindObjectOfType<DepositUIComp>();
				list = deposit == null ? null : (ListBox)deposit.GetComponent<BaseUI>().GetChild("Deposit_Listbox");
				return list != null && list.ItemCount == rows;
			}, 100);
			return list;
		}

		/// <summary>The button of the deposit list's row in slot index, once it shows its iap row.</summary>
		static Button RowButton(GameRun run, int index)
		{
			Button button = null;
			run.Until(() =>
			{
				Deposit_ListItemComp item = Object.FindObjectsOfType<Deposit_ListItemComp>().FirstOrDefault(i => i.GetComponent<ListItem>().Index == index);
				button = item == null ? null : item.GetComponent<Button>();
				return button != null && !string.IsNullOrEmpty(((EditText)button.GetChild("Title_Text")).Text);
			}, 30);
			return button;
		}

		[Fact]
		public void DepositPageListsTheIapRowsAndAnUnpaidPurchaseShowsTheFailure()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.LoginToMenu(), run.Log);
				ListBox list = OpenDeposit(run);
				Assert.True(list != null && list.ItemCount == 3, run.Log);

				// A click on the first row: the order is issued, Google Play is asked for the row's Android product and answers unpaid, the verify reports fail.
				Button button = RowButton(run, 0);
				int gems = Gems();
				button.OnMouseClick(button);
				Assert.True(run.Until(() => ShownMessage() == Singleton<TextService>.Instance.GetText(TextConfig.DepositFail), 300), run.Log);
				Assert.Single(run.Server.IssuedOrders);
				Assert.True(run.Logged("order " + run.Server.IssuedOrders[0] + " for iap 1 (google)"), run.Log);
				Assert.Contains(AndroidJavaObject.CallLog, c => c.Contains(".buyItem(") && c.Contains(run.Server.IssuedOrders[0]) && c.Contains(IapRow(1).android_product_id));
				Assert.True(run.Logged("verify " + run.Server.IssuedOrders[0] + " (google): fail"), run.Log);
				Assert.Equal(gems, Gems());
			}
		}

		[Fact]
		public void PaidPurchaseIsVerifiedAndAddsTheGemsAndTheIapId()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.LoginToMenu(), run.Log);
				OpenDeposit(run);
				int gems = Gems();
				iap.row row = IapRow(1);
				UnityPlayerActivity.SetPaid("{\"orderId\":\"GPA.1\"};signature");
				try
				{
					Button button = RowButton(run, 0);
					button.OnMouseClick(button);
					Assert.True(run.Until(() => ShownMessage() == Singleton<TextService>.Instance.GetText(TextConfig.DepositSuccess), 300), run.Log);
				}
				finally
				{
					UnityPlayerActivity.SetPaid(null);
				}
				// First purchase of row 1: its gems plus the first-buy gems, and row 1 counts as bought.
				Assert.Equal(gems + row.to_value + row.first_buy_number, Gems());
				Assert.Contains(1, InstanceService<PlayerDataService>.Instance.SelfPlayerData.Iap_ids);
			}
		}

		[Fact]
		public void SecondPurchaseWhileOneIsPendingIsIgnored()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.LoginToMenu(), run.Log);
				OpenDeposit(run);
				// A second tap while the first purchase waits for its order id: one order.
				Button first = RowButton(run, 0), second = RowButton(run, 1);
				first.OnMouseClick(first);
				second.OnMouseClick(second);
				Assert.True(run.Until(() => ShownMessage() == Singleton<TextService>.Instance.GetText(TextConfig.DepositFail), 300), run.Log);
				run.Until(() => false, 20);
				Assert.Single(run.Server.IssuedOrders);

				// Once the first purchase has ended, the next one is taken.
				second.OnMouseClick(second);
				Assert.True(run.Until(() => run.Server.IssuedOrders.Count == 2, 300), run.Log);
			}
		}

		[Fact]
		public void PurchasePassingTheGemCapIsRefusedBeforeAnyOrder()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.LoginToMenu(), run.Log);
				OpenDeposit(run);
				iap.row row = IapRow(1);
				int max = ((resource.row)InstanceService<TableService>.Instance.GetTable(typeof(resource)).Find((int)ResourceType.gem)).max_count;
				InstanceService<PlayerDataService>.Instance.AddSelfResource(
					InstanceService<PlayerDataService>.Instance.GetResourceType((int)ResourceType.gem), max - Gems() - row.to_value + 1, false);
				Button button = RowButton(run, 0);
				button.OnMouseClick(button);
				Assert.Contains("cannot be bought", ShownMessage());
				run.Until(() => false, 30);
				Assert.Empty(run.Server.IssuedOrders);
			}
		}

		[Fact]
		public void GoogleLoginWithoutSignInTakesTheCodesFailurePath()
		{
			if (Fresh.Run()) return;
			PlayGamesPlatform.SetTestUser(null, null, null);
			using (GameRun run = new GameRun())
			{
				Assert.True(run.Until(() => Application.loadedLevelName == "Login" && InstanceService<LoginService>.Instance.SelectedGameSV != null, 600), run.Log);
				run.Until(() => false, 5);
				GameRun.Press("LoginMainUI");
				GameRun.Press("LoginMainUI/LoginType/GoogleLogin_Button");
				if (InstanceService<GameMessageBox>.Instance.IsVisible) GameRun.Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
				Assert.True(run.Until(() => ShownMessage() == "Login with GooglePlus account failed.", 600), run.Log);
				run.Until(() => false, 60);
				Assert.False(InstanceService<LoginService>.Instance.IsLogin);
				Assert.False(run.Logged("GameServer: login google_plus"), run.Log);
			}
		}

		[Fact]
		public void FacebookLoginChoosesTheSdkThroughTheJavaBridgeAndSignsNobodyIn()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.Until(() => Application.loadedLevelName == "Login" && InstanceService<LoginService>.Instance.SelectedGameSV != null, 600), run.Log);
				bool finished = false;
				InstanceService<LoginService>.Instance.OnLoginFacebookFinished += () => finished = true;
				InstanceService<LoginService>.Instance.LoginFaceBook();
				run.Until(() => false, 60);
				Assert.Contains(AndroidJavaObject.CallLog, c => c.EndsWith(".setSocialType(" + (int)MobileSdkPlugin.SocialType.FaceBook + ")"));
				Assert.False(finished);
				Assert.False(InstanceService<LoginService>.Instance.IsLogin);
				Assert.False(run.Logged("GameServer: login"), run.Log);
			}
		}

		[Fact]
		public void GoogleBindFromSettingsKeepsTheTokenExchangeOffTheNetwork()
		{
			if (Fresh.Run()) return;
			// A signed-in Google account: the code gets an auth code and exchanges it for a token at Google's
			// address, which the HTTP stand-in does not reach, so no token comes back and nothing is bound.
			PlayGamesPlatform.SetTestUser("g-100", "Tester", "auth-code");
			try
			{
				using (GameRun run = new GameRun())
				{
					Assert.True(run.LoginToMenu(), run.Log);
					// The client secret comes from the scene's settings in a real build.
					typeof(GooglePlayGameUnityService).GetField("mClientSecret", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
						.SetValue(InstanceService<GooglePlayGameUnityService>.Instance, "client-secret");
					run.Until(() => GameObject.Find("MainFunctionUI_Panel") != null, 100);
					MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.SystemSettingUIVisible);
					Assert.True(run.Until(() => Object.FindObjectOfType<SettingSystemUIComp>() != null, 100), run.Log);
					GameRun.Press("SystemSettingUI_Panel/Google_Bind_Button");
					Assert.True(run.Until(() => ShownMessage() == Singleton<TextService>.Instance.GetText(TextConfig.AccountLoginFailedCantLoginGooglePlus), 300), run.Log);
					Assert.True(InstanceService<GooglePlayGameUnityService>.Instance.IsUserAuthenticated);
					// A first score on a smaller-is-better board (none cached yet) is posted.
					bool posted = false;
					InstanceService<GooglePlayGameUnityService>.Instance.PostScoreToLeaderboard("board-1", 90, Sequence.smaller_is_batter, ok => posted = ok);
					Assert.True(posted);
					Assert.False(run.Logged("GameServer: bind"), run.Log);
				}
			}
			finally
			{
				PlayGamesPlatform.SetTestUser(null, null, null);
			}
		}
	}
}

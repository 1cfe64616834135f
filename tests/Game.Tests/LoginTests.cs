using Cyterix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LoginTests
	{
		static int Count(string log, string text)
		{
			return log.Split(text).Length - 1;
		}

		[Fact]
		public void FirstLoginCreatesThePlayerAndASecondLoginGoesStraightToMenu()
		{
			using (GameRun run = new GameRun())
			{
				Assert.True(run.LoginToMenu("Tester"), run.Log);
				// Zone login, room "main" joined, the player's tables loaded, then the create screen.
				Assert.True(InstanceService<LoginService>.Instance.IsLogin);
				Assert.True(run.Logged("Room main joined successfully"), run.Log);
				Assert.True(run.Logged("GameServer: created player Tester"), run.Log);
				Assert.Equal(1, Count(run.Log, "ChangeScene CreatePlayerData"));
				Assert.NotEmpty(InstanceService<PlayerPetService>.Instance.PetDataList);

				// Once the menu's services have started, logging out leads back to the Login screen; the
				// same account then logs straight into Menu.
				Assert.True(run.Until(() => CyterixService.IsStartEnd, 300), run.Log);
				InstanceService<LoginService>.Instance.LogoutGame();
				Assert.True(run.Until(() => Application.loadedLevelName == "Login", 300), run.Log);
				Assert.True(run.LoginToMenu("Other"), run.Log);
				Assert.Equal("Tester", PlayerDataService.Instance.SelfName);
				Assert.Equal(1, Count(run.Log, "ChangeScene CreatePlayerData"));
				Assert.Equal(2, Count(run.Log, "ChangeScene Menu"));
			}
		}

		[Fact]
		public void LockedAccountIsRefusedWithTheCodesMessage()
		{
			using (GameRun run = new GameRun())
			{
				// The device's saved account (the machine login reuses it) is locked on the server.
				Singleton<OptionService>.Instance.SetOption(MobileSdkPlugin.GetDeviceIdentifier(), OptionService.Option.account, "locked01");
				run.Server.LockedAccounts.Add("locked01");
				Assert.False(run.Login(), run.Log);
				Assert.True(InstanceService<GameMessageBox>.Instance.IsVisible, run.Log);
				string text = ((EditText)InstanceService<GuiService>.Instance.GetWidget("GameMessageBox").GetChild("GameMessageBoxSkin/Message_Text")).Text;
				Assert.Contains("Your account is locked.", text);
				Assert.False(InstanceService<LoginService>.Instance.IsLogin);
				Assert.Equal("Login", Application.loadedLevelName);
			}
		}

		[Fact]
		public void EmptyNameIsRefusedByTheCreateScreen()
		{
			using (GameRun run = new GameRun())
			{
				Assert.True(run.Login(), run.Log);
				Assert.Equal("CreatePlayerData", Application.loadedLevelName);
				Assert.True(run.Until(() => InstanceService<GuiService>.Instance.GetWidget("CreatePlayerUI") != null, 300), run.Log);
				GameRun.CreatePlayer("");
				run.Until(() => false, 30);
				string text = ((EditText)InstanceService<GuiService>.Instance.GetWidget("GameMessageBox").GetChild("GameMessageBoxSkin/Message_Text")).Text;
				Assert.Equal(NameConvention.GetMessageStr(50004), text);
				Assert.False(run.Logged("PlayerDataService/CreatePlayerData"), run.Log);
				Assert.Equal("CreatePlayerData", Application.loadedLevelName);
			}
		}
	}
}

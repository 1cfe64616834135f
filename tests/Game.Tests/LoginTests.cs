using System.IO;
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

		// The text the code put in the message box, null while the box is hidden.
		static string MessageBoxText()
		{
			if (InstanceService<GameMessageBox>.IsNull() || !InstanceService<GameMessageBox>.Instance.IsVisible) return null;
			return ((EditText)InstanceService<GuiService>.Instance.GetWidget("GameMessageBox").GetChild("GameMessageBoxSkin/Message_Text")).Text;
		}

		[Fact]
		public void FirstLoginCreatesThePlayerAndASecondLoginGoesStraightToMenu()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.LoginToMenu("Tester"), run.Log);
				// Zone login, room "main" joined, the player's tables loaded, then the create screen.
				Assert.True(InstanceService<LoginService>.Instance.IsLogin);
				Assert.True(run.Logged("Room main joined successfully"), run.Log);
				Assert.True(run.Logged("GameServer: created player Tester"), run.Log);
				Assert.Equal(1, Count(run.Log, "ChangeScene CreatePlayerData"));
				Assert.NotEmpty(InstanceService<PlayerPetService>.Instance.PetDataList);
				// The client's clock follows the server time the login answer carried (UTC milliseconds).
				Assert.InRange(CyterixUtils.GetUtcNowTime() - System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -5000, 5000);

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
		public void LockedAccountIsRefusedAndTheLoginEndsWithTheServersError()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				// The device's saved account (the machine login reuses it) is locked on the server.
				Singleton<OptionService>.Instance.SetOption(MobileSdkPlugin.GetDeviceIdentifier(), OptionService.Option.account, "locked01");
				run.Server.LockedAccounts.Add("locked01");
				Assert.False(run.Login(), run.Log);
				// The Login scene is the login-by-URL page: the refusal goes to the page with the server's error.
				Assert.Contains("OnLoginResponse(ACC_LOCK)", Application.ExternalCalls);
				Assert.False(InstanceService<LoginService>.Instance.IsLogin);
				Assert.False(InstanceService<LoginService>.Instance.IsLogining);
				Assert.False(run.Logged("LoadPlayerData"), run.Log);
				Assert.Equal("Login", Application.loadedLevelName);
			}
		}

		[Fact]
		public void AServerOfAnotherVersionRefusesTheLoginAndOfTheClientsVersionLetsItIn()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				// The client's version (test_version) goes only inside the password's hash.
				run.Server.RequiredVersion = "9.9";
				Assert.False(run.Login(), run.Log);
				Assert.Contains("OnLoginResponse(VERSION_ERROR)", Application.ExternalCalls);
				run.Server.RequiredVersion = "test_version";
				Assert.True(run.Login(), run.Log);
			}
		}

		[Fact]
		public void WrongGameVersionShowsTheVersionMessageAndTheScreenDoesNotLogIn()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				// The dynamic config's GameVersion is test_version.
				InstanceService<GameSettingComp>.Instance._Version = "0.9";
				Assert.True(run.Until(() => MessageBoxText() != null, 600), run.Log);
				Assert.Equal("This Game Version can't run !! please update game", MessageBoxText());
				GameRun.Press("LoginMainUI");
				run.Until(() => false, 30);
				Assert.False(run.Logged("LoginToServer"), run.Log);
				Assert.Equal("Login", Application.loadedLevelName);
			}
		}

		// A copy of the server's data whose only game world server has state 0, the device listed as a developer's if asked.
		static string MaintenanceData(bool developerDevice)
		{
			string source = Path.Combine(Path.GetDirectoryName(typeof(GameServer.Server).Assembly.Location), "GameServerData");
			string data = Path.Combine(Path.GetTempPath(), "maintain-" + System.Guid.NewGuid().ToString("N"));
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				string copy = Path.Combine(data, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			File.WriteAllText(Path.Combine(data, "settings.json"), File.ReadAllText(Path.Combine(source, "settings.json")).Replace("\"state\": 1", "\"state\": 0"));
			string config = Path.Combine(data, "www", "web", "dynamic_config.xml");
			if (developerDevice) File.WriteAllText(config, File.ReadAllText(config).Replace("<GameVersion>", "<Devices><Device>" + MobileSdkPlugin.GetDeviceIdentifier() + "</Device></Devices><GameVersion>"));
			return data;
		}

		[Fact]
		public void WithEveryServerUnderMaintenanceTheLoginShowsTheMaintenanceMessageButADevelopersDeviceLogsIn()
		{
			if (Fresh.Run()) return;
			string data = MaintenanceData(false);
			using (GameRun run = new GameRun(dataDir: data))
			{
				Assert.False(run.Login(), run.Log);
				Assert.Equal("Sorry, the server is currently under maintenance. Please come back later.", MessageBoxText());
				Assert.False(run.Logged("NullReferenceException"), run.Log);
				Assert.Equal("Login", Application.loadedLevelName);
			}
			Directory.Delete(data, true);

			// A developer's device still logs in.
			data = MaintenanceData(true);
			using (GameRun run = new GameRun(dataDir: data))
			{
				Assert.True(run.Login(), run.Log);
				Assert.Equal("CreatePlayerData", Application.loadedLevelName);
			}
			Directory.Delete(data, true);
		}

		[Fact]
		public void AStaticTableThatDoesNotLoadEndsTheLoginsLoadingWithTheConnectionMessage()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				// A static table read from a file that is not there never loads; its wait times out after a second.
				SFSConfig.TIME_OUT = 1f;
				Assert.True(run.Until(() => Application.loadedLevelName == "Login" && InstanceService<TableService>.Instance.GetTable(typeof(lucky_soul)) != null, 600), run.Log);
				InstanceService<TableService>.Instance.GetTable(typeof(lucky_soul)).TableSource = "no_such_table";
				Assert.False(run.Login(), run.Log);
				Assert.True(run.Logged("wait for loading in table<lucky_soul> has been time out"), run.Log);
				// The loading screen closes and stays closed under the message.
				Assert.Equal(InstanceService<LoginService>.Instance.ConnectionFailedTxt, MessageBoxText());
				run.Until(() => false, 10);
				Assert.False(InstanceService<LoadingService>.Instance.IsShow);
			}
		}

		[Fact]
		public void EmptyOrBlockedNameIsRefusedByTheCreateScreen()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.Login(), run.Log);
				Assert.Equal("CreatePlayerData", Application.loadedLevelName);
				Assert.True(run.Until(() => InstanceService<GuiService>.Instance.GetWidget("CreatePlayerUI") != null, 300), run.Log);
				GameRun.CreatePlayer("");
				Assert.True(run.Until(() => MessageBoxText() != null, 30), run.Log);
				Assert.Equal(NameConvention.GetMessageStr(TextConfig.NameWordNumLimt), MessageBoxText());
				// The name block list (Config/CharacterNameBlock_en) allows letters, digits and '_' only.
				GameRun.Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
				// Typed into the name box: a click on it, then the keys.
				Host.Click(560, 570);
				run.Until(() => false, 5);
				Host.Type("Bad name!");
				run.Until(() => false, 5);
				GameRun.Press("CreatePlayerUI/PlayerName_Panel/OK_Button");
				Assert.True(run.Until(() => MessageBoxText() == NameConvention.GetMessageStr(TextConfig.NameSpecialWordLimt), 30), MessageBoxText() + "\n" + run.Log);
				Assert.False(run.Logged("PlayerDataService/CreatePlayerData"), run.Log);
				Assert.Equal("CreatePlayerData", Application.loadedLevelName);
			}
		}
	}
}

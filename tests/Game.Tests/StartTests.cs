using Cyterix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TitleStartsTheServicesInCategoryOrderThenLoadsGameFlowAndLogin()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun(withServer: false))
			{
				// The scene's main service (category Service_Main) starts only after the persistent system services.
				bool outOfOrder = false;
				Assert.True(run.Until(() =>
				{
					TitleMain title = Object.FindObjectOfType<TitleMain>();
					EssentialService essential = Object.FindObjectOfType<EssentialService>();
					if (title != null && title.IsInited && (essential == null || !essential.IsInited || !InstanceService<SingletonService>.Instance.IsInited)) outOfOrder = true;
					return Application.loadedLevelName == "Login";
				}, 300), run.Log);
				Assert.False(outOfOrder);
				// TitleMain loaded the config (the server's address) and changed the scene to GameFlow, which went on to Login.
				Assert.Equal("127.0.0.1", InstanceService<SmartFoxService>.Instance.IP);
				Assert.True(run.Logged("ChangeScene GameFlow"));
			}
		}

		[Fact]
		public void ConvertCustomEnumGivesTheGameOwnSceneAndCommandNames()
		{
			if (Fresh.Run()) return;
			SceneConfig scene = CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Battle);
			Assert.Equal("Battle", CyterixConvert.GetCustomEnumString<SceneConfig>(scene));
			MessageType command = CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA);
			Assert.Equal("EVENT_ARENA", CyterixConvert.GetCustomEnumString<MessageType>(command));
			Assert.Equal("EVENT_LOGIN", CyterixConvert.GetCustomEnumString<MessageType>(MessageType.EVENT_LOGIN));
		}
	}
}

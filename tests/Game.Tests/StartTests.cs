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
				Assert.True(run.Until(() => Application.loadedLevelName == "Login", 300), run.Log);
				// System services start before the scene's main service, which loaded the config.
				Assert.True(InstanceService<SingletonService>.Instance.IsInited);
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

// Stands in for the Play Games plug-in's GooglePlayGames.Native.PInvoke.PlatformConfiguration (named by the in-tree IClientImpl; there is no native layer here).
namespace GooglePlayGames.Native.PInvoke
{
	public abstract class PlatformConfiguration
	{
	}
}

// Stands in for the Play Games plug-in's GooglePlayGames.BasicApi.Multiplayer.Invitation (named by the in-tree InvitationReceivedDelegate; no invitation ever arrives here).
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}
}

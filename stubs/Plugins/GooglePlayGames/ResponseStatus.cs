// Stands in for the Play Games plug-in's GooglePlayGames.BasicApi.ResponseStatus (named by the in-tree IEventsClient).
namespace GooglePlayGames.BasicApi
{
	public enum ResponseStatus
	{
		Success = 1,
	}
}

// Stands in for the Play Games plug-in's GooglePlayGames.BasicApi.CommonStatusCodes: the status handed to its callbacks.
namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
		Success = 0,
		SignInRequired = 4,
	}
}

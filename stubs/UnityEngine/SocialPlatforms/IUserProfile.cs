// Stand-in for UnityEngine.SocialPlatforms.IUserProfile: a player as a social backend knows them.
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}
}

// Stand-in for UnityEngine.SocialPlatforms.IScore: one score on a leaderboard.
namespace UnityEngine.SocialPlatforms
{
	public interface IScore
	{
		long value { get; }
	}
}

// Stands in for the Play Games plug-in's GooglePlayGames.PlayGamesScore: one score on one board.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesScore : IScore
	{
		private long mValue;

		internal PlayGamesScore(long value)
		{
			mValue = value;
		}

		public long value { get { return mValue; } }
	}
}

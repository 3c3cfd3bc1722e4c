/*
 * Daily = 1, Weekly = 2 and AllTime = 3, leaving 0 without a member.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardTimeSpan
	{
		Daily = 1,
		Weekly,
		AllTime
	}
}

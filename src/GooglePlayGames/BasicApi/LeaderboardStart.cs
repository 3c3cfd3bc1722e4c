/*
 * TopScores = 1 and PlayerCentered = 2, so the zero default matches no member.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart
	{
		TopScores = 1,
		PlayerCentered
	}
}

/*
 * Numbering starts at 1 (Public = 1, Social = 2), so the default value 0 matches no member.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardCollection
	{
		Public = 1,
		Social
	}
}

/*
 * Event visibility starts at 1, with Hidden = 1 and Revealed = 2, so 0 has no name.
 */
namespace GooglePlayGames.BasicApi.Events
{
	public enum EventVisibility
	{
		Hidden = 1,
		Revealed
	}
}

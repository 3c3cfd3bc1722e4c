/*
 * Unknown is -1, so SD through FullHD take the values 0 to 3 in order.
 */
namespace GooglePlayGames.BasicApi
{
	public enum VideoQualityLevel
	{
		Unknown = -1,
		SD,
		HD,
		XHD,
		FullHD
	}
}

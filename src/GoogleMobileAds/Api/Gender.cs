/*
 * Gender values; Unknown is zero and so is the default.
 */
namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown,
		Male,
		Female
	}
}

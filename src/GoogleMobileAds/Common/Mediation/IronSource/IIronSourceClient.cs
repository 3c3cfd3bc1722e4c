/*
 * Mediation client contract with a single call that passes a consent flag.
 */
namespace GoogleMobileAds.Common.Mediation.IronSource
{
	public interface IIronSourceClient
	{
		void SetConsent(bool consent);
	}
}

/*
 * Consent states, where UNKNOWN is zero and therefore the default value.
 */
namespace GoogleMobileAds.Api.Mediation.Vungle
{
	public enum VungleConsent
	{
		UNKNOWN,
		ACCEPTED,
		DENIED
	}
}

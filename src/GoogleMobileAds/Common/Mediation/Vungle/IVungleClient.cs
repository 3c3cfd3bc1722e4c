/*
 * Mediation client that stores a consent status together with a consent message version and reads
 * both back.
 */
using GoogleMobileAds.Api.Mediation.Vungle;

namespace GoogleMobileAds.Common.Mediation.Vungle
{
	public interface IVungleClient
	{
		void UpdateConsentStatus(VungleConsent consentStatus, string consentMessageVersion);

		VungleConsent GetCurrentConsentStatus();

		string GetCurrentConsentMessageVersion();
	}
}

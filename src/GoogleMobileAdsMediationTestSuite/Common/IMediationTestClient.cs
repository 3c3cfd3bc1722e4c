/*
 * Test suite client: set its AdRequest, Show it for an app id, and learn of dismissal through the
 * event.
 */
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAdsMediationTestSuite.Common
{
	public interface IMediationTestClient
	{
		event EventHandler<EventArgs> OnMediationTestSuiteDismissed;

		AdRequest AdRequest
		{
			set;
		}

		void Show(string appId);
	}
}

// Stands in for the Google Mobile Ads mediation test suite (GoogleMobileAdsMediationTestSuite.Api):
// Show draws nothing.
namespace GoogleMobileAdsMediationTestSuite.Api
{
    public static class MediationTestSuite
    {
        public static void Show(string appId)
        {
        }
    }
}

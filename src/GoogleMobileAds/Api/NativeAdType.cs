/*
 * Native ad kinds; CustomTemplate is the only member and therefore the default.
 */
namespace GoogleMobileAds.Api
{
	public enum NativeAdType
	{
		CustomTemplate
	}
}

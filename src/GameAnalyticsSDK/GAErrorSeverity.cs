/*
 * Error severity levels, numbered from 0 for Undefined up to 5 for Critical.
 */
namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
}

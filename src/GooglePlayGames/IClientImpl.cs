/*
 * Per-platform hooks the Play Games client needs: popup placement, player stats through a status
 * callback, and creation of platform configuration and token clients.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		void SetGravityForPopups(System.IntPtr apiClient, Gravity gravity);

		void GetPlayerStats(System.IntPtr apiClientPtr, System.Action<CommonStatusCodes, PlayerStats> callback);

		PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

		TokenClient CreateTokenClient(bool reset);
	}
}

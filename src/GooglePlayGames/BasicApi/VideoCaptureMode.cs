/*
 * Unknown is -1, so the implicit values are File = 0 and Stream = 1.
 */
namespace GooglePlayGames.BasicApi
{
	public enum VideoCaptureMode
	{
		Unknown = -1,
		File,
		Stream
	}
}

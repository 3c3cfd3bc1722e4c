/*
 * Unknown is -1 and Shown restarts at 1, giving Started 2, Stopped 3 and Dismissed 4; 0 has no
 * member.
 */
namespace GooglePlayGames.BasicApi
{
	public enum VideoCaptureOverlayState
	{
		Unknown = -1,
		Shown = 1,
		Started,
		Stopped,
		Dismissed
	}
}

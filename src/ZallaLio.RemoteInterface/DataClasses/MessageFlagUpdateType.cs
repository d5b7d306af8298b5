/*
 * Per-flag update choice: leave it unchanged, set it true, or false.
 */
namespace ZallaLio.RemoteInterface.DataClasses
{
	public enum MessageFlagUpdateType
	{
		Leave,
		True,
		False
	}
}

/*
 * Lets an object report, through a read-only flag, whether it may be shared.
 */
namespace ZallaLio.RemoteInterface
{
	public interface IShare
	{
		bool SharingEnabled
		{
			get;
		}
	}
}

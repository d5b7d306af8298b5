namespace ZallaLio.RemoteInterface
{
	/// <summary>
	/// Able to be deleted.
	/// </summary>
	public interface IDelete
	{
		/// <summary>
		/// Whether this object allows deletion.
		/// </summary>
		bool DeletingEnabled
		{
			get;
		}
	}
}

namespace EvbeDex.ZallaLio.Remoting.Switches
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

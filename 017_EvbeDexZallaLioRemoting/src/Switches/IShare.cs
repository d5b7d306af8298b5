namespace EvbeDex.ZallaLio.Remoting.Switches
{
	public interface IShare
	{
		/// <summary>
		/// Whether this object allows sharing.
		/// </summary>
		bool SharingEnabled
		{
			get;
		}
	}
}

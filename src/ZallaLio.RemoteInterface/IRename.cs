using System;

namespace ZallaLio.RemoteInterface
{
	/// <summary>
	/// Object is able be renamed.
	/// </summary>
	public interface IRename 
	{
		/// <summary>
		/// Whether this object allows renaming.
		/// </summary>
		bool RenamingEnabled
		{
			get;
		}
	}
}

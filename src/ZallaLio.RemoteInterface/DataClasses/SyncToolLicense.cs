using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Objects holding information about a SyncTool license
	/// </summary>
	[Serializable()]
	public class SyncToolLicense
	{
		/// <summary>
		/// True if the license is a trial license
		/// </summary>
		public bool Trial;
		/// <summary>
		/// The number of SyncTool users allotted for this license
		/// </summary>
		public string License = "";
		/// <summary>
		/// When the license expires
		/// </summary>
		public DateTime Expiration = DateTime.MinValue;
		/// <summary>
		/// The validation key unique for this ZallaLio installation that will determine if this license is valid
		/// </summary>
		public string Validation = "";
		/// <summary>
		/// Domain that can use SyncTool
		/// </summary>
		public string Domain = "";
		/// <summary>
		/// The activation key for when SyncTool is activated
		/// </summary>
		public string ActivationKey = "";
	}
}

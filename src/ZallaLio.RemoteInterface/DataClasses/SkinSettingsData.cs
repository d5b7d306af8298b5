using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Summary description for SkinSettingsData.
	/// </summary>
	[Serializable()]
	public class SkinSettingsData
	{
		#region Fields and Properties
		
		/// <summary>
		/// True so that configurable domains can have their own settings
		/// </summary>
		public bool allowSkinSettingForDomains;
		/// <summary>
		/// True so that users can have their own settings
		/// </summary>
		public bool allowSkinSettingForUsers;
		/// <summary>
		/// The skin that will be used by default
		/// </summary>
		public string defaultSkin = "Default";
		
		#endregion
	}
}

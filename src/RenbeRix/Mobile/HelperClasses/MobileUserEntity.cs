using System;
using EvbeDex.Common.TimeZone;
using RenbeRix.HelperClasses;

namespace RenbeRix.Mobile.HelperClasses
{
	/// <summary>
	/// Store the user information of the current user accessing the application
	/// </summary>
	[Serializable]
	public class MobileUserEntity
	{
		private EvbeDex.Common.TimeZone.TimeZoneInfo _timeZoneInfo;
		private int _timeZoneIndex = -1;

		public MobileUserEntity()
		{
			UserName = "";
		    Password = "";
			hasAuthenticated = false;
		}

		#region Primary Info

		public string UserName { get; set; }

	    public string Password { get; set; }

		public bool hasAuthenticated { get; set; }

		#endregion

		#region Misc Settings

		/// <summary>
		/// A TimeZoneInfo object that represents the current user's timezone setting
		/// </summary>
		public EvbeDex.Common.TimeZone.TimeZoneInfo TimeZoneConverter
		{
			get
			{
				if (_timeZoneInfo == null)
				{
					_timeZoneInfo = TimeZoneImporter.GetValidTimeZone(TimeZoneIndex, true);
				}

				return _timeZoneInfo;
			}
		}

		/// <summary>
		/// An integer representing the current user's timezone setting
		/// </summary>
		public int TimeZoneIndex
		{
			get
			{
				if (_timeZoneIndex == -1)
				{
					var userData = new ZallaLio.RemoteInterface.DataClasses.UserData();
                    userData.UserName = UserName;
					userData.Password = Password;

					try
					{
						var userMailSettingsData = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, UserName);
						if (userMailSettingsData != null)
						{
							_timeZoneIndex = userMailSettingsData.TimeZoneIndex;
						}
					}
					catch	// remote error might occur
					{
						_timeZoneIndex = -1;
					}
				}
				return _timeZoneIndex;
			}
		}

		#endregion
	}
}

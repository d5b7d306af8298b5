using System;
using System.Collections;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.TimeZone;
using TimeZoneInfo = EvbeDex.Common.TimeZone.TimeZoneInfo;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Converts between UTC and the user's time using the time-zone index stored in their mail
	/// settings.
	/// </summary>
	public class UserInformation
	{
	    /// <summary>
	    /// Lookup from time-zone index to zone, filled once from the default zone list and shared
	    /// by every user; reads and the first fill happen under lockUserTimeHT.
	    /// </summary>
	    private static Hashtable UserTimeHT = null;
	    private static object lockUserTimeHT = new object();

	    public static string UsersMailPage
	    {
            get{ return "frmMessages.aspx"; }
	    }

        /// <summary>
        /// Converts the utc time to the user's time
        /// </summary>
        /// <returns>Users datetime</returns>
        public static DateTime GetUsersLocalTime()
        {
            DateTime serverNow = DateTime.UtcNow;
            // The result is marked Local so it is treated as a wall-clock time; its value is the
            // user's time, not the server's.
            DateTime AdjustedDateTime = new DateTime(serverNow.Add(GetUserTimeZoneBias(DateTime.UtcNow)).Ticks, DateTimeKind.Local);
            return AdjustedDateTime;
        }

        public static DateTime ConvertUtcToLocal(DateTime UtcTime)
        {
            return UtcTime.Add(GetUserTimeZoneBias(UtcTime));
        }

        public static DateTime ConvertLocalToUtc(DateTime LocalTime)
        {
            // The bias is worked out from a local time treated as if it were UTC, so close to a
            // daylight-saving change the result can differ by the daylight offset.
            return LocalTime.Subtract(GetUserTimeZoneBias(LocalTime));
        }

        /// <summary>
        /// Returns the bias for the given utc-time and user
        /// </summary>
        /// <param name="utcTime">UTC date time</param>
        /// <returns></returns>
        public static TimeSpan GetUserTimeZoneBias(DateTime utcTime)
        {
            return GetUserTimeZoneBias(Global.CurrentUser, utcTime);
        }

        /// <summary>
        /// Returns the bias for the given utc-time and user
        /// </summary>
        /// <param name="User">User data whose time bias you would like</param>
        /// <param name="utcTime">UTC date time</param>
        /// <returns>Time Span offset to get the users datetime</returns>
        public static TimeSpan GetUserTimeZoneBias(UserData User, DateTime utcTime)
        {
            return GetUserTimeZoneBias(User, utcTime, User.EmailAddress);
        }

        /// <summary>
        /// This returns the time zone for the given user
        /// </summary>
        /// <param name="User">User who is doing the querying</param>
        /// <returns>Time zone info struct</returns>
        public static TimeZoneInfo GetUserTimeZone(UserData User)
        {
            try
            {
                int index = UserCache.GetUsersMailSettings(User, User.EmailAddress).timeZoneIndex;

                object obj;
                lock (lockUserTimeHT)
                {
                    if (UserTimeHT == null)
                    {
                        UserTimeHT = new Hashtable();
                        TimeZoneInfo[] tzis = TimeZoneImporter.ImportDefaults();
                        foreach (TimeZoneInfo tzi in tzis)
                            UserTimeHT[tzi.Index] = tzi;
                    }

                    obj = UserTimeHT[index];
                }

                // An unknown index gives an empty TimeZoneInfo rather than null.
                if (obj == null)
                    return new TimeZoneInfo();

                return (TimeZoneInfo)obj;
            }
            catch
            {
                return new TimeZoneInfo();
            }
        }

        /// <summary>
        /// This returns the time zone bias for the given user
        /// </summary>
        /// <param name="User">User who is doing the querying</param>
        /// <param name="utcTime">UTC date time</param>
        /// <param name="emailAddress">The email for who to get their time zone data for</param>
        /// <returns>Time Span offset to get the users datetime</returns>
        public static TimeSpan GetUserTimeZoneBias(UserData User, DateTime utcTime, string emailAddress)
        {
            try
            {
                int index = UserCache.GetUsersMailSettings(User, emailAddress).timeZoneIndex;

                object obj;
                lock (lockUserTimeHT)
                {
                    if (UserTimeHT == null)
                    {
                        UserTimeHT = new Hashtable();
                        TimeZoneInfo[] tzis = TimeZoneImporter.ImportDefaults();
                        foreach (TimeZoneInfo tzi in tzis)
                            UserTimeHT[tzi.Index] = tzi;
                    }

                    obj = UserTimeHT[index];
                }

                // An unknown index falls back to the server's own offset.
                if (obj == null)
                    return System.TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);

                TimeZoneInfo zone = (TimeZoneInfo)obj;
                // UTCBias plus the daylight or standard bias, in minutes, with the sign flipped;
                // for example 300 + (-60) = 240 minutes gives an offset of -4 hours.
                if (zone.IsDaylightUtc(utcTime))
                    return new TimeSpan(0, zone.UTCBias + zone.UTCBiasDaylight, 0).Negate();

                return new TimeSpan(0, zone.UTCBias + zone.UTCBiasStandard, 0).Negate();
            }
            catch
            {
                // Any failure, such as the settings not loading, means no shift: the time is
                // treated as UTC.
                return new TimeSpan(0);
            }
        }
    }
}

/*
 * Holds a user's mail settings in the ASP.NET application cache under a caller-chosen key. Set Key
 * before reading or writing tmpUser; reading gives null once the entry has expired or was never
 * stored.
 */
using System;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	public class CacheSetup : System.Web.UI.Page
	{
        private string key;
        private string strName;
        /// <summary>
        /// One shared instance, so a Key set on it applies to every caller that uses it.
        /// </summary>
        public static CacheSetup Empty = new CacheSetup();

        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        public string StrName
        {
            get { return strName; }
            set { strName = value; }
        }

        /// <summary>
        /// Read and written by Key; items are held at low priority for five minutes.
        /// </summary>
        public UserMailSettingsData tmpUser
        {
            get { return (UserMailSettingsData)HttpContext.Current.Cache[Key]; }
            // Expiry is absolute, five minutes after each write; TimeSpan.Zero means reads do not
            // extend it.
            set { HttpContext.Current.Cache.Insert(Key, value, null, DateTime.Now.AddMinutes(5), TimeSpan.Zero, System.Web.Caching.CacheItemPriority.Low, null); }
        }
    }
}

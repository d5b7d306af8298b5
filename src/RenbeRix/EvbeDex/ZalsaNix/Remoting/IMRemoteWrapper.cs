/*
 * Static front to the RemoteIM service. Login opens a session: the Base64 session string RemoteIM
 * returns is decoded into a text key, the user name and password are encrypted with it, and both
 * go back with the original session string. Every other method passes the literal "debug" as its
 * first argument and retries once if the call throws SessionTimeOutException. A second timeout, or
 * any other exception, reaches the caller.
 */
using System;
using EvbeDex.ZallaLio.Utilities;
using RemoteIMInterface;
using ZallaLio.Config.Exceptions;

namespace EvbeDex.ZalsaNix.Remoting
{
	/// <summary>
	/// Summary description for IMRemoteWrapper.
	/// </summary>
	public class IMRemoteWrapper
	{
		/// <summary>
		/// Returns whatever RemoteIM.Login returns for the encrypted credentials; InitializeSession
		/// must run first because its result supplies both the session string and the encryption
		/// key.
		/// </summary>
		public static User Login(string userName, string password)
		{
			string strSK = RemoteIM.InitializeSession();
			// The key text is obtained by decoding the Base64 bytes with Encoding.Default, the
			// system's default code page, so the same encoding must be used wherever this key is
			// derived.
			string strKey = System.Text.Encoding.Default.GetString(Convert.FromBase64String(strSK));
			byte[] encryptedUserName = Encrypt(strKey, userName);
			byte[] encryptedPassword = Encrypt(strKey, password);
			// The original Base64 session string is sent, not the decoded key text.
			return RemoteIM.Login(strSK, encryptedUserName, encryptedPassword);
		}

		/// <summary>
		/// The string is turned into bytes with Encoding.Default before encryption.
		/// </summary>
		private static byte[] Encrypt(string key, string encryptStr)
		{
			return Encrypt(key, System.Text.Encoding.Default.GetBytes(encryptStr));
		}

		private static byte[] Encrypt(string key, byte[] encryptBytes)
		{
			CryptographyHelper cryptography = new CryptographyHelper(0);
			// The helper is keyed from a Random seeded with the key's hash code, so the same key
			// string yields the same seed and the same Random sequence under the same runtime.
			System.Random rndRejindael = new System.Random(key.GetHashCode());
			cryptography.SetKey(ref rndRejindael);
			return cryptography.Encode(encryptBytes);
		}

		/// <summary>
		/// Builds the helper exactly as Encrypt does, so bytes encrypted with a key decode with the
		/// same key.
		/// </summary>
		private static byte[] Decrypt(string key, string decryptStr)
		{
			return Decrypt(key, System.Text.Encoding.Default.GetBytes(decryptStr));
		}

		private static byte[] Decrypt(string key, byte[] decryptBytes)
		{
			CryptographyHelper cryptography = new CryptographyHelper(0);
			System.Random rndRejindael = new System.Random(key.GetHashCode());
			cryptography.SetKey(ref rndRejindael);
			return cryptography.Decode(decryptBytes);
		}

        /// <summary>
        /// Returns null only if RemoteIM itself returns null: a first SessionTimeOutException
        /// triggers one identical retry, and any exception from the retry propagates.
        /// </summary>
        public static Domain[] GetDomains()
        {
            Domain[] retVal = null;
            try
            {
                retVal = RemoteIM.GetDomains("debug");
            }
            catch(SessionTimeOutException)
            {
                retVal = RemoteIM.GetDomains("debug");
            }
            return retVal;
        }
        /// <summary>
        /// The retry sends the same domain and settings objects again.
        /// </summary>
        public static Domain AddDomain(Domain domain, DomainSettings settings)
        {
            Domain retVal = null;
            try
            {
                retVal = RemoteIM.AddDomain("debug", domain, settings);
            }
            catch(SessionTimeOutException)
            {
                retVal = RemoteIM.AddDomain("debug", domain, settings);
            }
            return retVal;
        }
        /// <summary>
        /// A timeout on the retry propagates, as in every method below.
        /// </summary>
        public static void DeleteDomain(string domainName)
        {
            try
            {
                RemoteIM.DeleteDomain("debug", domainName);
            }
            catch(SessionTimeOutException)
            {
                RemoteIM.DeleteDomain("debug", domainName);
            }
        }
        /// <summary>
        /// Same single-retry pattern, keyed by domain name.
        /// </summary>
        public static DomainSettings GetDomainSettings(string domainName)
        {
            DomainSettings retVal = null;
            try
            {
                retVal = RemoteIM.GetDomainSettings("debug", domainName);
            }
            catch(SessionTimeOutException)
            {
                retVal = RemoteIM.GetDomainSettings("debug", domainName);
            }
            return retVal;
        }
        public static void SetDomainSettings(string domainName, DomainSettings settings)
        {
            try
            {
                RemoteIM.SetDomainSettings("debug", domainName, settings);
            }
            catch(SessionTimeOutException)
            {
                RemoteIM.SetDomainSettings("debug", domainName, settings);
            }
        }
        /// <summary>
        /// Returns the users RemoteIM lists for the named domain, with one retry on timeout.
        /// </summary>
        public static User[] GetUsers(string domainName)
        {
            User[] retVal = null;
            try
            {
                retVal = RemoteIM.GetUsers("debug", domainName);
            }
            catch(SessionTimeOutException)
            {
                retVal = RemoteIM.GetUsers("debug", domainName);
            }
            return retVal;
        }
        public static Group[] GetGroups(string domainName)
        {
            Group[] retVal = null;
            try
            {
                retVal = RemoteIM.GetGroups("debug", domainName);
            }
            catch(SessionTimeOutException)
            {
                retVal = RemoteIM.GetGroups("debug", domainName);
            }
            return retVal;
        }
        /// <summary>
        /// Users are looked up by email address rather than by name and domain.
        /// </summary>
        public static User GetUser(string emailAddress)
        {
            User retVal = null;
            try
            {
                retVal = RemoteIM.GetUser("debug", emailAddress);
            }
            catch(SessionTimeOutException)
            {
                retVal = RemoteIM.GetUser("debug", emailAddress);
            }
            return retVal;
        }
        /// <summary>
        /// Returns the user object RemoteIM hands back from the add.
        /// </summary>
        public static User AddUser(User user)
        {
            User retVal = null;
            try
            {
                retVal = RemoteIM.AddUser("debug", user);
            }
            catch(SessionTimeOutException)
            {
                retVal = RemoteIM.AddUser("debug", user);
            }
            return retVal;
        }
        public static void UpdateUser(User user)
        {
            try
            {
                RemoteIM.UpdateUser("debug", user);
            }
            catch(SessionTimeOutException)
            {
                RemoteIM.UpdateUser("debug", user);
            }
        }
        public static void DeleteUser(string emailAddress)
        {
            try
            {
                RemoteIM.DeleteUser("debug", emailAddress);
            }
            catch(SessionTimeOutException)
            {
                RemoteIM.DeleteUser("debug", emailAddress);
            }
        }
        /// <summary>
        /// Same single-retry pattern, keyed by the user's email address.
        /// </summary>
        public static UserSettings GetUserSettings(string emailAddress)
        {
            UserSettings retVal = null;
            try
            {
                retVal = RemoteIM.GetUserSettings("debug", emailAddress);
            }
            catch(SessionTimeOutException)
            {
                retVal = RemoteIM.GetUserSettings("debug", emailAddress);
            }
            return retVal;
        }
        public static void SetUserSettings(string emailAddress, UserSettings settings)
        {
            try
            {
                RemoteIM.SetUserSettings("debug", emailAddress, settings);
            }
            catch(SessionTimeOutException)
            {
                RemoteIM.SetUserSettings("debug", emailAddress, settings);
            }
        }
        /// <summary>
        /// Groups are also looked up by an email address, which is passed through unchanged.
        /// </summary>
        public static Group GetGroup(string emailAddress)
        {
            Group retVal = null;
            try
            {
                retVal = RemoteIM.GetGroup("debug", emailAddress);
            }
            catch(SessionTimeOutException)
            {
                retVal = RemoteIM.GetGroup("debug", emailAddress);
            }
            return retVal;
        }
        /// <summary>
        /// Returns the group object RemoteIM hands back from the add.
        /// </summary>
        public static Group AddGroup(Group group)
        {
            Group retVal = null;
            try
            {
                retVal = RemoteIM.AddGroup("debug", group);
            }
            catch(SessionTimeOutException)
            {
                retVal = RemoteIM.AddGroup("debug", group);
            }
            return retVal;
        }
        public static void UpdateGroup(Group group)
        {
            try
            {
                RemoteIM.UpdateGroup("debug", group);
            }
            catch(SessionTimeOutException)
            {
                RemoteIM.UpdateGroup("debug", group);
            }
        }
        /// <summary>
        /// Deletes by email address, with one retry on timeout.
        /// </summary>
        public static void DeleteGroup(string emailAddress)
        {
            try
            {
                RemoteIM.DeleteGroup("debug", emailAddress);
            }
            catch(SessionTimeOutException)
            {
                RemoteIM.DeleteGroup("debug", emailAddress);
            }
        }
	}
}

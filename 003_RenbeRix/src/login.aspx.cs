using System;
using System.Web.UI;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix
{
    /// <summary>
    /// The older login page: its helpers turn text into the bytes the service's login takes
    /// (one byte a character) and back, and log a user in.
    /// </summary>
    public class Login : Page
    {
        /// <summary>
        /// Logs the address (or the system admin's name) in; UserData.Empty when the service refuses.
        /// </summary>
        public static UserData login(string emailAddress, string password)
        {
            return RemoteWrapper.Login(emailAddress, password);
        }

        public static byte[] StringToBytes(string convertStr)
        {
            byte[] returnVal = new byte[convertStr.Length];
            for (int i = 0; i < convertStr.Length; i++)
                returnVal[i] = (byte)convertStr[i];
            return returnVal;
        }

        public static string BytesToString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
                chars[i] = (char)bytes[i];
            return new string(chars);
        }
    }
}

using System;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail
    {
        /// <summary>
        /// Takes a restored user (its folder back under the domain's Users folder) into the
        /// domain's account list. Returns the error, or "" when done.
        /// </summary>
        public string AttachUser(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            string[] parts = (email ?? "").Trim().Split('@');
            if (parts.Length != 2 || parts[0].Length == 0 || parts[1].Length == 0)
                return "Invalid email address: " + email;
            try
            {
                if (!mailman.AttachUser(parts[1], parts[0]))
                    return "The user could not be attached: " + email;
            }
            catch (NameInUseException)
            {
                return "The user already exists: " + email;
            }
            return "";
        }
    }
}

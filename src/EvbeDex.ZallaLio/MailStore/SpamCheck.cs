using System;
using System.Net.Sockets;

using System.Runtime.Remoting;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Data class to hold information about a block.
	/// </summary>
	public class SpamCheck : System.IComparable
    {
        public bool enabled     = false;
        public bool smtpEnabled = false;
        /// <summary>
        /// Defaults to 10 when not set.
        /// </summary>
        public int weight       = 10;
        public string name = "";
        public string description = "";

        /// <summary>
        /// Spam check constructor
        /// <param name="name">Name of the spam check</param>
        /// <param name="description">Description of what the spam check does</param>
        /// </summary>
        public SpamCheck(string name, string description)
        {
            this.name        = name;
            this.description = description;
        }

        /// <summary>
        /// Returns the name of the spam check
        /// </summary>
        /// <returns>Name of the spam check</returns>
        public override string ToString()
        {
            return name;
        }

        #region IComparable Members

        /// <summary>
        /// Compare this spamcheck to another
        /// </summary>
        /// <param name="obj">Spam check</param>
        /// <returns>Item is less than (-1), greater than (1), or equal to (0) specified spam check.</returns>
        public int CompareTo(object obj)
        {
            // Compares by ToString, which is the name, so two checks with the same name compare
            // equal. A null obj throws.
            return ToString().CompareTo(obj.ToString());
        }

        #endregion
    }
}

using System.Text;
using ZallaLio.Config.UserSettings;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// AutoResponder data class
	/// </summary>
    public class AutoResponder
    {
        public AutoResponseRestrictionOptions restriction = AutoResponseRestrictionOptions.OncePerDayPerSender;
        public string name    = "";
        public string subject = "";
        public string body    = "";
        public bool ishtml    = false;

        /// <summary>
        /// Encodes the subject into an ASCII string that conforms to RFC 2047
        /// </summary>
        /// <returns>ASCII string that conforms to RFC 2047</returns>
        public string Get7bitSubject()
        {
            // Sized for the worst case, where every character becomes up to three "=XX" escapes.
            StringBuilder sb = new StringBuilder(subject.Length * 9);
            bool needsEncoding = false;

            for(int i = 0; i < subject.Length; i++)
            {
                // '=' and '_' have special meaning in Q-encoding, so they are always escaped.
                if(subject[i] == '=' || subject[i] == '_')
                    sb.AppendFormat("={0:X2}", (int)subject[i]);
                else if(subject[i] > 127)
                {
                    needsEncoding = true;
                    int len = (char.IsHighSurrogate(subject[i]) && i + 1 < subject.Length && char.IsLowSurrogate(subject[i + 1])) ? 2 : 1;
                    foreach(byte b in Encoding.UTF8.GetBytes(subject.Substring(i, len)))
                        sb.AppendFormat("={0:X2}", b);
                    i += len - 1;
                }
                else if(subject[i] == ' ')
                    sb.Append("_");
                else
                    sb.Append(subject[i]);
            }

            // The escaped text is used only when a non-ASCII character is present; otherwise the
            // subject is returned unchanged.
            if(needsEncoding)
                return string.Format("=?UTF-8?Q?{0}?=", sb.ToString());

            return subject;
        }

    }
}

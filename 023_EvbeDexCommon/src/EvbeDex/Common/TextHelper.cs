using System;
using System.Text;

namespace EvbeDex.Common
{
    /// <summary>
    /// Text hashing and date text helpers.
    /// </summary>
    public static class TextHelper
    {
        /// <summary>
        /// A hash of the text that is the same on every run and platform (the hashes are saved to
        /// disk): h = h * 31 + c over the characters, starting from 0.
        /// </summary>
        public static int HashString(string text)
        {
            int hash = 0;
            unchecked
            {
                foreach (char c in text)
                    hash = hash * 31 + c;
            }
            return hash;
        }

        /// <summary>
        /// <see cref="HashString"/>, giving 0 for null.
        /// </summary>
        public static int HashStringSafe(string text)
        {
            return text == null ? 0 : HashString(text);
        }

        /// <summary>
        /// The current local time as an RFC 822 date ("Sun, 13 Dec 2026 16:03:58 +0000").
        /// </summary>
        public static string GetRFC822Date()
        {
            return EvbeDex.Common.Text.Rfc822DateTime.ToString(DateTime.Now);
        }
    }
}

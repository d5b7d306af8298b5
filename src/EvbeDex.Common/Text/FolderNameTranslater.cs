using System;
using System.Globalization;
using System.Text;

namespace EvbeDex.Common.Text
{
    /// <summary>
    /// Folder names as shown and as stored: characters that a file name cannot hold
    /// (/ : * ? " &lt; &gt; | and %) are stored as "%XX". The backslash separates folders of a
    /// path and is left alone.
    /// </summary>
    public static class FolderNameTranslater
    {
        private const string Reserved = "%/:*?\"<>|";

        /// <summary>
        /// Shown name to stored name.
        /// </summary>
        public static string Translate(string name)
        {
            if (name == null)
                return null;
            var sb = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                if (Reserved.IndexOf(c) >= 0)
                    sb.Append('%').Append(((int)c).ToString("X2"));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Stored name to shown name: every "%XX" of a reserved character becomes that character.
        /// </summary>
        public static string UnTranslate(string name)
        {
            if (name == null || name.IndexOf('%') < 0)
                return name;
            var sb = new StringBuilder(name.Length);
            for (int i = 0; i < name.Length; i++)
            {
                int code;
                if (name[i] == '%' && i + 2 < name.Length
                    && int.TryParse(name.Substring(i + 1, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)
                    && Reserved.IndexOf((char)code) >= 0)
                {
                    sb.Append((char)code);
                    i += 2;
                }
                else
                {
                    sb.Append(name[i]);
                }
            }
            return sb.ToString();
        }
    }
}

using System;
using System.Text;

namespace EvbeDex.Common
{
    /// <summary>
    /// Base64 of UTF-8 text, as the SMTP AUTH exchange uses it.
    /// </summary>
    public static class ConvertHelper
    {
        public static string ToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string FromBase64(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64.Trim()));
        }
    }
}

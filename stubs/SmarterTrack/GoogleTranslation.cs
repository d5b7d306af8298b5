// Stand-in for an outside translation helper library (the namespace the web interface names): the
// language code a web translator takes for a culture. Called members only.
using System;

namespace SmarterTrack.HelperClasses.Translation
{
    public static class GoogleTranslation
    {
        /// <summary>
        /// The translator's code of a culture name: its language ("de-AT" gives "de"), except
        /// Chinese, which keeps the script ("zh-CN" for simplified, "zh-TW" for traditional), and
        /// Hebrew, which the translator names "iw".
        /// </summary>
        public static string GetGoogleSafeCulture(string cultureName)
        {
            string name = (cultureName ?? "").Trim();
            if (name.Length == 0)
                return "en";
            string lower = name.ToLowerInvariant();
            if (lower.StartsWith("zh", StringComparison.Ordinal))
                return lower == "zh-tw" || lower == "zh-hk" || lower == "zh-mo" || lower.StartsWith("zh-hant", StringComparison.Ordinal) ? "zh-TW" : "zh-CN";
            string language = lower.Split('-')[0];
            return language == "he" ? "iw" : language;
        }
    }
}

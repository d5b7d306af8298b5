using System;
using System.Globalization;

namespace EvbeDex.Common.ExtensionMethods
{
    /// <summary>
    /// String extensions. The *Invariant methods compare with the invariant culture, ignoring case.
    /// </summary>
    public static class StringExtensions
    {
        public static bool HasValue(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// True when the text holds more than white space.
        /// </summary>
        public static bool HasValueTrimmed(this string s)
        {
            return !string.IsNullOrWhiteSpace(s);
        }

        public static bool EqualsInvariant(this string s, string value)
        {
            return string.Equals(s, value, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Whether the string equals one of the values, case ignored.
        /// </summary>
        public static bool EqualsAnyInvariant(this string s, params string[] values)
        {
            foreach (string value in values)
                if (EqualsInvariant(s, value))
                    return true;
            return false;
        }

        public static bool StartsWithInvariant(this string s, string value)
        {
            return s != null && s.StartsWith(value, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool EndsWithInvariant(this string s, string value)
        {
            return s != null && s.EndsWith(value, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool ContainsInvariant(this string s, string value)
        {
            return IndexOfInvariant(s, value) >= 0;
        }

        /// <summary>
        /// <see cref="ContainsInvariant"/>, false also when the value sought is null.
        /// </summary>
        public static bool ContainsInvariantSafe(this string s, string value)
        {
            return value != null && ContainsInvariant(s, value);
        }

        public static int IndexOfInvariant(this string s, string value)
        {
            return s == null ? -1 : s.IndexOf(value, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Replaces every occurrence of <paramref name="oldValue"/>, matched ignoring case.
        /// </summary>
        public static string ReplaceInvariant(this string s, string oldValue, string newValue)
        {
            int pos = s.IndexOf(oldValue, StringComparison.InvariantCultureIgnoreCase);
            if (pos < 0)
                return s;
            var sb = new System.Text.StringBuilder();
            int last = 0;
            while (pos >= 0)
            {
                sb.Append(s, last, pos - last).Append(newValue);
                last = pos + oldValue.Length;
                pos = s.IndexOf(oldValue, last, StringComparison.InvariantCultureIgnoreCase);
            }
            return sb.Append(s, last, s.Length - last).ToString();
        }

        /// <summary>
        /// Replaces every occurrence of each of <paramref name="oldChars"/> with <paramref name="newChar"/>.
        /// </summary>
        public static string Replace(this string s, char[] oldChars, char newChar)
        {
            foreach (char c in oldChars)
                s = s.Replace(c, newChar);
            return s;
        }

        /// <summary>
        /// Splits on the separators, trims each part and drops the empty ones.
        /// </summary>
        public static string[] SplitAndTrim(this string s, params char[] separators)
        {
            var parts = new System.Collections.Generic.List<string>();
            foreach (string part in s.Split(separators))
            {
                string trimmed = part.Trim();
                if (trimmed.Length > 0)
                    parts.Add(trimmed);
            }
            return parts.ToArray();
        }

        /// <summary>
        /// The string cut to at most maxLength characters, the last three of a cut one being "...".
        /// </summary>
        public static string SizeDownStringElipses(this string s, int maxLength)
        {
            if (s == null || s.Length <= maxLength)
                return s;
            if (maxLength <= 3)
                return s.Substring(0, maxLength);
            return s.Substring(0, maxLength - 3) + "...";
        }

        /// <summary>
        /// "true"/"false" in any case, or "1"; anything else is false.
        /// </summary>
        public static bool ToBool(this string s)
        {
            bool result;
            if (s == null)
                return false;
            if (bool.TryParse(s.Trim(), out result))
                return result;
            return s.Trim() == "1";
        }

        /// <summary>
        /// The integer in the text, or 0 when it is not one.
        /// </summary>
        public static int ToInt32(this string s)
        {
            int result;
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>
        /// The date in the text (invariant culture), or DateTime.MinValue when it is not one.
        /// </summary>
        public static DateTime ToDateTime(this string s)
        {
            DateTime result;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : DateTime.MinValue;
        }

        public static int HashString(this string s)
        {
            return TextHelper.HashString(s);
        }

        public static string FindAndDecodeWords(this string s)
        {
            return EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(s);
        }

        public static string Join(this string[] values, string separator)
        {
            return string.Join(separator, values);
        }
    }
}

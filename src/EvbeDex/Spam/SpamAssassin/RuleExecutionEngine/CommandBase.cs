using System;
using System.Text.RegularExpressions;

namespace EvbeDex.Spam.SpamAssassin.RuleExecutionEngine
{
    /// <summary>
    /// One executable rule. Rules named "__..." are sub-rules for meta rules and score nothing.
    /// </summary>
    public abstract class CommandBase
    {
        private static readonly TimeSpan MatchTimeout = TimeSpan.FromMilliseconds(500);

        public string Name = "";
        public string Description = "";
        public double Score;

        public double RoundedScore
        {
            get { return Math.Round(Score, 2); }
        }

        /// <summary>
        /// Whether the message hits this rule.
        /// </summary>
        public abstract bool Test(RuleProcessingContext context);

        /// <summary>
        /// Reads a Perl pattern (/re/flags, m{re}flags, m!re!flags) from the start of text and
        /// returns the rest after it. Throws ArgumentException when it is not one .NET can run.
        /// </summary>
        public static Regex ParsePattern(string text, out string rest)
        {
            text = text.TrimStart();
            int start = 0;
            if (text.StartsWith("m") && text.Length > 1 && !char.IsLetterOrDigit(text[1]) && !char.IsWhiteSpace(text[1]))
                start = 1;
            if (text.Length <= start)
                throw new ArgumentException("No pattern");
            char open = text[start];
            char close = open == '{' ? '}' : open == '(' ? ')' : open == '[' ? ']' : open == '<' ? '>' : open;
            if (start == 0 && open != '/')
                throw new ArgumentException("No pattern");

            int end = start + 1;
            while (end < text.Length && text[end] != close)
                end += text[end] == '\\' ? 2 : 1;
            if (end >= text.Length)
                throw new ArgumentException("Unterminated pattern");

            string pattern = text.Substring(start + 1, end - start - 1).Replace(@"\h", @"[ \t]");
            int flagsEnd = end + 1;
            RegexOptions options = RegexOptions.None;
            while (flagsEnd < text.Length && char.IsLetter(text[flagsEnd]))
            {
                switch (text[flagsEnd])
                {
                    case 'i': options |= RegexOptions.IgnoreCase; break;
                    case 's': options |= RegexOptions.Singleline; break;
                    case 'm': options |= RegexOptions.Multiline; break;
                    case 'x': options |= RegexOptions.IgnorePatternWhitespace; break;
                }
                flagsEnd++;
            }
            rest = text.Substring(flagsEnd).Trim();
            return new Regex(pattern, options, MatchTimeout);
        }

        protected static bool IsMatch(Regex regex, string text)
        {
            try
            {
                return regex.IsMatch(text ?? "");
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }
    }
}

using System;

namespace EvbeDex.ZallaLio.MailStore
{
    public class ImapHelper
    {
        /// <summary>
        /// Tracks nesting depth and returns the index of the ')' that closes the '(' at startIndex.
        /// For example, "(a (b))" from 0 returns 6. Returns -1 if the list is never closed.
        /// </summary>
        public static int GetQuotedStringEndIndex(string text, int startIndex)
        {
            if (text[startIndex] != '(')
                throw new Exception("startIndex does not reference the start of a parenthesized list in the text string.");

            int openParenCount = 0;
            for (int index = startIndex; index < text.Length; index++)
            {
                if (text[index] == '(')
                    openParenCount++;
                else if (text[index] == ')')
                {
                    if (--openParenCount == 0)
                        return index;
                }
            }
            
            // This means no close paren was found after the startIndex.
            return -1;
        }

        public static int GetSquareBracketEndIndex(string text, int startIndex)
        {
            if (text[startIndex] != '[')
                throw new Exception("startIndex does not reference a left square bracket.");

            // Nesting is not considered; this is the first ']' at or after startIndex, or -1.
            return text.IndexOf(']', startIndex);
        }

        public static string WrapInLiteral(string text)
        {
            // Builds an IMAP literal, where the length in braces prefixes the text. For example,
            // "abc" becomes "{3}\r\nabc". The length counts the octets of Encoding.Default, which
            // ImapMessageWrapper sends the literal in.
            return string.Format("{{{0}}}\r\n{1}", System.Text.Encoding.Default.GetByteCount(text), text);
        }
    }
}

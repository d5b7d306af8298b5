/*
 * Static quoting helpers and scanners for RFC 2822 text. Each Get...EndIndex method takes the
 * index of an opening character and returns the index of its closing one; for atoms it returns the
 * word's last character. Callers resume at that index plus one. The quote, angle and comment
 * scanners throw when the opening character is wrong or nothing closes.
 */
using System;

namespace EvbeDex.ZallaLio.Mime
{
	public class RFC2822Helper
	{
		public static string DeQuote(string quotedString)
		{
			if(quotedString.Length < 2 || quotedString[0] != '"' || quotedString[quotedString.Length-1] != '"')
				return quotedString;

			quotedString = quotedString.Substring(1, quotedString.Length-2);
			// The quotes are removed and escapes are undone, so "a\"b" becomes a"b.
			return quotedString.Replace("\\\\", "\\").Replace("\\\"", "\"");
		}
		public static string EnQuote(string text)
		{
			// Text already wrapped in quotes is returned unchanged. Otherwise backslashes are
			// doubled before quotes are escaped, so the added backslashes are not doubled again:
			// a"b becomes "a\"b".
			if(text.Length > 1 && text[0] == '"' && text[text.Length-1] == '"')
				return text;

			text = text.Replace("\\", "\\\\").Replace("\"", "\\\"");
			return string.Format("\"{0}\"", text);
		}
		public static int GetQuotedStringEndIndex(string text, int startIndex)
		{
			int index;

			if(text[startIndex] != '"')
				throw new Exception("startIndex does not reference a double quote char in the text string.");

			for(index = startIndex + 1; index < text.Length; index++)
			{
				switch(text[index])
				{
					case '"':
						return index;
					case '\\':
						// Skipping the escaped character keeps \" from ending the string.
						index++;
						break;
				}
			}

			throw new Exception("quoted string does not end");
		}
		public static int GetAtomEndIndex(string text, int startIndex)
		{
			for(int index = startIndex; index < text.Length; index++)
				if(text[index] == ' ' || text[index] == '\t' || text[index] == ',')
					return index-1;
			return text.Length-1;
		}	
		public static int GetAngledAddressEndIndex(string text, int startIndex)
		{
			if(text[startIndex] != '<')
				throw new Exception("startIndex does not reference an angle char in the text string.");

			for(int index = startIndex; index < text.Length; index++)
				if(text[index] == '>')
					return index;

			throw new Exception("angled address does not end.");
		}
		public static int GetCommentEndIndex(string text, int startIndex)
		{
			// Counting depth lets "(a (b) c)" end at the outer ')'. Quoted strings are skipped
			// whole, so parentheses inside them do not count.
			int parenDepth = 1;
			int qsEnd;
		
			if(text[startIndex] != '(')
				throw new Exception("startIndex does not reference a comment start character '('.");

			for(int index = startIndex + 1; index < text.Length; index++)
			{
				if(text[index] == '(')
					parenDepth++;
				else if(text[index] == ')')
				{
					if( --parenDepth == 0 )
						return index;
				}
				else if(text[index] == '"')
				{
					qsEnd = RFC2822Helper.GetQuotedStringEndIndex(text, index);
					index = qsEnd;
				}
			}
			
			throw new Exception("comment does not end.");
        }
    }
}

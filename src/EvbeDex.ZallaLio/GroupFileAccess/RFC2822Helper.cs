using System;
using EvbeDex.Compression;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// This object stores a fully parsed RFC822
	/// address.
	/// </summary>
	public class RFC2822Address
	{
		#region Properties
		public string displayName = "NIL";
		public string localPart = "NIL";
		public string domain = "NIL";
		#endregion

		#region Public Methods
		/// <summary>
		/// Converts this object to an address structure
		/// </summary>
		/// <returns>Address structure</returns>
		public string ToParenthesizedList()
		{
			// An address missing its local part or domain becomes NIL.
			if (localPart == "NIL" || domain == "NIL")
				return "NIL";
			else if (displayName == "NIL")
				return string.Format("(NIL NIL \"{0}\" \"{1}\")", localPart, domain);
			else
				return string.Format("({{{0}}}\r\n{1} NIL \"{2}\" \"{3}\")", displayName.Length, displayName, localPart, domain);
		}
		#endregion
	}

	/// <summary>
	/// This class provides some static methods of
	/// use to anything dealing with RFC 2822.
	/// </summary>
	public class RFC2822Helper
	{
		#region Public Methods

		/// <summary>
		/// Removes RFC 2822 double quotes from quoted strings.
		/// Ex. RFC2822Helper.DeQuote("\"test\") = "test"
		/// </summary>
		/// <param name="quotedString"></param>
		/// <returns></returns>
		public static string DeQuote(string quotedString)
		{
			// if its not a quoted string, get outta here
			if (quotedString.Length < 2 || quotedString[0] != '"' || quotedString[quotedString.Length - 1] != '"')
				return quotedString;

			// strip of external quotes
			// unescape other double quotes
			quotedString = quotedString.Substring(1, quotedString.Length - 2);
			return quotedString.Replace(@"\\", @"\").Replace(@"\""", @"""");
		}

		/// <summary>
		/// Puts RFC 2822 double quotes around quoted strings.
		/// Ex. RFC2822Helper.EnQuote("test") = "\"test\"";
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string EnQuote(string text)
		{
			// check if its already quoted
			if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
				return text;

			// escape all back slashes and double quotes
			// then wrap it in a new pair of double quotes
			text = text.Replace(@"\", @"\\").Replace("\"", "\\\"");
			return string.Format("\"{0}\"", text);
		}

		/// <summary>
		/// This method returns the index of the closing double quote,
		/// taking into account any escaped double quotes, i.e. "blah \" blah".
		/// If the text at the startIndex is not the opening double quote, an
		/// exception is thrown.
		/// </summary>
		/// <param name="text">string containing a quoted string</param>
		/// <param name="startIndex">index of the opening double quote for the quoted text</param>
		/// <returns>Index of the closing double quote for the quoted text</returns>
		public static int GetQuotedStringEndIndex(string text, int startIndex)
		{
			int charIndex = startIndex;

			if (text[startIndex] != '"')
				throw new Exception("startIndex does not reference a double quote char in the text string.");

			charIndex++;

			while (charIndex < text.Length)
			{
				switch (text[charIndex])
				{
					case '"':
						return charIndex;
					case '\\':
						charIndex++;
						break;
				}
				charIndex++;
			}

			throw new Exception("quoted string does not end");
		}

		/// <summary>
		/// Returns the index of the last character before a space, tab or comma, or the last index
		/// of the text.
		/// </summary>
		public static int GetAtomEndIndex(string text, int startIndex)
		{
			for (int i = startIndex; i < text.Length; i++)
			{
				if (text[i] == ' ' || text[i] == '\t' || text[i] == ',')
					return i - 1;
			}

			return text.Length - 1;
		}

		public static int GetAngledAddressEndIndex(string text, int startIndex)
		{
			if (text[startIndex] != '<')
				throw new Exception("startIndex does not reference an angle char in the text string.");

			for (int i = startIndex; i < text.Length; i++)
				if (text[i] == '>')
					return i;

			throw new Exception("angled address does not end.");
		}

		/// <summary>
		/// Counts nested parentheses and skips quoted strings, so a ')' inside quotes does not
		/// close the comment.
		/// </summary>
		public static int GetCommentEndIndex(string text, int startIndex)
		{
			if (text[startIndex] != '(')
				throw new Exception("startIndex does not reference a comment start character '('.");

			int stack = 1, quoteEndIndex;

			for (int i = startIndex + 1; i < text.Length; i++)
			{
				if (text[i] == '(')
				{
					stack++;
				}
				else if (text[i] == ')')
				{
					stack--;
					if (stack == 0)
						return i;
				}
				else if (text[i] == '"')
				{
					quoteEndIndex = GetQuotedStringEndIndex(text, i);
					i = quoteEndIndex;
				}
			}

			throw new Exception("comment does not end.");
		}
		#endregion
	}
}

/*
 * Parses the argument text of IMAP commands. ParseArgumentLine splits a line into tokens and keeps
 * quoted strings, nested parenthesized lists and bracketed sections whole. ParseFetchItems turns a
 * FETCH item list into separate item strings and expands the ALL, FAST and FULL macros; GrabRFC822
 * and GrabBody cut each multi-part item off the front of the remaining text. ParseBodySection
 * takes one BODY item and fills a BodySection using StripBodySection, StripParenthesis and
 * ParseArgumentLine.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Result of ParseBodySection for one BODY fetch item: section name, arguments, byte range and
	/// the name to echo in the response.
	/// </summary>
	public class BodySection
	{
		public string sectionName="";
		public string responseItem="";
		public string[] sectionArgs=new string[0];
		/// <summary>
		/// -1 means "no &lt;start.length&gt; range seen" only while ParseBodySection runs; it is
		/// replaced by 0 before the result is returned.
		/// </summary>
		public int startOffset=-1;
		/// <summary>
		/// Stays int.MaxValue unless a valid two-number range such as &lt;0.1024&gt; supplies a
		/// byte count.
		/// </summary>
		public int maxBytes=int.MaxValue;
	}
	
	public class ImapParser
	{
        /// <summary>
        /// Returns the text between the first '[' and the first ']', so "BODY[1.2.MIME]" gives
        /// "1.2.MIME". It returns an empty string when either bracket is missing or ']' comes
        /// before '['.
        /// </summary>
        static string StripBodySection(string fetchItem)
        {
            int start;
            int end;
            if ((start = fetchItem.IndexOf('[')) != -1
              && (end = fetchItem.IndexOf(']')) != -1
              && end > start)
            {
                return fetchItem.Substring(start + 1, (end - start) - 1);
            }
            return "";
        }

        public static BodySection ParseBodySection(string partItem)
        {
            // Upper-casing lets the keywords below match in any case, while partItem keeps its
            // original case for responseItem.
            string fetchPart = StripBodySection(partItem).ToUpperInvariant();
            BodySection result = new BodySection();
            result.responseItem = partItem;

            // The longer names are tested first because StartsWith("HEADER") would also match
            // HEADER.FIELDS and HEADER.FIELDS.NOT.
            if (fetchPart.StartsWith("HEADER.FIELDS.NOT"))
            {
                result.sectionName = "HEADER.FIELDS.NOT";
                // Removing the keyword turns "HEADER.FIELDS.NOT (DATE FROM)" into " (DATE FROM)".
                // That text is then trimmed, unwrapped and split into the args ["DATE", "FROM"].
                fetchPart = fetchPart.Replace("HEADER.FIELDS.NOT", "");
                result.sectionArgs = ParseArgumentLine(StripParenthesis(fetchPart));
            }
            else if (fetchPart.StartsWith("HEADER.FIELDS"))
            {
                result.sectionName = "HEADER.FIELDS";
                fetchPart = fetchPart.Replace("HEADER.FIELDS", "");
                result.sectionArgs = ParseArgumentLine(StripParenthesis(fetchPart));
            }
            else if (fetchPart.StartsWith("HEADER"))
            {
                result.sectionName = "HEADER";
                result.sectionArgs = new string[0];
            }
            else if (fetchPart.StartsWith("MIME"))
            {
                result.sectionName = "MIME";
                result.sectionArgs = new string[0];
            }
            else if (fetchPart.StartsWith("TEXT"))
            {
                result.sectionName = "TEXT";
                result.sectionArgs = new string[0];
            }
            else //subpart
            {
                // Any other text is taken as a part path. "1.2" gives ["1", "2"]; "1.2.TEXT" gives
                // ["1", "2", "TEXT"] because it doesn't start with TEXT; and "BODY[]" gives no
                // args.
                result.sectionName = "SUBSECTION";
                result.sectionArgs=fetchPart.Length==0 ? new string[0] : fetchPart.Split(new char[]{'.'});
            }

            //Chop off the <start.length> if there is anything
            int partialIndex;
            // A range counts only at the end of the item. For "BODY[]<0.1024>" the text between
            // '<' and the final '>' is "0.1024", which gives startOffset 0 and maxBytes 1024. Text
            // that doesn't split into exactly two parts leaves the defaults.
            if ((partialIndex = partItem.IndexOf("<")) != -1 && partItem.EndsWith(">"))
            {
                var nums = partItem.Substring(partialIndex + 1, partItem.Length - partialIndex - 2).Split(new char[] { '.' });
                if (nums.Length == 2)
                {
                    // If the first number converts but the second doesn't, startOffset keeps its
                    // new value and maxBytes stays int.MaxValue.
                    try
                    {
                        result.startOffset = Convert.ToInt32(nums[0]);
                        result.maxBytes = Convert.ToInt32(nums[1]);
                    }
                    catch
                    {
                        //ignored - bad format, so use defaults
                    }
                }
            }

            // The response name is the item up to and including the first ']', which drops any
            // range. With no ']', IndexOf gives -1 and the name becomes empty.
            result.responseItem = partItem.Substring(0, partItem.IndexOf("]") + 1);
            // Nine is the length of "BODY.PEEK", so "BODY.PEEK[TEXT]" is echoed as "BODY[TEXT]".
            if (result.responseItem.StartsWith("BODY.PEEK", StringComparison.OrdinalIgnoreCase))
                result.responseItem = "BODY" + result.responseItem.Substring(9);
            // A range is echoed by its start only, as in "BODY[]<0>". When no range was given,
            // startOffset is reset to 0 so callers never see -1.
            if (result.startOffset != -1)
                result.responseItem += $"<{result.startOffset}>";
            else
                result.startOffset = 0;

            return result;
        }
		/// <summary>
		/// Trims the text, then removes one outer pair of parentheses only when both ends have one:
		/// "(A B)" gives "A B", while "(A" comes back unchanged.
		/// </summary>
		public static string StripParenthesis(string parenthesizedList)
		{
			parenthesizedList=parenthesizedList.Trim();
			if(parenthesizedList.StartsWith("(") && parenthesizedList.EndsWith(")"))
				parenthesizedList = parenthesizedList.Substring(1, parenthesizedList.Length-2);
			return parenthesizedList;
		}
		
		/// <summary>
		/// Splits a line on spaces, keeping the delimiters of quoted strings and parenthesized
		/// lists, so A (B (C)) "x y" gives three tokens. Throws on an unterminated quote or list,
		/// or on one followed directly by a non-space.
		/// </summary>
		public static string[] ParseArgumentLine(string argumentLine)
        {
            // Each escaped backslash or escaped quote becomes two placeholder characters of the
            // same length, so indexes still line up with argumentLine. Only the closing-quote
            // search reads this copy, so an escaped quote can't end a string, while tokens are cut
            // from the original text.
            string escapeDegenerates = argumentLine.Replace("\\\\", "**").Replace("\\\"", "**");
            ArrayList parsedArgs = new ArrayList();
            int start = 0;
            int pos = 0;
            int parenthesisCount = 0;

            pos = -1;
            while (++pos < argumentLine.Length)
            {
                switch (argumentLine[pos])
                {
                    case '\"':
                        start = pos;
                        if (++pos >= argumentLine.Length)
                            throw new Exception("Malformed Imap argument line");

                        if (argumentLine[pos] == '\"') //empty string
                        {
                            parsedArgs.Add("\"\"");
                            ++pos;
                        }
                        else
                        {
                            while (++pos < argumentLine.Length && escapeDegenerates[pos] != '\"') ;

                            if (pos < argumentLine.Length) //found closing quote
                            {
                                if (pos + 1 < argumentLine.Length && argumentLine[pos + 1] != ' ')
                                    throw new Exception("Malformed Imap argument line");
                                parsedArgs.Add(argumentLine.Substring(start, pos + 1 - start));
                            }
                            else //no end quote
                                throw new Exception("Malformed Imap argument line");
                        }
                        break;
                    case '(':
                        start = pos;
                        if (++pos >= argumentLine.Length)
                            throw new Exception("Malformed Imap argument line");

                        if (argumentLine[pos] == ')') //empty list
                        {
                            parsedArgs.Add("()");
                            ++pos;
                        }
                        else
                        {
                            // Depth counting keeps nested lists in one token. In "(A (B) C)" the
                            // count goes 1, 2, 1, 0 and the loop stops with pos on the last ')'.
                            parenthesisCount = 1;
                            while (parenthesisCount > 0 && ++pos < argumentLine.Length)
                            {
                                switch (argumentLine[pos])
                                {
                                    case ')':
                                        --parenthesisCount;
                                        break;
                                    case '(':
                                        ++parenthesisCount;
                                        break;
                                }
                            }

                            if (pos < argumentLine.Length) //found closing parenthesis
                            {
                                if (pos + 1 < argumentLine.Length && argumentLine[pos + 1] != ' ')
                                    throw new Exception("Malformed Imap argument line");
                                parsedArgs.Add(argumentLine.Substring(start, pos + 1 - start));
                            }
                            else //no closing parenthesis
                                throw new Exception("Malformed Imap argument line");

                        }
                        break;
                    // Tokens starting with '!' are read the same way as the default case below.
                    case '!': //append date-time parenthesized list
                        {
                            start = pos;
                            while (++pos < argumentLine.Length)
                            {
                                if (argumentLine[pos] == ' ')
                                    break;
                                if (argumentLine[pos] == '[') //fetch section, eat it!
                                {
                                    // pos jumps to the index the helper returns, so the characters
                                    // skipped, spaces included, don't end the token. A result of
                                    // -1 is treated as a malformed line.
                                    if ((pos = ImapHelper.GetSquareBracketEndIndex(argumentLine, pos)) == -1)
                                        throw new Exception("Mailformed Imap argument line");
                                }
                            }
                            parsedArgs.Add(argumentLine.Substring(start, pos - start));
                        }
                        break;
                    // Runs of spaces are skipped, so they never produce empty tokens.
                    case ' ':
                        break;
                    default:
                        start = pos;
                        while (++pos < argumentLine.Length)
                        {
                            if (argumentLine[pos] == ' ')
                                break;
                            if (argumentLine[pos] == '[') //fetch section, eat it!
                            {
                                if ((pos = ImapHelper.GetSquareBracketEndIndex(argumentLine, pos)) == -1)
                                    throw new Exception("Mailformed Imap argument line");
                            }
                        }
                        parsedArgs.Add(argumentLine.Substring(start, pos - start));
                        break;
                }
            }

            return (string[])parsedArgs.ToArray(typeof(string));
        }
		
		/// <summary>
		/// Returns null when any item isn't recognised, and an empty array for an empty list.
		/// </summary>
		public static string[] ParseFetchItems(string fetchItemArg)
		{
			ArrayList parsedFetchItems = new ArrayList();
			
			fetchItemArg = fetchItemArg.Trim();
			// The opening and closing parentheses are removed independently, so "(FLAGS" and
			// "FLAGS)" are both accepted.
			if(fetchItemArg.StartsWith("("))
				fetchItemArg = fetchItemArg.Substring(1);
			if(fetchItemArg.EndsWith(")"))
				fetchItemArg = fetchItemArg.Substring(0, fetchItemArg.Length-1);
			fetchItemArg = fetchItemArg.ToUpperInvariant().Trim();
			
			// Macros match only as the whole argument, so "(ALL FLAGS)" reaches the loop and fails
			// on ALL.
			if(fetchItemArg == "ALL")
				return new string[]{"FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE"};
			else if(fetchItemArg == "FAST")
				return new string[]{"FLAGS", "INTERNALDATE", "RFC822.SIZE"};
			else if(fetchItemArg == "FULL")
				return new string[]{"FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE", "BODY"};
			
			try
			{
                // Each pass takes one item off the front and trims the rest. "FLAGS
                // BODY.PEEK[HEADER] UID" gives FLAGS, BODY.PEEK[HEADER] and UID, all upper case
                // because the text was upper-cased above.
                while (fetchItemArg.Length>0)
                {
                    if (fetchItemArg.StartsWith("ENVELOPE"))
                    {
                        parsedFetchItems.Add("ENVELOPE");
                        fetchItemArg=fetchItemArg.Substring(8).Trim();
                    }
                    else if (fetchItemArg.StartsWith("FLAGS"))
                    {
                        parsedFetchItems.Add("FLAGS");
                        fetchItemArg=fetchItemArg.Substring(5).Trim();
                    }
                    else if (fetchItemArg.StartsWith("INTERNALDATE"))
                    {
                        parsedFetchItems.Add("INTERNALDATE");
                        fetchItemArg=fetchItemArg.Substring(12).Trim();
                    }
                    else if (fetchItemArg.StartsWith("RFC822"))
                    {
                        parsedFetchItems.Add(GrabRFC822(ref fetchItemArg));
                    }
                    else if (fetchItemArg.StartsWith("BODYSTRUCTURE"))
                    {
                        parsedFetchItems.Add("BODYSTRUCTURE");
						fetchItemArg=fetchItemArg.Substring(13).Trim();
                    }
                    else if (fetchItemArg.StartsWith("BODY"))
                    {
                        parsedFetchItems.Add(GrabBody(ref fetchItemArg));
                    }
                    else if (fetchItemArg.StartsWith("UID"))
                    {
                        parsedFetchItems.Add("UID");
                        fetchItemArg=fetchItemArg.Substring(3).Trim();
					}
					else
						throw new Exception("Invalid fetch argument");
				} // while(fetchItemArg.Length>0)
			}catch
			{
				return null;
			}
			
			return (string[])parsedFetchItems.ToArray(typeof(string));
		}
		
		/// <summary>
		/// Cuts the longest known RFC822 item off the front: "RFC822.SIZE UID" returns
		/// "RFC822.SIZE" and leaves "UID". An unknown suffix such as ".FOO" yields plain "RFC822",
		/// and the caller then fails on the rest.
		/// </summary>
		private static string GrabRFC822(ref string fetchItemArg)
		{
			if(!fetchItemArg.StartsWith("RFC822"))
				throw new Exception("I wrote bad code");

            string grabbedItem;
			int index=6;
			if(fetchItemArg.StartsWith("RFC822.PEEK"))
				index=11;
			else if(fetchItemArg.StartsWith("RFC822.HEADER"))
				index=13;
			else if(fetchItemArg.StartsWith("RFC822.SIZE"))
				index=11;
			else if(fetchItemArg.StartsWith("RFC822.TEXT"))
				index=11;
			
			grabbedItem=fetchItemArg.Substring(0, index);
			fetchItemArg=fetchItemArg.Substring(index).Trim();
			return grabbedItem;
		}
		
		// fetchItemArg starts with BODY
		private static string GrabBody(ref string fetchItemArg)
		{
			if(!fetchItemArg.StartsWith("BODY"))
				throw new Exception("Invalid fetch argument");

			string sectionText;
			int index=4;
			
			if(fetchItemArg.StartsWith("BODY.PEEK"))
				index=9;
			
			// if next part is a fetch section, parse it.
			if(fetchItemArg.Length>index && fetchItemArg[index]=='[')
			{
				// Stops at the first ']', so brackets don't nest; reaching the end of the text
				// first throws.
				do
				{
					if(++index>=fetchItemArg.Length)
						throw new Exception("Invalid fetch argument");
				}while(fetchItemArg[index]!=']');
				++index; // skip the ']'
			}
			else if(index==9)
				throw new Exception("Invalid fetch argument");
			
			
			// if next part is a partial fetch, parse it
			if(fetchItemArg.Length>index && fetchItemArg[index]=='<')
			{
				// Throws if the closing '>' is missing.
				do
				{
					if(++index>=fetchItemArg.Length)
						throw new Exception("Invalid fetch argument");
				}while(fetchItemArg[index]!='>');
				++index; // skip the '>'
			}
			
			sectionText=fetchItemArg.Substring(0, index);
			fetchItemArg=fetchItemArg.Substring(index).Trim();
			return sectionText;
		}
	}
}

/*
 * Parses a comma-separated address line into RFC2822Address objects once, in the constructor, and
 * keeps both the source text and the resulting array. Parse walks the string with parseIndex, a
 * field rather than a local, and hands each token to an RFC2822Helper scanner. Each scanner
 * returns the index of the token's last character, and the for loop's increment then steps past
 * it. A comma closes the address in progress and starts a fresh one. The address still open at the
 * end is always added, so an empty line yields one address whose parts are all "NIL".
 */
using System;
using System.Collections;

namespace EvbeDex.ZallaLio.Mime
{
	public class RFC2822AddressLine
	{
		private string addressLine;
		private int parseIndex = 0;
		private RFC2822Address[] addresses = null;

		public RFC2822AddressLine(string addressLine)
		{
			this.addressLine = addressLine;
			Parse();
		}
		public string AddressLine
		{
			get
			{
				return addressLine;
			}
		}
		public RFC2822Address[] Addresses
		{
			get
			{
				return addresses;
			}
		}
		
		private void Parse()
		{
			ArrayList addressList = new ArrayList();
			int start;
			string[] addressParts;
			string tokenText;
			bool nameStarted = false;
			RFC2822Address addr = new RFC2822Address();
						
			parseIndex = 0;
			for(; parseIndex < addressLine.Length; parseIndex++)
			{
				switch(addressLine[parseIndex])
				{
					case '\t':
                    case ' ':
						break;
					case '"':
						start = parseIndex;
						parseIndex = RFC2822Helper.GetQuotedStringEndIndex(addressLine, parseIndex);
						if(parseIndex == -1)
							throw new Exception("Invalid RFC2822 Address Line");
						// Only the surrounding quotes are stripped; backslash escapes inside are
						// kept as written.
						addr.displayName = addressLine.Substring(start+1,parseIndex-start-1);
						break;
					case '<':
						start = parseIndex;
						parseIndex = RFC2822Helper.GetAngledAddressEndIndex(addressLine, parseIndex);
						if(parseIndex == -1)
							throw new Exception("Invalid RFC2822 Address Line");
						// "<>" with nothing inside leaves localPart and domain at "NIL".
						if(start == parseIndex-1)
							break;
						
						addressParts = addressLine.Substring(start+1,parseIndex-start-1).Split('@');
						if(addressParts.Length == 1)
						{
							addr.localPart = addressParts[0];
						}
						else
						{
							addr.localPart = addressParts[0];
							addr.domain = addressParts[1];
						}
						break;
					case ',':
						addressList.Add(addr);
						addr = new RFC2822Address();
						nameStarted = false;
						break;
					// A bare word with '@' sets the address; any other word is added to the display
					// name, so several words are joined with a space.
					default:
						start = parseIndex;
						// The atom scan stops before a space, tab or comma, so the next loop pass
						// lands on that separator and a comma still closes the address.
						parseIndex = RFC2822Helper.GetAtomEndIndex(addressLine, parseIndex);
						// The end index is inclusive, so the length is end-start+1: "bob x"
						// scanned from 0 ends at 2 and gives "bob".
						tokenText = addressLine.Substring(start,parseIndex-start+1);
						if(tokenText.IndexOf('@') != -1)
						{
							addressParts = tokenText.Split('@');
							addr.localPart = addressParts[0];
							addr.domain = addressParts[1];
						}
						else
						{
							addr.displayName = nameStarted ? addr.displayName + " " + tokenText : tokenText;
							nameStarted = true;
						}
						break;
				}
			}

            addressList.Add(addr);
			addresses = (RFC2822Address[])addressList.ToArray(typeof(RFC2822Address));
		}
	}
}

/*
 * Holds one MIME part of a message, with header values as public fields and the body in text, and
 * decodes that body. GetBytes undoes base64 or quoted-printable transfer encoding,
 * GetDecodedString turns those bytes into a string with the part's charset, and method scans that
 * string for a METHOD line.
 */
using System;
using System.Collections;

namespace ZallaLio.Config.Messages
{
	[Serializable()]
	public class MessagePartData
	{
		public MessagePartData()
		{
		}

		public string contentIdStripped
		{
			get
			{
				// Brackets are stripped only when both are present with something between, so
				// "<a@b>" gives "a@b", while "<>" or an unbracketed id comes back untrimmed.
				string cid = contentId.Trim();
				if (cid.StartsWith("<") &&
					cid.EndsWith(">") &&
					cid.Length > 2)
					return cid.Substring(1,cid.Length-2);
				
				return contentId;
			}
		}

		public ArrayList MessageParts=new ArrayList();
		
		public int partID=-1;

		/// <summary>
		/// Size of the part in bytes, as in the message.
		/// </summary>
		public int size=0;
		
		public string text="", type="", subType="", encoding="", charSet="", fileName="", name="";
		public string boundary="", disposition="", contentId="";

		/// <summary>
		/// The iTIP method of a text/calendar part ("REQUEST", "REPLY", "CANCEL"...): its METHOD line,
		/// which RFC 6047 has equal the Content-Type's method parameter; null when there is none.
		/// </summary>
		public string method
		{
			get
			{
				foreach (string line in GetDecodedString().Split('\n'))
				{
					// Splitting on '\n' leaves any '\r' on the line, which the Trim removes.
					if (line.StartsWith("METHOD:", StringComparison.OrdinalIgnoreCase))
						return line.Substring(7).Trim();
				}
				return null;
			}
		}

		public byte[] GetBytes()
		{
			if (encoding.ToLower().IndexOf("base64") > -1)
			{
				try
				{
					string tempString = text;
					// Tries the text as is, then with one, two and three '=' padding characters
					// added after each FormatException.
					for (int i = 0; i < 4; i++)
					{
						try
						{
							byte[] bytes = Convert.FromBase64String( tempString );
							return bytes;
						}
						catch (FormatException)
						{
							tempString += "=";
						}
					}
				}
				catch
				{
				}
				// Undecodable base64 yields this placeholder text instead of an exception.
				return System.Text.Encoding.Default.GetBytes("Unable to decode this message part.");
			}
			if (encoding.ToLower().IndexOf("quoted") > -1)
			{
				return GetBytesFromQP(text, charSet);
			}
			return System.Text.Encoding.Default.GetBytes(text);
		}

		public string GetDecodedString()
		{
			// With no transfer encoding and no charset or Latin-1, the text is returned unchanged.
			if ( ( charSet.Trim().Length == 0 || charSet.ToLower()=="iso-8859-1" ) && encoding.Trim().Length == 0 )
				return text;
			
			System.Text.Encoding enc=System.Text.Encoding.Default;
				try
				{
					// An unknown charset name keeps the default encoding.
					enc=System.Text.Encoding.GetEncoding(charSet);
				}
				catch
				{
				}
				return enc.GetString(GetBytes());
		}

		public static byte[] GetBytesFromQP(string text, string charset)
		{
			// Removes soft line breaks before decoding.
			text = text.Replace("=\r\n", "");

			System.IO.MemoryStream m=new System.IO.MemoryStream();

			System.Text.Encoding enc=System.Text.Encoding.Default;

			int tempStart=0,tempLength=0;

			for(int i=0;i<text.Length;i++)
			{
				if(text[i] == '=')
				{
					tempLength = i - tempStart;
					if(tempLength>=0)
					{
						byte[] tempBytes=enc.GetBytes(text.Substring(tempStart,tempLength));
						m.Write(tempBytes,0,tempBytes.Length);
					}
					try
					{
						// "=41" becomes the byte 0x41; a missing or non-hex pair keeps the '=' as
						// a literal.
						string tempS=text[i+1].ToString() + text[i+2].ToString();
						byte b = Convert.ToByte(Convert.ToInt32(tempS,16));
						m.WriteByte(b);
						i+=2;
					}
					catch
					{
						byte[] tempBytes=enc.GetBytes(text[i].ToString());
						m.Write(tempBytes,0,tempBytes.Length);
					}
					tempStart = i + 1;
				}
			}
			    
			// Writes the literal text after the last escape.
			tempLength = text.Length - tempStart;
			if(tempLength>=0)
			{
				byte[] tempBytes=enc.GetBytes(text.Substring(tempStart,tempLength));
				m.Write(tempBytes,0,tempBytes.Length);
			}
			return m.ToArray();
		}
	}
}

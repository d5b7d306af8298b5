using System;
using System.Text;

namespace ZallaLio.Config.Messages
{
	/// <summary>
	/// Message Data
	/// </summary>
	[Serializable()]
	public class MessageData
	{
		public uint uid = 0;
		public string header = "";
		public string from = "";
		public string to = "";
		public string subject = "";
		public string date = "";
		public string cc = "";
		public string replyTo = "";
		public MessagePartData mainPart = new MessagePartData();
		public DateTime internalDate = DateTime.MinValue;
		public bool isDeleted = false;
		public bool isSeen = false;
		public bool isRecent = false;
		public bool isDraft = false;
		public bool isFlagged = false;
		public bool isAnswered = false;
		/// <summary>
		/// 4294967295 is uint.MaxValue, so both neighbour uids start out at the largest possible
		/// uid rather than at zero.
		/// </summary>
		public uint lastMessageUid = 4294967295;
		public uint nextMessageUid = 4294967295;
		public int size = 0;
		/// <summary>
		/// Delivery priority of a spooled message, as RemoteSpool.GetSpoolMessage sets it.
		/// </summary>
		public int priority;
		public string bcc = "";
		public bool isReplied = false;
		public bool isForwarded = false;
		public bool isReceiptChecked = false;
		/// <summary>
		/// Whether the header carries raw UTF-8 text (8-bit characters, not encoded words).
		/// </summary>
		public bool isUTF8;

		/// <summary>
		/// The value of the message's Importance header (High, Normal, Low), from the header text;
		/// empty when the header has none.
		/// </summary>
		public string importance
		{
			get
			{
				foreach (string line in (header ?? "").Split('\n'))
				{
					if (line.StartsWith("Importance:", StringComparison.OrdinalIgnoreCase))
						return line.Substring(11).Trim();
				}
				return "";
			}
		}

		/// <summary>
		/// The first part under (and including) part whose type is text/calendar, or null.
		/// </summary>
		public MessagePartData FindCalendarSubPart(MessagePartData part)
		{
			if (part == null)
				return null;
			if (string.Equals(part.type, "text", StringComparison.OrdinalIgnoreCase) && string.Equals(part.subType, "calendar", StringComparison.OrdinalIgnoreCase))
				return part;
			foreach (MessagePartData child in part.MessageParts)
			{
				MessagePartData found = FindCalendarSubPart(child);
				if (found != null)
					return found;
			}
			return null;
		}

		//! Empty message data...
		public static MessageData Empty = new MessageData("Empty", "Empty", "Empty", "Empty", "Empty");

		public MessageData()
		{}

		/// <summary>
		/// Only used to build Empty, so every text field of that instance holds the word "Empty".
		/// </summary>
		private MessageData(string header, string from, string to, string subject, string date)
		{
			this.header = header;
			this.from = from;
			this.to = to;
			this.subject = subject;
			this.date = date;
		}

		#region Equals and ==, !=, GetHasCode overrides
		/// <summary>
		/// Equality here compares header, internal date and the six flags; uid is ignored, unlike
		/// the == operator.
		/// </summary>
		public override bool Equals(object obj)
		{			
			MessageData rhs = obj as MessageData;
			// Cast to MessageData so this calls the overloaded ==, which returns false when only
			// one side is null.
			if (rhs == (MessageData)null)
				return false; 
			
			if (rhs.header == this.header
				&& rhs.internalDate == this.internalDate
				&& rhs.isDeleted == this.isDeleted
				&& rhs.isSeen == this.isSeen
				&& rhs.isRecent == this.isRecent
				&& rhs.isDraft == this.isDraft
				&& rhs.isFlagged == this.isFlagged
				&& rhs.isAnswered == this.isAnswered)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Hashes header plus date and time to the minute, so two objects that Equals calls equal
		/// always get the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			string id = this.header + this.internalDate.ToShortDateString() + this.internalDate.ToShortTimeString();
			return id.GetHashCode();
		}

		public static bool operator ==(MessageData lhs, MessageData rhs)
		{
			// Cast to object so these comparisons check references and do not call this operator
			// again.
			if (((object)rhs) == ((object)lhs))
				return true;
			else if (((object)rhs) == null || ((object)lhs) == null)
				return false; 

			// Unlike Equals, == uses header and uid only, so two objects can be == and still
			// differ under Equals.
			if (lhs.header == rhs.header && lhs.uid == rhs.uid)
				return true;
			else
				return false;
		}

		public static bool operator !=(MessageData lhs, MessageData rhs)
		{
			return !(lhs == rhs);
		}
		#endregion
		/// <summary>
		/// Walks the whole part tree depth first, so the builders collect text in document order.
		/// </summary>
		private  void ProcessPartsRecursive(MessagePartData part, StringBuilder sbText, StringBuilder sbHTML, string defaultEncoding)
		{
			//Ok, type is text, so just append the body to the appropriate string builder
			if (part.type.ToLower().IndexOf("text") > -1)
			{
				if (part.subType.ToLower().IndexOf("html") > -1)
				{
					// An empty charset is replaced by the caller's default, and the part itself is
					// changed, so the default sticks to it afterward.
					if (part.charSet == null || part.charSet.Length == 0)
						if(defaultEncoding.Length > 0)
							part.charSet = defaultEncoding;
					sbHTML.Append(part.GetDecodedString());
				}
				else if (part.subType.ToLower().IndexOf("plain") > -1)
				{
					if (part.charSet == null || part.charSet.Length == 0)
						if(defaultEncoding.Length > 0)
							part.charSet = defaultEncoding;
					sbText.Append(part.GetDecodedString());
				}
			}
				//if this part is multipart, then recursively process, adding to the builders...
			foreach(MessagePartData child in part.MessageParts)
				ProcessPartsRecursive(child, sbText, sbHTML, defaultEncoding);
		}

		/// <summary>
		/// Removes soft line breaks and turns each "=XX" hex pair into one character, for example
		/// "a=41b" becomes "aAb".
		/// </summary>
		public static string TranslateFromQuotedPrintable(string original)
		{
			original = original.Replace("=\r\n", "");
			try
			{
				StringBuilder sb = new StringBuilder();
				string[] vals = original.Split('=');
				for(int i = 0; i < vals.Length; i++)
				{
					string s = vals[i];
					// Text before the first '=' has no escape in front of it, so it is copied as
					// is.
					if (i == 0)
						sb.Append(s);
					else if (s.Length > 2)
					{
						// Only the two characters after '=' are taken as hex, and the rest of the
						// piece is kept as literal text.
						string low = s.Substring(0, 2);
						char r1 = Convert.ToChar(Convert.ToInt32(low, 16));
						sb.Append(r1);
						sb.Append(s.Substring(2));
					}
					else if (s.Length == 2)
					{
						char r = Convert.ToChar(Convert.ToInt32(s, 16));
						sb.Append(r);
					}
					else
						sb.Append(s);
				}
				return sb.ToString();
			}
			catch
			{
				// A hex pair that does not parse drops the whole decode, so the input comes back
				// with only its soft line breaks removed.
				return original;
			}
		}

		/// <summary>
		/// HTML parts win; the plain text is used only when no HTML part exists, HTML-encoded with
		/// CRLF turned into &lt;br&gt;.
		/// </summary>
		public string GetHTML(string defaultEncoding)
		{
			StringBuilder sbTextBody = new StringBuilder();
			StringBuilder sbHTMLBody = new StringBuilder();

			//Use our recursive function to check all...
			ProcessPartsRecursive(this.mainPart, sbTextBody, sbHTMLBody, defaultEncoding);

			//If we had html, html, clunky replace, but it works for line breaks at least...
			if (sbHTMLBody.Length > 0)
				return sbHTMLBody.ToString();
			else
				return System.Web.HttpUtility.HtmlEncode(sbTextBody.ToString()).Replace("\r\n", "<br>");
		}

		/// <summary>
		/// The HTML body with isHtmlPart true when an HTML part exists, else the plain text as it
		/// is with isHtmlPart false.
		/// </summary>
		public string GetHTML(out bool isHtmlPart, string defaultEncoding)
		{
			StringBuilder sbTextBody = new StringBuilder();
			StringBuilder sbHTMLBody = new StringBuilder();
			ProcessPartsRecursive(this.mainPart, sbTextBody, sbHTMLBody, defaultEncoding);
			isHtmlPart = sbHTMLBody.Length > 0;
			return isHtmlPart ? sbHTMLBody.ToString() : sbTextBody.ToString();
		}

		/// <summary>
		/// isTextPart is true only when some plain text was found; otherwise the HTML text comes
		/// back, which may be empty.
		/// </summary>
		public string GetPlainText(out bool isTextPart, string defaultEncoding)
		{
			StringBuilder sbTextBody = new StringBuilder();
			StringBuilder sbHTMLBody = new StringBuilder();

			//Use our recursive function to check all...
			ProcessPartsRecursive(this.mainPart, sbTextBody, sbHTMLBody, defaultEncoding);

			//If we found a text part, return as such...
			if (sbTextBody.Length > 0)
			{
				isTextPart = true;
				return sbTextBody.ToString();
			}
			// No text part found, so return html
			else
			{
				isTextPart = false;
				return sbHTMLBody.ToString();
			}
		}
	}
}

namespace EvbeDex.ZallaLio.Mime
{
	public class RFC2822Address
	{
		public string displayName = "NIL";
		public string localPart = "NIL";
		public string domain = "NIL";

		/// <summary>
		/// Builds an IMAP-style address list (name, route, mailbox, host); a missing local part or
		/// domain gives NIL.
		/// </summary>
		public string ToParenthesizedList()
		{
			if(localPart == "NIL" || domain == "NIL")
				return "NIL";

			if(displayName == "NIL")
				return string.Format("(NIL NIL \"{0}\" \"{1}\")", localPart, domain);

			// The display name is sent as a literal, "{5}\r\nAlice", so quotes and other special
			// characters need no escaping. The count is of the bytes Encoding.Default sends.
			return string.Format("({{{0}}}\r\n{1} NIL \"{2}\" \"{3}\")", System.Text.Encoding.Default.GetByteCount(displayName), displayName, localPart, domain);
		}
	}
}

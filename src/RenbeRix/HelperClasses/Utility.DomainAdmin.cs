using System;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	public partial class Utility
	{
		/// <summary>
		/// The list file a page's "filetype" query value names (the older list pages' links).
		/// </summary>
		public static MailListFileType ParseMailListFileType(string s)
		{
			s = s.ToLower();
			// The digest variants must be tested before plain "header" and "footer", because
			// "digestheader" also contains "header".
			if (s.IndexOf("digestheader") > -1) return MailListFileType.DigestHeader;
			else if (s.IndexOf("digestfooter") > -1) return MailListFileType.DigestFooter;
			else if (s.IndexOf("digestseparator") > -1) return MailListFileType.DigestSeparator;
			else if (s.IndexOf("header") > -1) return MailListFileType.Header;
			else if (s.IndexOf("footer") > -1) return MailListFileType.Footer;
			else if (s.IndexOf("help") > -1) return MailListFileType.HelpResponse;
			else if (s.IndexOf("subscribe") > -1) return MailListFileType.SubscribeResponse;
			else throw new Exception("Invalid MailListFileType: " + s);
		}
	}
}

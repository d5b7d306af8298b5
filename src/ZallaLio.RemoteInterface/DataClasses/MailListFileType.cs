using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region MailListFileType Enum
	/// <summary>
	/// Which editable text file of a mailing list is meant.
	/// </summary>
	public enum MailListFileType
	{
		Header,
		Footer,
		DigestHeader,
		DigestFooter,
		DigestSeparator,
		SubscribeResponse,
		HelpResponse,
		// The same files under the names the older list pages use.
		HeaderDigest = DigestHeader,
		FooterDigest = DigestFooter,
		Separator = DigestSeparator,
		Trailer = Footer,
		Help = HelpResponse,
		HelpFile = HelpResponse,
		Subscribe = SubscribeResponse,
		SubscribeFile = SubscribeResponse
	}
	#endregion
	
}

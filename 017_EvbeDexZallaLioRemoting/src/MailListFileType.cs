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
		HelpResponse
	}
	#endregion
	
}

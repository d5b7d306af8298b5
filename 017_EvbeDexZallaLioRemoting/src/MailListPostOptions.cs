using System;

namespace EvbeDex.ZallaLio.Remoting
{
	
	#region MailListPostOptions Enum
	/// <summary>
	/// Who may post to a mailing list.
	/// </summary>
	public enum MailListPostOptions
	{
		Anyone,
		SubscribersOnly,
		ModeratorOnly
	}
	#endregion
	
}

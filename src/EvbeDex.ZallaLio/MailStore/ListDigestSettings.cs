/*
 * Holds a mailing list's digest delivery settings as public fields. A new instance stamps
 * lastSendDate with the current time, sets nextSendDate to DateTime.MaxValue, sends weekly in Both
 * form and strips non-text attachments.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore
{
	public class ListDigestSettings
	{
		public bool					stripNonTextAttachments		= true;
		public bool					useHeader					= false;
		public bool					useSeparator				= false;
		public bool					useTrailer					= false;
		public DateTime				lastSendDate				= DateTime.Now;
		public DateTime				nextSendDate				= DateTime.MaxValue;
		public DigestSendTriggerType	sendTriggerType				= DigestSendTriggerType.Weekly;
		public DigestSendType		sendType					= DigestSendType.Both;
		public int					sendTriggerSize				= 0;
		public string				subject						= "";
		public string				mailbox						= "";
		
		public ListDigestSettings()
		{
		
		}
	}
}

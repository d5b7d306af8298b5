/*
 * Serializable retrieval settings giving an interval and a maximum thread count for IMAP, POP,
 * Exchange and Gmail, all defaulting to 10.
 */
using System;

namespace ZallaLio.Config
{
	[Serializable]
	public sealed class MessageRetSettings
	{
		public int imapRetrievalInterval       = 10;
		public int maxImapRetrievalThreads     = 10;
		public int popRetrievalInterval        = 10;
		public int maxPopRetrievalThreads      = 10;
		public int exchangeRetrievalInterval   = 10;
		public int maxExchangeRetrievalThreads = 10;
		public int maxGmailRetrievalThreads    = 10;
		public int gmailRetrievalInterval      = 10;
	}

}

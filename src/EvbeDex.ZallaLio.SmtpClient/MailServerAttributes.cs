/*
 * Holds a server's SIZE support and limit; Reset restores the no-limit defaults.
 */
using System;

namespace EvbeDex.ZallaLio.SmtpClient
{
	
	public class MailServerAttributes
	{
		public bool supportsSize = false;
		public int maxMessageSize = Int32.MaxValue;

		public void Reset()
		{
			supportsSize = false;
			maxMessageSize = Int32.MaxValue;
		}
	}
}

/*
 * Sends one stored notification message over SMTP to one recipient, with an empty envelope sender.
 * It goes through the relay gateway when one is configured. Unlike the other notification session,
 * it neither logs SMTP traffic nor deletes the message file, and send errors are logged as
 * critical, not thrown.
 */
using System;

using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.SPF;

namespace EvbeDex.ZallaLio.RelayServer
{
	public class NotificationRemoteDeliverySession2
	{
		#region Privates
		private Log      log         = null;
		private Mailman  mailman     = null;
		private MimeReader message = null;
		private SmtpSend  smtpSend   = null;
		private string recipientAddress = "";
		#endregion Privates
    #region Properties
    public Log Log
    {
      set { log = value; }
      get { return log; }
    }
    private Mailman Mailman
    {
      get 
      {
        if(mailman == null)
          mailman = Mailman.Get();

        return mailman;
      }
    }
    #endregion Properties
		#region Constructors
		public NotificationRemoteDeliverySession2(MimeReader message, string recipientAddress, string dns1, string dns2, string hostName, int commandTimeOut)
		{
			this.message = message;
      this.recipientAddress = recipientAddress;
      smtpSend = new SmtpSend(dns1, dns2, hostName, commandTimeOut);

      // The gateway is used only when relayToGatewayOnRetry is zero or more and relayGateway is
      // not blank.
      if(Mailman.settings.relayToGatewayOnRetry >= 0 && Mailman.settings.relayGateway.Trim().Length > 0)
        smtpSend.UseGateway(Mailman.settings.relayGateway);
		}
		#endregion Constructors

		#region Public Methods
		public void Send()
		{
			// Logging has its own try, so a failure there cannot stop the send.
			try
			{
        // Just logging
        if(log != null)
          log.Add(string.Format("Sending notification message to {0}", recipientAddress), LogLevels.info);
			}
			catch{}

			try
			{
        // The message file stays on disk whether or not the send succeeds.
        smtpSend.SendFromFile("", new string[1] { recipientAddress }, message.FilePath, message.Size);
			}
			catch(Exception ex)
			{
        if(log != null)
          log.Add(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.critical);
			}
		}
		#endregion Public Methods
	}
}

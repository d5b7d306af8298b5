/*
 * Sends one stored notification message over SMTP to one recipient, with an empty envelope sender.
 * It goes through the configured relay gateway when one is set, and each SMTP traffic line is
 * logged at debug level. After a send that does not throw, the message file is deleted; errors are
 * logged as critical, not thrown.
 */
using System;

using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.SPF;

namespace EvbeDex.ZallaLio.RelayServer
{
	public class NotificationRemoteDeliverySession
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
    /// <summary>
    /// Fetched through Mailman.Get on first use and cached in the field.
    /// </summary>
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
    public NotificationRemoteDeliverySession(MimeReader message, string recipientAddress, string dns1, string dns2, string hostName, int commandTimeOut)
		{
			this.message = message;
      this.recipientAddress = recipientAddress;
      smtpSend = new SmtpSend(dns1, dns2, hostName, commandTimeOut);

      // The gateway is used when relayToGatewayOnRetry is zero or more and relayGateway is not
      // blank.
      if(Mailman.settings.relayToGatewayOnRetry >= 0 && Mailman.settings.relayGateway.Trim().Length > 0)
        smtpSend.UseGateway(Mailman.settings.relayGateway);

      // Traffic lines are written only once Log has been set.
      smtpSend.logEvent += new LogDelegate(LogTraffic);
		}
		#endregion Constructors

    #region Private Methods
    private void LogTraffic(string logLine)
    {
      if (log != null)
        log.Add(logLine, LogLevels.debug);
    }
    #endregion Private Methods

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
        // The delete is reached only if SendFromFile returns normally, so a failed send leaves the
        // file in place.
        smtpSend.SendFromFile("", new string[1] { recipientAddress }, message.FilePath, message.Size);

        // Delete the notification file since it is most definitely not local and we don't want it to hang around
        System.IO.File.Delete(message.FilePath);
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

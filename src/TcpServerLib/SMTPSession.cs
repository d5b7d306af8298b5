/*
 * Runs one inbound SMTP conversation on top of TcpSession: it sends the greeting on construction,
 * splits received bytes into commands, checks each command against the session state, and answers
 * with SMTP reply codes. Envelope state (sender, recipient map, HELO text, spam results) builds up
 * across MAIL and RCPT and is cleared by ResetState after a message, RSET or STARTTLS. DATA
 * switches the session into a raw byte mode in which WriteSocketDataToSpoolAsync streams the
 * message into a spool file until the lone-dot line, and DATAAsyncComplete then marks a companion
 * header file as written or failed. Sender checks may run spam lookups on a worker thread, which
 * then sends the MAIL reply itself. Setting the quit flag makes ProcessAsyncCommand return true so
 * the session ends, and stats, performance counters, events and log lines are updated along the
 * way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;

using TcpServerLib.SMTP;
using EvbeDex.ZallaLio.MailStore.MailingLists;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.Utilities;
using ZallaLio.Config;
using Logging = ZallaLio.Config.Logging;
using ZallaLio.Config.Security;
using ZallaLio.Config.Smarthost;
using EvbeDex.ZallaLio.MailStore.Spam1;

namespace TcpServerLib
{
  /// <summary>
  /// The socket, logging, SSL and event members used throughout (connectedIP, sessionID,
  /// clientSocket, log, base SendData) come from TcpSession; this class overrides
  /// StartAsyncProcessing, ProcessAsyncData, WaitForCRLF, CheckAndPerformTimeOut and
  /// EndAsyncProcessing, so its behaviour is driven through those methods.
  /// </summary>
  public class SMTPSession : TcpSession
  {
    #region members

    /// <summary>
    /// Public delegates raised by the session; each is tested for null before it is invoked, so an
    /// unsubscribed event is simply skipped. Size-limit events receive the address or domain name,
    /// the spam and greylist events receive the session ID.
    /// </summary>
    public DomainSizeLimitExceededDelegate domainSizeLimitExceededEvent;
    public UserSizeLimitExceededDelegate userSizeLimitExceededEvent;
    public SpamBlockHandler spamBlockEvent;
    public SpamBlockHandler greyListBlockEvent;
    public SpamBlockHandler greyListAllowEvent;
    public MessageReceivedDelegate messageReceivedEvent;
    public WhiteListedIpDelegate whiteListedIpEvent;
    /// <summary>
    /// Sum of the spam weights from the last MAIL lookups, computed in MAILAsyncEnd;
    /// PerformGreylistingCheck later compares it with the greylist spam threshold.
    /// </summary>
    private int totalSpamWeight = 0;

    private Mailman mailman;
    /// <summary>
    /// Accepted recipients keyed by address, so a repeated RCPT for the same address overwrites its
    /// entry instead of adding a second one; the keys become the comma-separated recipient line of
    /// the spool header.
    /// </summary>
    private Dictionary<string, Recipient> messageRecipients;
    private bool isAuthenticated = false;
    /// <summary>
    /// Set in MAILAsync from ValidateSender; it decides whether the sender's domain auth rule
    /// applies and, with isAuthenticated, whether a Received header is written.
    /// </summary>
    private bool isSenderLocal = false;
    /// <summary>
    /// reversePath holds the accepted MAIL FROM address, empty for a null sender or before MAIL;
    /// ResetState clears it and only MAILAsyncEnd sets it again.
    /// </summary>
    private string connectedHostName = "", reversePath = "", authenticatedUsername = "";
    private bool isAuthenticationRequired = false;
    /// <summary>
    /// maxRecipients starts unbounded and is lowered only from a local sender's domain settings;
    /// badCommandCount and noopCount grow for the whole session and are never reset.
    /// </summary>
    private int badCommandCount = 0, maxRecipients = int.MaxValue, noopCount = 0;
    /// <summary>
    /// Idle limit in milliseconds between received chunks; the constructor replaces it with the
    /// configured seconds times 1000, and 0 disables the idle check.
    /// </summary>
    public int commandIdleTimeOut = 80000;
    /// <summary>
    /// Whole-session limit in milliseconds, measured from StartAsyncProcessing; the constructor
    /// derives it from minutes, e.g. 5 minutes gives 5 * 60 * 1000 = 300000.
    /// </summary>
    public int sessionTimeOut = 300000;
    public bool sessionTimeOutEnabled;
    /// <summary>
    /// Records which steps have succeeded (HeloOK, MailFromOK, RcptToOK) and answers the MayHandle
    /// checks that enforce the MAIL, RCPT, DATA order.
    /// </summary>
    private SMTPCommandValidator commandValidator = new SMTPCommandValidator();
    /// <summary>
    /// When true, ProcessAsyncCommand returns true after the current command; it is set by QUIT, by
    /// rejections that end the session, by data-phase failures and by the bad-command limit.
    /// </summary>
    private bool quit = false;
    private bool messageReceived = false;
    /// <summary>
    /// UTC offset as hours and minutes, computed once in StartAsyncProcessing; GetRFC822Date builds
    /// its own copy for each Received header.
    /// </summary>
    private string gmtOffsetStr = "";
    /// <summary>
    /// Results of the spam lookups for the current sender; written by the worker thread and copied
    /// into the spool header as spamcheck lines.
    /// </summary>
    private SpamCheckResult[] spamCheckResults = new SpamCheckResult[0];
    /// <summary>
    /// Number of Received header lines seen in the incoming message; WriteSocketDataToSpoolAsync
    /// compares it with the configured maximum hop count.
    /// </summary>
    private int hopCount = 0;
    /// <summary>
    /// Whether the client put a space after the colon in MAIL FROM: or RCPT TO:; written to the
    /// header file as cmdspc and cleared by ResetState.
    /// </summary>
    private bool cmdSpace = false;
    /// <summary>
    /// A running count of consecutive rejected recipients;
    /// CountBadConsecutiveRecipient_HasExceededLimit increments it and
    /// ResetBadConsecutiveRecepientCount zeroes it when a recipient is accepted.
    /// </summary>
    private int _MaxBadConsecutiveRecipients;
    private string heloText = "";
    /// <summary>
    /// True when MAIL FROM carried an empty address; RCPT uses it to apply the per-domain bounce
    /// throttle.
    /// </summary>
    private bool isNullSender;
    /// <summary>
    /// Set once any recipient resolved to a hosted address; written to the spool header as
    /// containsLocalDeliveries.
    /// </summary>
    private bool containsLocalDeliveries;
    /// <summary>
    /// True between a successful DATA setup and DATAAsyncComplete; while true, WaitForCRLF returns
    /// false and ProcessAsyncData hands raw bytes to the spool writer instead of parsing commands.
    /// </summary>
    private bool asyncDataMode;

    /// <summary>
    /// Supplies the spool folder for each message when the proc folder is not in use.
    /// </summary>
    private SpoolManager spoolManager = new SpoolManager();

    #endregion members
    #region Classes

    /// <summary>
    /// One accepted recipient; SmartHostGuid is the GUID of the smart host that accepted the
    /// address, or an empty string for hosted and relayed recipients, and is written to the header
    /// as a smarthost line.
    /// </summary>
    private class Recipient
    {
      public string Address;
      public string SmartHostGuid;
    }

    #endregion

    /// <summary>
    /// Per-session stat accumulators that report to a user and domain once SetStatsUser has named
    /// them; EndAsyncProcessing calls DoFinalReport on all three.
    /// </summary>
    public TcpSessionStat bandwidthStat = new TcpSessionStat(DomainStatType.SmtpIn_Bandwidth, UserStatType.SmtpIn_Bandwidth);
    public TcpSessionStat badCommandStat = new TcpSessionStat(DomainStatType.SmtpIn_BadCommands, UserStatType.SmtpIn_BadCommands);
    public TcpSessionStat terminationStat = new TcpSessionStat(DomainStatType.SmtpIn_Terminations, UserStatType.SmtpIn_Terminations);
    /// <summary>
    /// Called with the byte count of every data-phase chunk; the performance counter is only
    /// updated on enterprise installs.
    /// </summary>
    protected override void ReportBandwidth(int bandwidthUsage)
    {
      bandwidthStat.UpdateStat(bandwidthUsage);

      if (mailman.IsEnterprise)
        EvbeDex.ZallaLio.Utilities.PerfCounterHelper.IncrementCounter("SMTP In Bandwidth", bandwidthUsage);
    }

    /// <summary>
    /// Counts one forced or rejected session end; called beside every reply that stops the session,
    /// in addition to setting quit.
    /// </summary>
    private void ReportTermination()
    {
      terminationStat.UpdateStat(1);

      if (mailman.IsEnterprise)
        EvbeDex.ZallaLio.Utilities.PerfCounterHelper.IncrementCounter("SMTP In Terminated Connections");
    }

    /// <summary>
    /// Points all three stat accumulators at the given user and at the domain that
    /// Parser.StripDomain derives from it.
    /// </summary>
    public void SetStatsUser(string user)
    {
      string domain = EvbeDex.Common.Parser.StripDomain(user);
      bandwidthStat.SetUserAndDomainToReportTo(user, domain);
      badCommandStat.SetUserAndDomainToReportTo(user, domain);
      terminationStat.SetUserAndDomainToReportTo(user, domain);
    }

    public string SessionID
    {
      get { return sessionID; }
    }


    /// <summary>
    /// Lazily cached permanent-whitelist lookup for the connected IP; the first read queries the
    /// SMTP access manager, stores the answer and fires whiteListedIpEvent once, whether or not the
    /// IP is listed.
    /// </summary>
    private bool isConnectedIPWhiteListedSet = false;
    private bool isConnectedIPWhiteListed = false;
    private bool IsConnectedIPWhiteListed
    {
      get
      {
        if (!isConnectedIPWhiteListedSet)
        {
          isConnectedIPWhiteListed = mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(connectedIP);
          isConnectedIPWhiteListedSet = true;

          if (whiteListedIpEvent != null)
          {
            whiteListedIpEvent();
          }
        }

        return isConnectedIPWhiteListed;
      }
    }
    
    private bool isAuthBypassed = false;
    private bool isAuthBypassedSet = false;
    /// <summary>
    /// Lazily cached auth-bypass lookup for the connected IP; StartAsyncProcessing reads it first,
    /// which also fills the isAuthBypassed field that MAILAsync reads directly.
    /// </summary>
    private bool IsAuthBypassed
    {
      get
      {
        if (!isAuthBypassedSet)
        {
          isAuthBypassed = mailman.settings.smtpAuthBypassManager.Check(connectedIP);
          isAuthBypassedSet = true;
        }
        return isAuthBypassed;
      }
    }

    /// <summary>
    /// Construction already talks to the client: it sends the 220 banner after
    /// ReplaceBannerVariables rewrites the configured text, then loads the timeout settings that
    /// CheckAndPerformTimeOut uses.
    /// </summary>
    public SMTPSession(TcpSessionSettings sessionSettings)
      : base(sessionSettings)
    {
      // Store recipients in a hash, better performance in large recipient attacks
      messageRecipients = new Dictionary<string, Recipient>();

      mailman = Mailman.Get();

      string hostName = mailman.settings.SMTPSettings.smtpBanner;

      ReplaceBannerVariables(ref hostName, sessionSettings);

      // Send the banner
      SendData("220 " + hostName + "\r\n");

      // The configured values are in minutes and seconds; both become milliseconds so they can be
      // compared with Environment.TickCount.
      sessionTimeOut = mailman.settings.SMTPSettings.smtpSessionTimeout * 60 * 1000;
      sessionTimeOutEnabled = mailman.settings.SMTPSettings.smtpSessionTimeoutEnabled;
      commandIdleTimeOut = mailman.settings.SMTPSettings.smtpCommandIdleTimeout * 1000;

      if (mailman.IsEnterprise)
        EvbeDex.ZallaLio.Utilities.PerfCounterHelper.IncrementCounter("SMTP In New Connections");
    }

    private int startTickCount;
    /// <summary>
    /// Final teardown: a DATA transfer still in progress is closed as failed so its header file is
    /// marked, the close event is raised, the socket closed and the stat accumulators flushed.
    /// </summary>
    public override void EndAsyncProcessing()
    {
      #region DATA pending. terminate session.

      if (asyncDataMode)
        DATAAsyncComplete(false, "");

      #endregion

      #region lockout check on all clients that disconnect before mail was ever sent

      // Applies to clients that named a sender but never finished a message; the blacklist call's
      // result is discarded, so it is made only for what the harvesting access manager records
      // about this IP.
      if (!messageReceived && reversePath.Length > 0)
        mailman.settings.AccessManagers_EmailHarvesting.IsBlackListed(connectedIP);

      #endregion

      if (clientConnectionClosedEvent != null)
        clientConnectionClosedEvent(SessionID);

      clientSocket.Close();
      bandwidthStat.DoFinalReport();
      terminationStat.DoFinalReport();
      badCommandStat.DoFinalReport();

      if (log != null)
        log.Add(string.Format("[{0}][{1}] disconnected at {2}", connectedIP, sessionID, DateTime.Now), Logging.LogLevels.Detailed);
    }

    /// <summary>
    /// Records the start time for the session timeout and the last-activity time for the idle
    /// timeout, then refuses service with 421 if the product is not activated.
    /// </summary>
    public override void StartAsyncProcessing()
    {
      startTickCount = Environment.TickCount;
      asyncLastCommandTime = Environment.TickCount;

      try
      {
        if (!mailman.IsActivated)
          throw new Exception("zallalio not activated");

        if (log != null)
          log.Add(string.Format("[{0}][{1}] connected at {2}", connectedIP, sessionID, DateTime.Now), Logging.LogLevels.Detailed);

        TimeSpan offsetToUTC = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
        // Example: an offset of -3:30 has Hours -3 and Minutes -30, giving "-0330"; +5:30 gives
        // "0530" with no sign.
        gmtOffsetStr = string.Format("{0:d2}{1:d2}", offsetToUTC.Hours, Math.Abs(offsetToUTC.Minutes));

        // An IP on the bypass list is treated as authenticated for the whole session under the
        // fixed name "bypass", which lifts the relay, spam and greylisting checks that test
        // isAuthenticated.
        if (IsAuthBypassed)
        {
          isAuthenticated = true;
          authenticatedUsername = "bypass";
        }
      }
      catch (Exception exc)
      {
        // Two known messages are replaced by short texts so the log shows the reason rather than
        // the raw exception.
        if (exc.Message == "zallalio not activated")
          LogException(new Exception("ZallaLio not activated"));
        else
          if (exc.Message.StartsWith("IP is blocked:"))
            LogException(new Exception("IP rejected"));
          else
            LogException(exc);

        try
        {
          // A still-connected client gets a 421 before the close; otherwise only the close event
          // is raised.
          if (clientSocket.Connected)
          {
            SendData("421 Service not available, closing transmission channel\r\n");
            clientSocket.Close();
          }
          else
          {
            if (clientConnectionClosedEvent != null)
              clientConnectionClosedEvent(SessionID);

            clientSocket.Close();
          }
        }
        catch { }
      }
    }

    public override void StartProcessing()
    {
    }

    /// <summary>
    /// The idle limit is tested before the session limit, so a session past both gets the idle
    /// message; either case sends 421 and returns true. Example: with 80000 ms idle and the last
    /// data at tick 1000, the first check after tick 81000 times out.
    /// </summary>
    public override bool CheckAndPerformTimeOut()
    {
      if (commandIdleTimeOut > 0 && Environment.TickCount > (asyncLastCommandTime + commandIdleTimeOut))
      {
        SendData("421 Command timeout, closing transmission channel\r\n");
        ReportTermination();
        return true;
      }
      else if (sessionTimeOutEnabled && Environment.TickCount > (startTickCount + sessionTimeOut))
      {
        SendData("421 Session timeout, closing transmission channel\r\n");
        ReportTermination();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Command mode waits for a full CRLF-terminated line; in DATA mode every chunk is passed on at
    /// once so the body can stream.
    /// </summary>
    public override bool WaitForCRLF()
    {
      return !asyncDataMode;
    }
    /// <summary>
    /// Returns true when the session should end, the same value QUIT produces. The idle timer is
    /// refreshed before anything else.
    /// </summary>
    public override bool ProcessAsyncData(byte[] memStream)
    {
      asyncLastCommandTime = Environment.TickCount;

      // On the enabled submission endpoint this check is skipped; on any other endpoint a
      // blacklisted IP ends the session without a reply, using the variant of the check that does
      // not increment a count.
      if (clientSocket.LocalEndPoint.ToString() != (mailman.settings.SMTPSettings.SubPortIP + ":" + mailman.settings.SMTPSettings.SubPort)
          || !mailman.settings.SMTPSettings.SubEnabled)
      {
        if (mailman.settings.AccessManagers_Smtp.IsBlackListedNoIncrement(connectedIP))
          return true;
      }

      if (asyncDataMode)
      {
        string errorText = "";

        // True only once the lone-dot line is seen or the transfer must stop; the completion then
        // replies and leaves data mode, and quit tells the caller whether to close.
        if (WriteSocketDataToSpoolAsync(memStream, ref errorText))
        {
          DATAAsyncComplete(!asyncSessionFailed, errorText);
          return quit;
        }
      }
      else
      {
        // Pipelined input is handled here: "MAIL FROM:<a>\r\nRCPT TO:<b>\r\n" loses its last CRLF,
        // is split at each CR into two commands, and they run in order until one asks to end the
        // session.
        string dataStr = Encoding.Default.GetString(memStream);

        // Trim off the last CRLF
        if (dataStr.EndsWith("\r\n"))
          dataStr = dataStr.Substring(0, dataStr.Length - 2);

        foreach (string eachCommand in dataStr.Replace("\r\n", "\r").Split(new char[] {'\r'}))
          if (ProcessAsyncCommand(eachCommand.Trim()))
            return true;
      }

      return false;
    }

    /// <summary>
    /// Dispatches one command line by its first word, case-insensitively; each handler writes its
    /// own reply. Returns true for QUIT or whenever a handler set quit. An exception gets a 451
    /// reply and is logged, unless the socket is gone, in which case the session ends.
    /// </summary>
    public bool ProcessAsyncCommand(string smtpCommandText)
    {
      try
      {
        string smtpCommandTextLower = smtpCommandText.ToLowerInvariant();
        // Only the exact forms with a space after the colon set the flag; it is cleared only by
        // ResetState.
        if (smtpCommandTextLower.StartsWith("mail from: ") || smtpCommandTextLower.StartsWith("rcpt to: "))
          cmdSpace = true;

        string[] dataParts;
        string command;

        // The command word is uppercased but the original text goes to GetArgsText, which strips
        // by length, so "rcpt TO:<a>" yields the arguments "TO:<a>".
        dataParts = smtpCommandText.TrimStart().Split(' ');
        command = dataParts[0].ToUpperInvariant();

        #region client notification

        if (clientCommandEvent != null)
          clientCommandEvent(SessionID, smtpCommandText);

        #endregion

        #region log

        if (log != null)
          log.Add(string.Format("[{0}][{1}] cmd: {2}", connectedIP, sessionID, smtpCommandText), Logging.LogLevels.Detailed);

        #endregion

        switch (command)
        {
          // HELO "hello" command
          #region HELO

          case "HELO":
            {
              HELO(GetArgsText(smtpCommandText, command));
              break;
            }

          #endregion

          // EHLO "Extended hello" command
          #region EHLO

          case "EHLO":
            {
              EHLO(GetArgsText(smtpCommandText, command));
              break;
            }

          #endregion

          // AUTH "Authorization" command
          #region AUTH

          case "AUTH":
            {
              AUTH(GetArgsText(smtpCommandText, command));
              break;
            }

          #endregion

          // MAIL "mail from" command
          #region MAIL

          case "MAIL":
            {
              MAILAsync(GetArgsText(smtpCommandText, command));
              break;
            }

          #endregion

          // RCPT "recipient" command
          #region RCPT

          case "RCPT":
            {
              RCPT(GetArgsText(smtpCommandText, command));
              break;
            }

          #endregion

          // DATA "data" command
          #region DATA

          case "DATA":
            {
              DATAAsync(GetArgsText(smtpCommandText, command));
              break;
            }

          #endregion

          // RSET "reset" command
          #region RSET

          case "RSET":
            {
              RSET(GetArgsText(smtpCommandText, command));
              break;
            }

          #endregion

          // VRFY "verify" command
          #region VRFY

          case "VRFY":
            {
              VRFY(GetArgsText(smtpCommandText, command));
              break;
            }

          #endregion

          // Verifies mailing list
          #region EXPN

          case "EXPN":
            {
              EXPN(GetArgsText(smtpCommandText, command));
              break;
            }

          #endregion

          // Returns help
          #region HELP

          case "HELP":
            {
              HELP();
              break;
            }

          #endregion

          // NOOP "no op" command
          #region NOOP

          case "NOOP":
            {
              NOOP();
              break;
            }

          #endregion

          #region STARTTLS

          case "STARTTLS":
            {
              STARTTLS();
              break;
            }

          #endregion

          // QUIT "quit" command
          #region QUIT

          case "QUIT":
            {
              QUIT(GetArgsText(smtpCommandText, command));
              return true;
            }

          #endregion
          // bad command
          default:
            {
              // Unknown words count toward the bad-command limit like every other BadCommand
              // reply.
              BadCommand("500 command unrecognized\r\n");
              break;
            }
        }
      }
      catch (Exception exc)
      {
        if (!clientSocket.Connected)
          return true;

        SendData("451 Requested action aborted: error in processing\r\n");
        if (errorEvent != null)
          errorEvent(exc);

        LogException(exc);
      }

      return quit;
    }

    /// <summary>
    /// Offered only when not yet encrypted and the SSL setting type is "TLS". The 220 must go out
    /// before convertToSSL; a failed negotiation is only logged. Either way ResetState drops any
    /// envelope gathered before the switch.
    /// </summary>
    private void STARTTLS()
    {
      if (!isSSL && sslSetting != null && sslSetting.Type == "TLS")
      {
        SendData("220 Start TLS negotiation\r\n");
        try
        {
          convertToSSL(sslSetting);
          isSSL = true;
        }
        catch (Exception exc)
        {
          if (log != null)
            log.Add(string.Format("[{0}][{1}] Exception negotiating TLS session: {2}", connectedIP, sessionID, exc.ToString()), Logging.LogLevels.Exception);
        }

        ResetState();
      }
      else
      {
        SendData("503 TLS is not allowed\r\n");
      }
    }

    /// <summary>
    /// A repeated HELO or EHLO still gets its greeting, but through BadCommand, so it counts toward
    /// the bad-command limit; the stored HELO text is replaced each time.
    /// </summary>
    private void HELO(string argsText)
    {
      heloText = argsText.Trim();

      if (commandValidator.HeloOK)
        BadCommand(string.Format("250 {0} Hello [{1}]\r\n", mailman.settings.GetHostName(clientSocket.LocalEndPoint), connectedIP));
      else
        SendData(string.Format("250 {0} Hello [{1}]\r\n", mailman.settings.GetHostName(clientSocket.LocalEndPoint), connectedIP));

      commandValidator.HeloOK = true;
    }

    /// <summary>
    /// Builds the multi-line EHLO reply, e.g. with a 10485760-byte limit and TLS available:
    /// "250-host Hello [ip]", "250-SIZE 10485760", "250-AUTH LOGIN CRAM-MD5", "250-STARTTLS", "250
    /// OK". With no size limit the SIZE line carries no number.
    /// </summary>
    private void EHLO(string argsText)
    {
      heloText = argsText.Trim();

      string extraBytes = "";
      if (mailman.settings.DeliverySettings.maxMessageSizeInMB > 0)
        extraBytes = string.Format(" {0}", mailman.settings.DeliverySettings.maxMessageSizeInBytes);

      string response;
      string authLoginExtension = "250-AUTH LOGIN CRAM-MD5";
      string startTlsExtension = "";

      // AUTH checks the same setting and answers LOGIN with 504 when it is on.
      if (mailman.settings.SMTPSettings.smtpNoAuthLogin)
        authLoginExtension = "250-AUTH CRAM-MD5";

      if (!isSSL && sslSetting != null && sslSetting.Type == "TLS")
        startTlsExtension = "250-STARTTLS\r\n";

      response = string.Format(
          "250-{0} Hello [{1}]\r\n" +
          "250-SIZE{2}\r\n" +
          "{3}\r\n" +
          "{4}250 OK\r\n",
          mailman.settings.GetHostName(clientSocket.LocalEndPoint),
          connectedIP,
          extraBytes,
          authLoginExtension,
          startTlsExtension);

      if (commandValidator.HeloOK)
        BadCommand(response);
      else
        SendData(response);

      commandValidator.HeloOK = true;
    }

    /// <summary>
    /// Handles MAIL FROM in stages: order and submission-port checks, parameter parsing, size
    /// limit, kill list, sender blacklist, local-domain auth rule, then spam lookups. Each
    /// rejection returns early without touching the envelope; only MAILAsyncEnd stores the sender.
    /// </summary>
    private void MAILAsync(string message)
    {
      if (!commandValidator.MayHandleMAIL)
      {
        string msg;
        // MayHandleMAIL false with MailFromOK already set means a second MAIL inside the same
        // transaction.
        if (commandValidator.MailFromOK)
          msg = "503 Sender already specified\r\n";
        else
          msg = "503 Bad sequence of commands\r\n";

        BadCommand(msg);
        return;
      }

      // On the configured submission IP and port an unauthenticated client cannot send; this reply
      // is not counted as a bad command.
      if (mailman.settings.SMTPSettings.SubPort == localPort
           && mailman.settings.SMTPSettings.SubPortIP == localIP
           && !isAuthenticated)
      {
        SendData("550 This is a submission only port. You must authenticate before sending mail\r\n");
        return;
      }

      string from = "";
      string fromAddress = "";
      long messageSize = 0;
      bool cmdFromFound = false;

      #region parse params

      // Example: "FROM:<User@Host> SIZE=2048" yields fromAddress "user@host" and messageSize 2048;
      // a SIZE that is not a number is a 501 bad command.
      foreach (var param in ParameterParser.Parse(message, new string[] {"FROM:", "SIZE="}, new string[] {":", "="}))
      {
        switch (param.Name.ToUpperInvariant())
        {
          case "FROM:":
            {
              from = param.ValueStr;

              fromAddress = ParseEmailFromPath(from);

              isSenderLocal = mailman.ValidateSender(fromAddress);

              cmdFromFound = true;
              break;
            }
          case "SIZE=":
            {
              try
              {
                messageSize = Convert.ToInt64(param.ValueStr);
              }
              catch
              {
                BadCommand("501 Size parameter isn't specified. Syntax:{MAIL FROM:<address> [SIZE=msgSize]}\r\n");
                return;
              }
              break;
            }
        }
      }

      // Tested before the missing-FROM check, so an oversized SIZE without FROM still gets 552.
      // Example: a 10 MB limit and SIZE=20000000 is refused here.
      if (mailman.settings.DeliverySettings.maxMessageSizeInMB != 0 && messageSize > mailman.settings.DeliverySettings.maxMessageSizeInBytes)
      {
        SendData(string.Format("552 Message size exceeds maximum allowed size of {0}\r\n", mailman.settings.DeliverySettings.maxMessageSizeInBytes));
        return;
      }

      if (!cmdFromFound)
      {
        BadCommand("501 Required param FROM: is missing. Syntax{MAIL FROM:<address> [SIZE=msgSize]}\r\n");
        return;
      }

      fromAddress = ParseEmailFromPath(from);

      // Kill-listed and temporarily blocked senders end the session after the 550 by setting quit.
      if (mailman.settings.killListManager.IsBlocked(fromAddress))
      {
        SendData("550 Sender is not allowed.\r\n");
        quit = true;
        ReportTermination();
        return;
      }

      if (fromAddress.Length > 0 && mailman.settings.AccessManagers_Sender.IsBlackListedNoIncrement(fromAddress.ToLowerInvariant()))
      {
        SendData("550 Sender is temporarily blocked.\r\n");
        quit = true;
        ReportTermination();
        return;
      }

      Domain domain;
      // Only for a local sender whose domain is found: the domain's recipient limit applies to
      // later RCPTs, and an unauthenticated client must authenticate when both the domain and the
      // global enforcement setting require it.
      if (isSenderLocal && mailman.GetDomain(StripDomain(fromAddress), out domain))
      {
        isAuthenticationRequired = domain.settings.isSmtpAuthRequired;
        maxRecipients = domain.settings.maxRecipients;

        if (isAuthenticationRequired && !isAuthenticated && !isAuthBypassed && mailman.settings.SMTPSettings.EnforceSMTPAuth)
        {
          SendData("550 Authentication is required for relay\r\n");
          return;
        }
      }

      #endregion

      #region skip IP check

      // An IP matching any skip range is exempt from the spam lookups below.
      bool ipNotToBeChecked = mailman.settings.SkipIPs.Any(r => r.CheckIP(connectedIP));

      spamCheckResults = new SpamCheckResult[0];

      #endregion

      #region spam lookup

      // Lookups run only when a setting needs their weight and the client is not authenticated,
      // whitelisted, bypassed or in a skip range. The worker thread gets the sender through its
      // Name because ThreadStart takes no argument, and the MAIL reply is sent later from that
      // thread.
      if ((mailman.settings.SpamCheckSettings.spamSmtpBlockingEnabled || mailman.settings.greyList.SpamThresholdEnabled)
          && !isAuthenticated && !IsConnectedIPWhiteListed && !IsAuthBypassed && !ipNotToBeChecked)
      {
        ThreadStart starter = new ThreadStart(IsSenderASpammerAsync);
        Thread doSpamLogicThread = new Thread(starter);
        doSpamLogicThread.Name = fromAddress;
        doSpamLogicThread.Start();
      }
      else
      {
        // Without lookups the sender is decided at once with an empty result set, which gives a
        // spam weight of zero.
        MAILAsyncEnd(fromAddress, new SpamCheckResult[0]);
      }

      #endregion
    }

    /// <summary>
    /// Runs on the worker thread started by MAILAsync: builds the names of the enabled checks
    /// (reverse DNS, SPF, each SMTP-enabled lookup list), runs them and passes the results to
    /// MAILAsyncEnd; any exception means no results.
    /// </summary>
    private void IsSenderASpammerAsync()
    {
      string sendersEmail = Thread.CurrentThread.Name;

      spamCheckResults = new SpamCheckResult[0];

      try
      {
        var availableSpamChecks = new ArrayList();

        // Check if RDNS is enabled
        if (mailman.settings.spamCheckReverseDns.SmtpEnabled)
          availableSpamChecks.Add("REVERSE DNS LOOKUP");

        // See if SPF should be checked
        if (mailman.settings.spfSettings.smtpEnabled)
          availableSpamChecks.Add("_SPF");

        foreach (var ip4rLookup in mailman.settings.SpamCheckSettings.spamIp4rLookups)
        {
          if (ip4rLookup.smtpEnabled)
            availableSpamChecks.Add(ip4rLookup.name);
        }

        var requests = (string[])availableSpamChecks.ToArray(typeof(string));
        var args = new SpamCheckArgs() { sender = sendersEmail, sendersIp = connectedIP };
        spamCheckResults = SpamChecks.RunChecks(requests, args);
      }
      catch
      {
        spamCheckResults = new SpamCheckResult[0];
      }

      MAILAsyncEnd(sendersEmail, spamCheckResults);
    }

    /// <summary>
    /// Joins the names of failed checks into a log reason, e.g. failures of "_SPF" with result
    /// "fail" and of a list named "L1" give "_SPF (fail), L1" once the trailing comma and space are
    /// trimmed. The total weight decides rejection; otherwise the sender is accepted.
    /// </summary>
    private void MAILAsyncEnd(string sendersEmail, SpamCheckResult[] results)
    {
      string spamReason = "";
      foreach (SpamCheckResult result in results)
      {
        if (SpamChecks.DidSpamCheckFail(result))
        {
          if (result.name.ToUpperInvariant() == "_SPF")
            spamReason += result.name + " (" + result.result + "), ";
          else
            spamReason += result.name + ", ";
        }
      }
      spamReason = spamReason.Trim(new char[] { ',', ' ' });

      this.totalSpamWeight = SpamChecks.GetGlobalSpamWeight(results);


      #region spam check block

      // A weight at or above the blocking threshold is rejected with 554 and ends the session.
      if (mailman.settings.SpamCheckSettings.spamSmtpBlockingEnabled && this.totalSpamWeight >= mailman.settings.SpamCheckSettings.spamSmtpBlockThreshold)
      {
        SendData("554 Sending address not accepted due to spam filter\r\n");

        try
        {
          if (log != null)
            log.Add(string.Format("[{0}][{1}] Mail rejected due to SMTP Spam Blocking: {2}", connectedIP, sessionID, spamReason), Logging.LogLevels.Detailed);
        }
        catch { }

        quit = true;
        ReportTermination();
        if (spamBlockEvent != null)
          spamBlockEvent(sessionID);
      }
      else
      {
        // ResetState clears the command validator and reversePath, so MailFromOK and reversePath
        // must be set after it; the other order would lose the new sender.
        ResetState();
        commandValidator.MailFromOK = true;
        reversePath = sendersEmail;
        isNullSender = (sendersEmail.Trim().Length == 0);

        SendData("250 OK <" + sendersEmail + "> Sender ok\r\n");

        // Stats are attributed only to a hosted sender; ReportNewConnection does nothing if a
        // connection was already reported in this session.
        if (sendersEmail.Length > 0 && mailman.IsLocalAddress(sendersEmail))
        {
          ReportNewConnection(sendersEmail); // must be before SetStatsUser
          SetStatsUser(sendersEmail);
        }
      }

      #endregion
    }
    /// <summary>
    /// Checks one RCPT TO and, if accepted, stores it in messageRecipients. The address is first
    /// mapped through plus addressing, then handled as hosted, smart-host or relayed, each with its
    /// own checks. Every rejection returns early; rejections of unknown addresses also count toward
    /// the consecutive bad-recipient limit.
    /// </summary>
    private void RCPT(string argsText)
    {
      #region checks

      if (!commandValidator.MayHandleRCPT)
      {
        BadCommand("503 Bad sequence of commands\r\n");
        return;
      }

      // The limit check runs before the new address is parsed or stored and compares the number
      // already stored.
      if (maxRecipients > 0 && messageRecipients.Count > maxRecipients)
      {
        BadCommand("452 Too many recipients\r\n");
        return;
      }

      #endregion

      #region declarations

      bool isDeliveryTarget = false;
      string recipient = "";
      string to = "";
      long messageSize = 0;
      bool cmdToFound = false;
      // Relay is allowed for authenticated sessions when the bypass-relay setting is on, for
      // senders IsRelayAllowed approves, and, just below, for permanently whitelisted IPs.
      bool serverRelayAllowed = (isAuthenticated && mailman.settings.SMTPSettings.smtpAuthBypassRelay) || mailman.IsRelayAllowed(reversePath);

      MailboxManager mailboxManager = null;

      if (!serverRelayAllowed && IsConnectedIPWhiteListed)
        serverRelayAllowed = true;

      #endregion

      #region parse params

      Parameter[] parameters;
      // Recognized parameter names are TO and SIZE; other names pass through the switch without
      // effect.
      if (!ParameterParser.ParseRecipientArguments(argsText, out parameters))
      {
        BadCommand("501 Syntax error. Syntax:{RCPT TO:<address> [SIZE=msgSize]}\r\n");
        return;
      }

      foreach (var param in parameters)
      {
        switch (param.Name.ToUpperInvariant())
        {
          case "TO":
            {
              if (param.ValueStr.Length == 0)
              {
                BadCommand("501 Recipient address isn't specified. Syntax:{RCPT TO:<address> [SIZE=msgSize]}\r\n");
                return;
              }

              recipient = param.ValueStr;
              cmdToFound = true;
              break;
            }
          case "SIZE":
            {
              if (param.ValueStr.Length == 0)
              {
                BadCommand("501 Size parameter isn't specified. Syntax:{RCPT TO:<address> [SIZE=msgSize]}\r\n");
                return;
              }

              try
              {
                messageSize = Convert.ToInt64(param.ValueStr);
              }
              catch
              {
                BadCommand("501 Size parameter isn't specified. Syntax:{RCPT TO:<address> [SIZE=msgSize]}\r\n");
                return;
              }
              break;
            }
        }
      }

      if (!cmdToFound)
      {
        BadCommand("501 Required param TO: is missing. Syntax:{RCPT TO:<address> [SIZE=msgSize]}\r\n");
        return;
      }

      #endregion

      #region validate recipient

      // Single quotes around the argument are trimmed before the address is taken from the angle
      // brackets and lowercased.
      to = ParseEmailFromPath(recipient.Trim('\''));
      // Holds the domain part, since StripDomain returns the text after the last '@'.
      string to_atRemoved = StripDomain(to);
      //** Run through delivery plus routine **
      string deliveryPlusToRunThrough = to;
      User user = null;
      bool deliveryPlusWasUsed = false;
      string fullReceipientName = to;

      // Plus addressing: while a hosted address is not an existing user and still has a '+', tags
      // are dropped from the right. Example: "a+b+c@d" tries "a+b@d", then "a@d"; the first
      // existing user with plus addressing enabled is used. If none qualifies the loop ends on a
      // candidate without '+', and the original address is restored below.
      while (mailman.IsLocalAddress(deliveryPlusToRunThrough)
        && !mailman.GetUser(deliveryPlusToRunThrough, out user)
        && deliveryPlusToRunThrough.IndexOf("+") > -1)
      {
        string[] toParms = deliveryPlusToRunThrough.Split('@');
        if (toParms.Length < 1)
          break;

        string userPlusTag = toParms[0];
        string[] userPlusParms = userPlusTag.Split('+');
        for (int i = userPlusParms.Length - 1; i > 0; i--)
        {
          string newTag = string.Join("+", userPlusParms, 0, i);
          deliveryPlusToRunThrough = newTag + "@" + to_atRemoved;
          if (mailman.GetUser(deliveryPlusToRunThrough, out user) && user.Settings.plusAddressingEnabled)
          {
            deliveryPlusWasUsed = true;
            break;
          }
        }
      }

      if (!deliveryPlusWasUsed) // set-back to original value
        deliveryPlusToRunThrough = fullReceipientName;

      SmartHost smartHost = null;

      // Hosted branch: the address, after plus-tag removal, belongs to a domain served here.
      if (mailman.IsLocalAddress(deliveryPlusToRunThrough))
      {
        isDeliveryTarget = true;
        Domain domain;
        mailman.GetDomain(StripDomain(deliveryPlusToRunThrough), out domain);
        mailman.GetUser(deliveryPlusToRunThrough, out user);
        mailman.GetMailboxManager(deliveryPlusToRunThrough, out mailboxManager);

        bool isCatchAll = false;

        // With catch-all enabled, the domain's catch-all mailbox must exist for unknown addresses
        // to be accepted.
        if (domain.settings.caRestrictionLevel == ZallaLio.Config.Delivery.CatchAllRestrictionLevel.Enabled
            && domain != null)
        {
          isCatchAll = mailman.Exists(string.Format("{0}@{1}", domain.settings.catchAll, domain.name));
        }


        //Existence check
        if (!mailman.Exists(deliveryPlusToRunThrough) && domain != null && !deliveryPlusToRunThrough.StartsWith("postmaster@") && !isCatchAll)
        {
          // Reached for an address that does not exist, is not postmaster@ and is not covered by a
          // catch-all.
          SendData("550 <" + to + "> No such user here\r\n");
          if (CountBadConsecutiveRecipient_HasExceededLimit())
            SignalEndSession_MaxBadRecipients();
          return;
        }

        if (mailboxManager != null)
        {
          if (user != null)
          {
            // user with IMAP/POP2 access but no SMTP disallowed
            if (!user.HasAccessToService(UserServicePermissions.IncomingSmtp))
            {
              SendData("550 <" + to + "> No such user here\r\n");
              return;
            }
            //Enabled status check
            if (!user.Settings.isEnabled && !serverRelayAllowed && !isCatchAll)
            {
              SendData("550 <" + to + "> No such user here\r\n");
              if (CountBadConsecutiveRecipient_HasExceededLimit())
                SignalEndSession_MaxBadRecipients();
              return;
            }

            //Mailbox size check
            if (user.maxMailboxSize > 0 && ((mailboxManager.Size / 1048576) >= user.maxMailboxSize))
            {
              // Mailbox size is compared in megabytes as Size / 1048576, e.g. 52428800 bytes is
              // 50, which is refused when the limit is 50; the reply code comes from
              // configuration.
              string errorString = string.Format("{0} <{1}> Mailbox size limit exceeded\r\n", mailman.settings.SMTPSettings.smtpResponseCode_mailboxSizeExceeded, to);
              SendData(errorString);
              //Report an SMTP Related Event
              if (userSizeLimitExceededEvent != null)
                userSizeLimitExceededEvent(deliveryPlusToRunThrough);
              return;
            }
          }

          // Domain checks
          if (domain != null)
          {
            // Domain enabled check
            if (!domain.settings.isEnabled && !serverRelayAllowed)
            {
              SendData("550 <" + to + "> No such user here\r\n");
              if (CountBadConsecutiveRecipient_HasExceededLimit())
                SignalEndSession_MaxBadRecipients();
              return;
            }

            // Domain size check
            if (domain.settings.maxSize > 0 && (domain.Size / 1024) > domain.settings.maxSize)
            {
              // Domain size compares Size / 1024 with maxSize, so that limit is in kilobytes and
              // must be strictly exceeded; the reply is a temporary 452.
              string errorString = string.Format("452 <{0}> Domain size limit exceeded\r\n", to);
              SendData(errorString);
              //Report an SMTP Related Event
              if (domainSizeLimitExceededEvent != null)
                domainSizeLimitExceededEvent(domain.name);
              return;
            }


            // The SIZE given on RCPT, in kilobytes, against the domain's per-message limit;
            // without SIZE, messageSize stays 0 and this passes for any non-negative limit.
            if (messageSize / 1024 > domain.settings.maxMessageSize)
            {
              SendData("552 Message exceeds allowed size\r\n");
              return;
            }
          }
        }

        bool bypassGreylistForAlias = false;

        //Try to find it as an alias
        Alias alias = null;
        // An alias may carry its own greylisting bypass.
        if (mailman.GetAlias(deliveryPlusToRunThrough, out alias))
        {
          bypassGreylistForAlias = alias.BypassGreylist;
        }

        // This check avoids attackers that spoof the recipient to trigger bounce
        // messages and then torrent us with bounces.
        if (isNullSender && domain != null && domain.settings.maxBouncesReceivedPerHourEnabled && !isAuthenticated && !IsConnectedIPWhiteListed)
        {
          // Only null-sender mail to a throttled domain is refused, and list bounces recognized by
          // QuickIsListBounceCheck still pass. A refused bounce returns before
          // ReportThrottleValue, so only accepted bounces add to the count.
          if (ThrottleHelper.CheckIsThrottled(domain))
          {
            if (!mailman.QuickIsListBounceCheck(deliveryPlusToRunThrough))
            {
              SendData("552 Domain has received too many bounces\r\n");
              return ;
            }
          }

          ThrottleHelper.ReportThrottleValue(domain, 1);
        }

        //Whitelist override
        bool emailWhitelisted = false;
        // The domain whitelist is tried first; the user whitelist and the user's greylisting
        // opt-out are consulted only when the domain did not already whitelist the sender.
        if (domain != null)
          emailWhitelisted = domain.settings.emailWhitelist.IsWhitelisted(reversePath);

        bool userOverrideForGreylisting = false;

        #region user whitelist and greylist disable override

        if (!emailWhitelisted && user != null)
        {
          emailWhitelisted = user.Settings.emailWhitelist.IsWhitelisted(reversePath);

          //User override for greylisting check
          if (mailman.settings.greyList.UserOverrideEnabled)
            userOverrideForGreylisting = user.Settings.disableGreylisting;
        }

        #endregion

        // Final greylisting disable override.
        if (domain != null)
          userOverrideForGreylisting = userOverrideForGreylisting || domain.settings.bypassGreyListing;

        //Never greylist 'Bypass Greylisting' sessions
        if (!bypassGreylistForAlias
          && !emailWhitelisted
          && !userOverrideForGreylisting
          && PerformGreylistingCheck(deliveryPlusToRunThrough))
        {
          // PerformGreylistingCheck has already sent the 451, so the recipient is simply not
          // stored.
          return;
        }
      }
      else if (mailman.settings.smartHostManager.AcceptMailFor(deliveryPlusToRunThrough, to_atRemoved, out smartHost))
      {
        // Smart-host recipients skip the hosted existence and size checks and are greylisted
        // unless that smart host bypasses it.
        if (!smartHost.BypassGreylist)
        {
          if (PerformGreylistingCheck(deliveryPlusToRunThrough))
          {
            return;
          }
        }
      }
      else
      {
        // Neither hosted nor smart-host means relay, allowed only per serverRelayAllowed; even
        // then an unauthenticated client is refused when the sender's local domain requires auth.
        if (!serverRelayAllowed)
        {
          SendData("550 <" + to + "> No such user here\r\n");

          if (CountBadConsecutiveRecipient_HasExceededLimit())
            SignalEndSession_MaxBadRecipients();
          return;
        }

        if (isAuthenticationRequired && !isAuthenticated)
        {
          SendData("550 Authentication is required for relay\r\n");
          return;
        }
      }

      #endregion

      // Acceptance resets the consecutive-bad counter, so the limit counts only rejections in a
      // row.
      ResetBadConsecutiveRecepientCount();
      // Keyed by the address as given, with any plus tag, not the resolved mailbox.
      messageRecipients[to] = new Recipient { Address = to, SmartHostGuid = smartHost != null ? smartHost.Guid : "" };

      if (isDeliveryTarget)
        containsLocalDeliveries = true;

      SendData("250 OK <" + to + "> Recipient ok\r\n");
      // Setting RcptToOK lets MayHandleDATA accept a following DATA.
      commandValidator.RcptToOK = true;
    }

    /// <summary>
    /// Returns true when it has answered 451 and the recipient must be refused for now; false means
    /// carry on. Greylisting applies only when enabled, the client is not whitelisted, bypassed or
    /// authenticated, the IP is not exempt, the spam weight is not below the optional threshold and
    /// the sender is not null. A passing check records the triplet as accepted.
    /// </summary>
    private bool PerformGreylistingCheck(string recipientsEmail)
    {
      bool greyListingEnabled = mailman.settings.greyList.Enabled;
      bool fromEmailIsWhiteListed = false;
      bool greyListDynamicIp = false;
      bool ipIsExempt = false;
      bool isSpamWeightBelowThreshold = false;
      string[] ips;

      if (greyListingEnabled)
      {
        #region check ipIsExempt
        // Exemption comes from the bypass manager (IP plus HELO text) or from the greylist IP
        // access list, whose entries are ranges or single IPs. An exception keeps whatever
        // exemption was found so far.
        try
        {
          //Check the recipients 'ByPassGreyList-IP' file to see if this entire IP is exempt.
          ipIsExempt = mailman.GreylistBypassManager.CheckIfBypass(connectedIP, heloText);

          //Check the auto-bypass list for the entire IP, and the IP1-IP2 range
          foreach (IPAccess ip in mailman.settings.GreyList_IPAccessList)
          {
            if (ipIsExempt) // already found
              break;

            string ipEntry = ip.ip.Trim(new char[] { ' ', '-' });
            ips = ipEntry.Split(new char[] { '-' });
            if (ips.Length == 2)
            {
              var ipRange = new EvbeDex.ZallaLio.MailStore.IPRange(ips[0], ips[1]);
              if (ipRange.CheckIP(connectedIP))
                ipIsExempt = true;
            }
            else if (connectedIP == ip.ip.Trim())
            {
              ipIsExempt = true;
            }
          }
        }
        catch
        { }
        #endregion

        //Check if it is above the set spam limit
        if (mailman.settings.greyList.SpamThresholdEnabled && mailman.settings.greyList.SpamThreshold > 0)
        {
          // Low-weight senders skip greylisting: with threshold 5, a weight of 2 sets the flag and
          // bypasses the check, while a weight of 5 or more is greylisted.
          if (this.totalSpamWeight < mailman.settings.greyList.SpamThreshold)
            isSpamWeightBelowThreshold = true;
        }
      } //end greylisting enabled

      bool checkGreyListForSender = greyListingEnabled && !IsConnectedIPWhiteListed && !IsAuthBypassed && !isAuthenticated
        && !fromEmailIsWhiteListed && !ipIsExempt && !greyListDynamicIp
        && !isSpamWeightBelowThreshold && reversePath.Trim().Length > 0;

      if (checkGreyListForSender)
      {
        TimeSpan remainingBlockTimeSpan = default(TimeSpan);
        // See if it is temporarily blocked or not
        if (mailman.greyListManager.IsBlocked(connectedIP, reversePath, recipientsEmail, out remainingBlockTimeSpan))
        {
          // The wait is the remaining block time rounded to whole seconds, e.g. 299.6 s is
          // reported as 300.
          SendData("451 Greylisted, please try again in " + Math.Round(remainingBlockTimeSpan.TotalSeconds) + " seconds\r\n");
          ReportGreyListingResult(recipientsEmail, false);
          return true;
        }
        else
        {
          // if we are past, block, we allow for now...
          ReportGreyListingResult(recipientsEmail, true);
          // Once the block period has passed, the IP, sender and recipient triplet is recorded as
          // accepted.
          mailman.greyListManager.MessageAccepted(connectedIP, reversePath, recipientsEmail);
        }
      }
      return false;
    }

    /// <summary>
    /// Raises the allow or block event, bumps performance counters on enterprise installs, and adds
    /// passed or blocked plus total greylisting stats to the recipient's user and domain when the
    /// domain is hosted here.
    /// </summary>
    private void ReportGreyListingResult(string recipientAddress, bool passed)
    {
      if (mailman.IsEnterprise)
      {
        // Increment the total connections counter
        EvbeDex.ZallaLio.Utilities.PerfCounterHelper.IncrementCounter("GreyListing Total Connections");
      }

      if (passed && greyListAllowEvent != null)
      {
        greyListAllowEvent(sessionID);
        if (mailman.IsEnterprise)
        {
          // Increment the Allowed Connections counter
          EvbeDex.ZallaLio.Utilities.PerfCounterHelper.IncrementCounter("GreyListing Allowed Connections");
        }
      }
      else if (!passed && greyListBlockEvent != null)
      {
        greyListBlockEvent(sessionID);
        if (mailman.IsEnterprise)
        {
          // Incremenet the Blocked Connections counter
          EvbeDex.ZallaLio.Utilities.PerfCounterHelper.IncrementCounter("GreyListing Blocked Connections");
        }
      }

      //Update recipient-domain Stats...
      string domainNameContainingAddress = StripDomain(recipientAddress);
      Domain domain = null;
      if (mailman.GetDomain(domainNameContainingAddress, out domain))
      {
        DomainStatType domainStatType = passed ? DomainStatType.GreyListing_Passed : DomainStatType.GreyListing_Blocked;
        UserStatType userStatType = passed ? UserStatType.GreyListing_Passed : UserStatType.GreyListing_Blocked;

        mailman.AddDomainStat(domain.name, domainStatType, 1);
        mailman.AddUserStat(recipientAddress, userStatType, 1);

        mailman.AddDomainStat(domain.name, DomainStatType.GreyListing_Total, 1);
        mailman.AddUserStat(recipientAddress, UserStatType.GreyListing_Total, 1);
      }
    }

    /// <summary>
    /// Starts the data phase: checks order and recipients, creates the spool header file and the
    /// message file, writes Return-Path and possibly a Received header, sends 354 and sets
    /// asyncDataMode. Later bytes go to WriteSocketDataToSpoolAsync until DATAAsyncComplete.
    /// Exceptions are only logged and leave data mode off.
    /// </summary>
    private void DATAAsync(string argsText)
    {
      try
      {
        if (argsText.Length > 0)
        {
          BadCommand("500 Syntax error. Syntax:{DATA}\r\n");
          return;
        }

        if (!commandValidator.MayHandleDATA)
        {
          BadCommand("503 Bad sequence of commands\r\n");
          return;
        }

        if (messageRecipients.Count == 0)
        {
          BadCommand("554 no valid recipients given\r\n");
          return;
        }

        string recipients = "";

        asyncSpoolFileName = mailman.GetUniqueSpoolFileName();

        string dataFolder = mailman.settings.PathSettings.spoolPath;
        // When spamCheckDeclude or useProcFolder is enabled the message goes to the proc folder as
        // .em_ and DATAAsyncComplete renames it to .eml, so a .eml name there appears only after
        // the transfer ends; otherwise SpoolManager picks the folder and .eml is used from the
        // start.
        if (mailman.settings.spamCheckDeclude.Enabled || mailman.settings.SpamCheckSettings.useProcFolder)
        {
          dataFolder = Path.Combine(dataFolder, "proc");
          if (!Directory.Exists(dataFolder))
            Directory.CreateDirectory(dataFolder);
        }
        else
        {
          dataFolder = spoolManager.NextPath;
        }

        string spoolFilePath = Path.Combine(dataFolder, asyncSpoolFileName);
        asyncSpoolHeaderFilePath = string.Format("{0}.hdr", spoolFilePath);

        if (mailman.settings.spamCheckDeclude.Enabled || mailman.settings.SpamCheckSettings.useProcFolder)
          asyncSpoolEmlFilePath = string.Format("{0}.em_", spoolFilePath);
        else
          asyncSpoolEmlFilePath = string.Format("{0}.eml", spoolFilePath);

        // Joins the stored addresses with commas, e.g. "a@x,b@y".
        foreach (string to in messageRecipients.Keys)
          recipients += (recipients.Length == 0 ? to : "," + to);

        try
        {
          // CreateNew fails if a file of that name exists; the error is answered with 500 and the
          // transfer never starts. The header holds a status word, the sender, the recipient list,
          // then tagged lines.
          using (Stream fs = new BufferedStream(new FileStream(asyncSpoolHeaderFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.Read)))
          using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
          {
            // The status word is eight characters, the same length as "Written " and "Failed  ",
            // so DATAAsyncComplete can overwrite it in place at offset 0 without disturbing the
            // lines after it.
            sw.WriteLine("Writing ");
            sw.WriteLine(reversePath);
            sw.WriteLine(recipients);

            if (isAuthenticated)
              sw.WriteLine("auth: {0}", authenticatedUsername);

            sw.WriteLine("cmdspc: {0}", cmdSpace ? "true" : "false");

            foreach (SpamCheckResult result in spamCheckResults)
              sw.WriteLine("spamcheck: {0}={1}", result.name, result.result);

            if (heloText.Length > 0)
              sw.WriteLine("helo: {0}", heloText);

            foreach (var recipient in messageRecipients.Values)
              sw.WriteLine("smarthost: {0}={1}", recipient.Address, recipient.SmartHostGuid);

            sw.WriteLine("containsLocalDeliveries: {0}", containsLocalDeliveries);
          }
        }
        catch (Exception exc)
        {
          LogException(exc);
          SendData("500 temporary server error");
          return;
        }

        #region connectedHostName

        // Reverse lookup of the client IP for the Received header; GetHostName yields
        // "UnknownHost" on failure.
        connectedHostName = GetHostName(connectedIP);

        #endregion

        string returnPath = string.Format("Return-Path: <{0}>\r\n", reversePath);

        // Fields in order: {4} HELO text, {0} reverse-lookup name, {1} client IP, {2} local host
        // name, then {3} the date on an indented second line.
        const string recievedTemplate = "Received: from {4} ({0} [{1}]) by {2} with SMTP;\r\n   {3}\r\n";

        string recieved = string.Format(recievedTemplate, connectedHostName, connectedIP, mailman.settings.GetHostName(clientSocket.LocalEndPoint), GetRFC822Date(), heloText);

        // Per-message scanner state: the first byte counts as the start of a line so that a
        // leading dot is recognized.
        asyncDataState = SmtpDataState.LineStart;
        asyncTotalBytesReceived = 0;
        asyncSessionFailed = false;
        asyncBw = new BinaryWriter(new BufferedStream(File.Open(asyncSpoolEmlFilePath, FileMode.Create, FileAccess.Write, FileShare.None)));
        asyncBw.Write(Encoding.Default.GetBytes(returnPath));

        // The Received header is left out only when appending is disabled and the sender is both
        // authenticated and local.
        if (mailman.settings.SMTPSettings.disableReceivedAppend == false
          || isAuthenticated == false
          || isSenderLocal == false)
        {
          asyncBw.Write(Encoding.Default.GetBytes(recieved));
        }
        SendData("354 Start mail input; end with <CRLF>.<CRLF>\r\n");

        asyncDataMode = true;
      }
      catch (Exception exc)
      {
        LogException(exc);
      }
    }

    private int asyncLastCommandTime;
    private int asyncTotalBytesReceived;
    private bool asyncSessionFailed = false;

    /// <summary>
    /// States of the end-of-data detector: LineStart after a line feed, FirstDot after a dot at
    /// line start, None anywhere else in a line.
    /// </summary>
    public enum SmtpDataState
    {
      None = 0,
      LineStart = 1,
      FirstDot = 2
    }

    private string asyncSpoolFileName = "";
    private string asyncSpoolHeaderFilePath = "";
    private string asyncSpoolEmlFilePath = "";

    /// <summary>
    /// True until the first empty line of the message, i.e. while headers are read; only then are
    /// Received lines counted.
    /// </summary>
    bool asyncProcessingHeader = true;
    private SmtpDataState asyncDataState = SmtpDataState.LineStart;
    /// <summary>
    /// First bytes, up to 11, of the current header line, collected for IsReceivedLine;
    /// asyncLinePartIndex is how many are filled.
    /// </summary>
    private byte[] asyncLinePartBytes = new byte[11];
    private int asyncLinePartIndex = 0;

    BinaryWriter asyncBw;

    /// <summary>
    /// Error reply set when the size limit is exceeded; DATAAsyncComplete prefers it over the
    /// errorText passed in.
    /// </summary>
    private string asyncErrorText = "";

    /// <summary>
    /// Ends the data phase: leaves data mode, closes the message file, replies, rewrites the header
    /// status, renames a .em_ file and calls ResetState. Success sends 250 and records stats;
    /// failure sends the stored error reply, if any.
    /// </summary>
    private void DATAAsyncComplete(bool success, string errorText)
    {
      try
      {
        asyncDataMode = false;

        if (asyncBw != null)
        {
          asyncBw.Flush();
          asyncBw.Close();

          asyncBw = null;
        }

        // success is false when asyncSessionFailed was set, e.g. after the size limit or hop
        // limit, and when EndAsyncProcessing closes a transfer in progress.
        if (success)
        {
          SendData("250 OK\r\n");

          #region notify data recieved

          messageReceived = true;

          if (messageReceivedEvent != null)
            messageReceivedEvent();

          #endregion

          #region update header file to completed

          try
          {
            using (Stream fs = new BufferedStream(new FileStream(asyncSpoolHeaderFilePath, FileMode.Open, FileAccess.Write, FileShare.Read)))
            using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
            {
              // Only the first eight characters are overwritten, replacing the placeholder written
              // in DATAAsync.
              sw.BaseStream.Seek(0, SeekOrigin.Begin);
              sw.WriteLine("Written ");
            }

            if (log != null)
              log.Add(string.Format("[{0}][{1}] Data transfer succeeded, writing mail to {2}", connectedIP, sessionID, asyncSpoolFileName + ".eml"), Logging.LogLevels.Detailed);

            ReportDataSent(asyncTotalBytesReceived);
          }
          catch (Exception exc)
          {
            LogException(exc);
          }
          finally
          {
            // The rename sits in finally, so it happens even if updating the header file failed.
            if (mailman.settings.spamCheckDeclude.Enabled || mailman.settings.SpamCheckSettings.useProcFolder)
            {
              if (File.Exists(asyncSpoolEmlFilePath))
              {
                File.Move(asyncSpoolEmlFilePath, asyncSpoolEmlFilePath.Replace(".em_", ".eml"));
              }
            }
          }
          #endregion
        }
        else
        {
          #region update header file to failed

          try
          {
            using (Stream fs = new BufferedStream(new FileStream(asyncSpoolHeaderFilePath, FileMode.Open, FileAccess.Write, FileShare.Read)))
            using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
            {
              sw.BaseStream.Seek(0, SeekOrigin.Begin);
              sw.WriteLine("Failed  ");
            }

            if (log != null)
              log.Add(string.Format("[{0}][{1}] data transfer failed. {2}", connectedIP, sessionID, errorText), Logging.LogLevels.Detailed);
          }
          catch (Exception exc)
          {
            LogException(exc);
          }
          finally
          {
            // Failed transfers are renamed too, so the header status, not the extension, separates
            // success from failure.
            if (mailman.settings.spamCheckDeclude.Enabled || mailman.settings.SpamCheckSettings.useProcFolder)
            {
              if (File.Exists(asyncSpoolEmlFilePath))
              {
                File.Move(asyncSpoolEmlFilePath, asyncSpoolEmlFilePath.Replace(".em_", ".eml"));
              }
            }
          }

          // The size-limit reply takes priority; if neither text is set, no reply is sent here.
          if (asyncErrorText.Length > 0)
            SendData(asyncErrorText + "\r\n");
          else if (errorText.Length > 0)
            SendData(errorText + "\r\n");

          #endregion
        }

        ResetState();
      }
      catch (Exception exc)
      {
        LogException(exc);
      }
    }


    /// <summary>
    /// Counts the message once per recipient, e.g. 2000 bytes to 3 recipients adds 6000, attributed
    /// to the authenticated user or else to a hosted sender; mail from remote unauthenticated
    /// senders is not counted. Errors are ignored.
    /// </summary>
    private void ReportDataSent(int messageSize)
    {
      try
      {
        // Increase Message Size by total recipient count
        int recipientCount = messageRecipients.Count;
        int totalMessageSize = messageSize * recipientCount;

        string senderIsLocal = string.Empty;

        // Report outbound bytes as "Sent" stat
        if (isAuthenticated && authenticatedUsername.Length > 0)
        {
          senderIsLocal = authenticatedUsername;
        }
        else if (mailman.IsLocalAddress(reversePath))
        {
          senderIsLocal = reversePath;
        }

        #region mailman.AddUserAndDomainStatInt
        if (senderIsLocal.Length > 0)
        {
          mailman.AddMessageDataSentStat(totalMessageSize);
          string domain = EvbeDex.Common.Parser.StripDomain(senderIsLocal);
          mailman.AddDomainStat(domain, DomainStatType.MessageDataSent, totalMessageSize);
          mailman.AddUserStat(senderIsLocal, UserStatType.MessageDataSent, totalMessageSize);
        }
        #endregion
      }
      catch { }
    }

    #region old data code

    private void DATA(string argsText)
    {
      #region pre-condition checks

      if (argsText.Length > 0)
      {
        BadCommand("500 Syntax error. Syntax:{DATA}\r\n");
        return;
      }

      if (!commandValidator.MayHandleDATA)
      {
        BadCommand("503 Bad sequence of commands\r\n");
        return;
      }

      if (messageRecipients.Count == 0)
      {
        BadCommand("554 no valid recipients given\r\n");
        return;
      }
      #endregion

      #region data setup

      string fileName, spoolFilePath, recievedTemplate, recieved;
      string returnPath, recipients = "";
      string spoolHeaderFilePath, spoolEmlFilePath;
      StreamWriter sw = null;

      fileName = mailman.GetUniqueSpoolFileName();

      string dataFolder = mailman.settings.PathSettings.spoolPath;
      if (mailman.settings.spamCheckDeclude.Enabled || mailman.settings.SpamCheckSettings.useProcFolder)
      {
        dataFolder = Path.Combine(dataFolder, "proc");
        if (!Directory.Exists(dataFolder))
          Directory.CreateDirectory(dataFolder);
      }
      else
      {
        dataFolder = spoolManager.NextPath;
      }

      spoolFilePath = Path.Combine(dataFolder, fileName);
      spoolHeaderFilePath = string.Format("{0}.hdr", spoolFilePath);

      if (mailman.settings.spamCheckDeclude.Enabled || mailman.settings.SpamCheckSettings.useProcFolder)
        spoolEmlFilePath = string.Format("{0}.em_", spoolFilePath);
      else
        spoolEmlFilePath = string.Format("{0}.eml", spoolFilePath);

      foreach (string to in messageRecipients.Keys)
        recipients += (recipients.Length == 0 ? to : "," + to);

      try
      {
        Stream fs = new BufferedStream(new FileStream(spoolHeaderFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.Read));
        sw = new StreamWriter(fs, Encoding.Default);
        sw.WriteLine("Writing ");
        sw.WriteLine(reversePath);
        sw.WriteLine(recipients);

        if (isAuthenticated)
          sw.WriteLine("auth: {0}", authenticatedUsername);

        sw.WriteLine("cmdspc: {0}", cmdSpace ? "true" : "false");

        foreach (SpamCheckResult result in spamCheckResults)
          sw.WriteLine("spamcheck: {0}={1}", result.name, result.result);

        if (heloText.Length > 0)
          sw.WriteLine("helo: {0}", heloText);
      }
      catch (Exception exc)
      {
        LogException(exc);
        SendData("500 temporary server error");
        return;
      }
      finally
      {
        if (sw != null)
          sw.Close();
      }

      #endregion

      #region connectedHostName

      connectedHostName = GetHostName(connectedIP);

      #endregion

      SendData("354 Start mail input; end with <CRLF>.<CRLF>\r\n");
      returnPath = string.Format("Return-Path: <{0}>\r\n", reversePath);
      recievedTemplate = "Received: from {0} [{1}] by {2} with SMTP;\r\n   {3}\r\n";
      recieved = string.Format(recievedTemplate, connectedHostName, connectedIP, mailman.settings.GetHostName(clientSocket.LocalEndPoint), GetRFC822Date());

      string errorText = "500 Error mail not terminated with '.'";

      if (WriteSocketDataToSpool(spoolEmlFilePath, returnPath, recieved, ref errorText))
      {
        SendData("250 OK\r\n");

        #region notify data recieved

        messageReceived = true;

        if (messageReceivedEvent != null)
          messageReceivedEvent();

        #endregion

        #region update header file to completed

        try
        {
          Stream fs = new BufferedStream(new FileStream(spoolHeaderFilePath, FileMode.Open, FileAccess.Write, FileShare.Read));
          sw = new StreamWriter(fs, Encoding.Default);
          sw.BaseStream.Seek(0, SeekOrigin.Begin);
          sw.WriteLine("Written ");

          if (log != null)
            log.Add(string.Format("[{0}][{1}] Data transfer succeeded, writing mail to {2}", connectedIP, sessionID, fileName + ".eml"), Logging.LogLevels.Detailed);
        }
        catch (Exception exc)
        {
          LogException(exc);
        }
        finally
        {
          if (sw != null)
            sw.Close();
          if (mailman.settings.spamCheckDeclude.Enabled || mailman.settings.SpamCheckSettings.useProcFolder)
          {
            if (File.Exists(spoolEmlFilePath))
            {
              File.Move(spoolEmlFilePath, spoolEmlFilePath.Replace(".em_", ".eml"));
            }
          }
        }
        #endregion
      }
      else
      {
        #region update header file to failed

        try
        {
          Stream fs = new BufferedStream(new FileStream(spoolHeaderFilePath, FileMode.Open, FileAccess.Write, FileShare.Read));
          sw = new StreamWriter(fs, Encoding.Default);
          sw.BaseStream.Seek(0, SeekOrigin.Begin);
          sw.WriteLine("Failed  ");

          if (log != null)
            log.Add(string.Format("[{0}][{1}] data transfer failed. {2}", connectedIP, sessionID, errorText), Logging.LogLevels.Detailed);
        }
        catch (Exception exc)
        {
          LogException(exc);
        }
        finally
        {
          if (sw != null)
            sw.Close();
          if (mailman.settings.spamCheckDeclude.Enabled || mailman.settings.SpamCheckSettings.useProcFolder)
          {
            if (File.Exists(spoolEmlFilePath))
            {
              File.Move(spoolEmlFilePath, spoolEmlFilePath.Replace(".em_", ".eml"));
            }
          }
        }

        SendData(errorText + "\r\n");

        #endregion
      }

      ResetState();
    }

    #endregion

    /// <summary>
    /// RSET with arguments gets a syntax error that is not counted as a bad command.
    /// </summary>
    private void RSET(string argsText)
    {
      if (argsText.Length > 0)
      {
        SendData("500 Syntax error. Syntax:{RSET}\r\n");
        return;
      }

      //Throttle the session if it is a harvesting connection trying to reset its
      //connection instead of sending data.
      if (!messageReceived && reversePath.Length > 0
        && mailman.settings.AccessManagers_EmailHarvesting.IsBlackListed(connectedIP)
        && !mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(connectedIP))
      {
        // A client that named a sender, never finished a message and is now blacklisted by the
        // harvesting manager is disconnected instead of reset, unless its IP is permanently
        // whitelisted.
        SendData("421 Too many bad commands, closing transmission channel\r\n");
        ReportTermination();
        quit = true;
        return;
      }

      ResetState();
      SendData("250 OK\r\n");
    }

    /// <summary>
    /// When VRFY is disabled the 252 reply still goes through BadCommand, so repeated VRFY counts
    /// toward the bad-command limit. Only arguments containing '@' are looked up.
    /// </summary>
    private void VRFY(string argsText)
    {
      if (!mailman.settings.SMTPSettings.smtpEnableVrfy)
      {
        BadCommand("252 Cannot VRFY user, but will accept message and attempt delivery\r\n");
        return;
      }

      string username = argsText.Trim();

      if (username.IndexOf('@') == -1)
      {
        BadCommand("553 User ambiguous\r\n");
        return;
      }

      if (mailman.IsMailbox(username))
        SendData(string.Format("250 <{0}>\r\n", username));
      else
        BadCommand(string.Format("551 <{0}> not a valid mailbox address\r\n", username));
    }

    /// <summary>
    /// Lists an alias's targets or a mailing list's subscribers as a multi-line reply where every
    /// line but the last uses "250-", e.g. three targets give 250-, 250-, 250. An empty list or
    /// unknown name is a 551 bad command.
    /// </summary>
    private void EXPN(string argsText)
    {
      if (!mailman.settings.SMTPSettings.smtpEnableExpn)
      {
        BadCommand("252 Cannot EXPN list\r\n");
        return;
      }

      string maillistName = argsText;
      Alias alias = null;
      MailingListManager mailingListManager = null;

      if (mailman.GetAlias(maillistName, out alias))
      {
        if (alias.AliasTargetList.Length > 0)
        {
          for (int j = 0; j < alias.AliasTargetList.Length; j++)
          {
            if (j == (alias.AliasTargetList.Length - 1))
              SendData(string.Format("250 <{0}>\r\n", alias.AliasTargetList[j]));
            else
              SendData(string.Format("250-<{0}>\r\n", alias.AliasTargetList[j]));
          }
        }
        else
        {
          BadCommand(string.Format("551 <{0}> not a valid list address\r\n", maillistName));
        }
      }
      else if (mailman.GetMailingListManager(maillistName, out mailingListManager))
      {
        var size = mailingListManager.GetSubscribers();
        if (size.Count > 0)
        {
          for (int j = 0; j < size.Count; j++)
          {
            if (j == (size.Count - 1))
              SendData(string.Format("250 <{0}>\r\n", size[j].EmailAddress));
            else
              SendData(string.Format("250-<{0}>\r\n", size[j].EmailAddress));
          }
        }
        else
        {
          BadCommand(string.Format("551 {0} not a valid list address\r\n", maillistName));
        }
      }
      else
      {
        BadCommand(string.Format("551 <{0}> not a valid list address\r\n", maillistName));
      }
    }

    private void HELP()
    {
      SendData("502 Command not implemented\r\n");
    }

    /// <summary>
    /// Each NOOP waits longer than the one before: 500 ms, then 1000 ms, then 1500 ms and so on,
    /// blocking this session's processing for that time.
    /// </summary>
    private void NOOP()
    {
      noopCount += 1;
      Thread.Sleep(500 * noopCount);
      SendData("250 OK\r\n");
    }

    /// <summary>
    /// Sends 221 and sets quit; the dispatcher ends the session after any QUIT command.
    /// </summary>
    private void QUIT(string argsText)
    {
      if (argsText.Length > 0)
      {
        SendData("500 Syntax error. Syntax:{QUIT}\r\n");
        return;
      }

      SendData("221 Service closing transmission channel\r\n");
      quit = true;
    }

    /// <summary>
    /// Supports LOGIN and CRAM-MD5. The extra lines of each exchange are read synchronously with
    /// ReadLineFromSocket and the idle timeout, outside the normal command dispatch. Success sets
    /// isAuthenticated and authenticatedUsername, updates the last-login time and points stats at
    /// the user.
    /// </summary>
    private void AUTH(string commandText)
    {
      string[] authBreakup = commandText.Split(' ');

      string usernameString = "";
      string passwordString = "";

      User user = null;

      switch (authBreakup[0].ToUpperInvariant())
      {
        case "LOGIN":
          if (mailman.settings.SMTPSettings.smtpNoAuthLogin)
          {
            BadCommand("504 Unrecognized authentication type.\r\n");
            return;
          }

          string usernameB64, passwordB64;
          // LOGIN may carry the user name as an initial response; otherwise a 334 challenge is
          // sent and the next line read. A null line is treated as a syntax error.
          if (authBreakup.Length > 1)
            usernameB64 = authBreakup[1].Trim();
          else
          {
            SendData("334 VXNlcm5hbWU6\r\n");
            ReadLineFromSocket(commandIdleTimeOut, out usernameB64);
          }

          if (usernameB64 != null)
          {
            usernameString = ConvertHelper.FromBase64(usernameB64);
            usernameString = usernameString.Trim();

            SendData("334 UGFzc3dvcmQ6\r\n");
            ReadLineFromSocket(commandIdleTimeOut, out passwordB64);

            if (passwordB64 != null)
            {
              passwordString = ConvertHelper.FromBase64(passwordB64);
              passwordString = passwordString.Trim();
            }
            else
            {
              BadCommand("500 Syntax error, command unrecognized\r\n");
              return;
            }
          }
          else
          {
            BadCommand("500 Syntax error, command unrecognized\r\n");
            return;
          }


          #region convert username if needed

          // User names may use '/' or '%' in place of '@', e.g. "user%domain" becomes
          // "user@domain"; a name with no '@' gets the domain bound to the local IP, if there is
          // one.
          usernameString = usernameString.Replace("/", "@").Replace("%", "@");

          if (usernameString.IndexOf("@") == -1)
          {
            Domain dom = mailman.GetDomainByIP(localIP);
            if (dom != null)
              usernameString = usernameString + "@" + dom.name;
          }

          #endregion

          #region do login attempt

          bool loginSucceeded = mailman.Login(usernameString, passwordString, out user);
          if (loginSucceeded || isAuthenticated)
          {
            // Valid credentials without outgoing SMTP permission are refused with 535, which is
            // not counted as a bad command.
            if (loginSucceeded && user != null && !user.HasAccessToService(UserServicePermissions.OutgoingSmtp))
            {
              SendData("535 Authentication failed\r\n");
              return;
            }

            SendData("235 Authentication successful\r\n");

            // an already authenticated session keeps its identity unless the new credentials are valid
            if (!loginSucceeded)
              return;

            isAuthenticated = true;
            mailman.LastLoginTimes.UpdateUser(usernameString);
            authenticatedUsername = usernameString;

            ReportNewConnection(authenticatedUsername); // Must be before SetStatsUser
            SetStatsUser(authenticatedUsername);

            if (log != null)
              log.Add(string.Format("[{0}][{1}] Authenticated as {2}", connectedIP, sessionID, usernameString), Logging.LogLevels.Detailed);
          }
          else
          {
            BadCommand("535 Authentication failed\r\n");
          }

          #endregion
          break;

        case "CRAM-MD5":

          // The challenge combines a hash code, the current tick count and the local host name
          // inside angle brackets, and is sent base64-encoded.
          string timeStampString = string.Format("<{0}.{1}@{2}>",
            passwordString.GetHashCode(),
            DateTime.Now.Ticks.ToString(),
            mailman.settings.GetHostName(clientSocket.LocalEndPoint));

          try
          {
            SendData(string.Format("334 {0}\r\n", ConvertHelper.ToBase64(timeStampString)));

            string receiveData;
            ReadLineFromSocket(commandIdleTimeOut, out receiveData);
            receiveData = ConvertHelper.FromBase64(receiveData);

            // The decoded reply must be exactly a user name and a digest separated by one space;
            // anything else fails.
            string[] responseStrs = receiveData.Split(' ');
            if (responseStrs.Length != 2)
            {
              BadCommand("535 Authentication failed\r\n");
              return;
            }

            usernameString = responseStrs[0].Trim();

            #region convert username if needed

            usernameString = usernameString.Replace("/", "@").Replace("%", "@");

            if (usernameString.IndexOf("@") == -1)
            {
              Domain dom = mailman.GetDomainByIP(localIP);
              if (dom != null)
                usernameString = usernameString + "@" + dom.name;
            }

            #endregion

            if (!mailman.GetUser(usernameString, out user))
            {
              BadCommand("535 Authentication failed\r\n");
              return;
            }

            if (!CramMD5Validation(user, timeStampString, responseStrs[1]))
            {
              if (isAuthenticated)
              {
                // an already authenticated session keeps its identity unless the new credentials are valid
                SendData("235 Authentication successful\r\n");
                return;
              }

              BadCommand("535 Authentication failed\r\n");
              return;
            }

            if (!user.HasAccessToService(UserServicePermissions.OutgoingSmtp))
            {
              SendData("535 Authentication failed\r\n");
              return;
            }

            #region connection succeeded, cleanup

            SendData("235 Authentication successful\r\n");

            mailman.LastLoginTimes.UpdateUser(usernameString);
            isAuthenticated = true;
            authenticatedUsername = usernameString;

            ReportNewConnection(authenticatedUsername); // Must be before SetStatsUser
            SetStatsUser(authenticatedUsername);

            if (log != null)
              log.Add(string.Format("[{0}][{1}] Authenticated as {2}", connectedIP, sessionID, usernameString), Logging.LogLevels.Detailed);

            #endregion
          }
          catch (Exception exc)
          {
            LogException(exc);
            BadCommand("535 Authentication failed\r\n");
          }
          break;

        default:
          BadCommand("504 Unrecognized authentication type.\r\n");
          break;
      }
    }

    /// <summary>
    /// Guards ReportNewConnection so the new-connection stat is added once per session, whichever
    /// of MAIL or AUTH reports first.
    /// </summary>
    private bool newDomainAndUserConnectionReported = false;
    private void ReportNewConnection(string userName)
    {
      try
      {
        if (newDomainAndUserConnectionReported)
          return;

        //Report stats on the DOMAIN
        newDomainAndUserConnectionReported = true;
        string domainName = EvbeDex.Common.Parser.StripDomain(userName);
        mailman.AddDomainStat(domainName, DomainStatType.SmtpIn_NewConnections, 1);
        mailman.AddUserStat(userName, UserStatType.SmtpIn_NewConnections, 1);
      }
      catch { }
    }

    /// <summary>
    /// Computes HMAC-MD5 of the challenge keyed with the stored password, formats it as lowercase
    /// hex without dashes and compares it with the client's digest as an exact string, so an
    /// uppercase digest does not match.
    /// </summary>
    private bool CramMD5Validation(User user, string digest, string md5Hash)
    {
      HMACMD5 hmac = new HMACMD5(Encoding.Default.GetBytes(user.Password));
      byte[] digestBytes = Encoding.Default.GetBytes(digest);
      byte[] result = hmac.ComputeHash(digestBytes);

      string hashString = BitConverter.ToString(result).Replace("-", "").ToLowerInvariant();

      return hashString == md5Hash;
    }

    /// <summary>
    /// Every reply that counts against the client passes through here. When the count reaches the
    /// configured maximum the original reply is replaced by 421 and quit is set; e.g. with a
    /// maximum of 5, the fifth bad command gets 421.
    /// </summary>
    private void BadCommand(string OriginalError)
    {
      badCommandCount++;
      badCommandStat.UpdateStat(1);

      #region IsEnterprise

      if (mailman.IsEnterprise)
        EvbeDex.ZallaLio.Utilities.PerfCounterHelper.IncrementCounter("SMTP In Bad Commands");

      #endregion

      if (badCommandCount >= mailman.settings.SMTPSettings.smtpMaxBadCommands)
      {
        if (log != null)
          log.Add(string.Format("[{0}][{1}] Closing transmission channel: too many bad commands", connectedIP, sessionID), Logging.LogLevels.Detailed);

        SendData("421 Too many bad commands, closing transmission channel\r\n");
        ReportTermination();
        quit = true;
      }
      else
      {
        SendData(OriginalError);
      }
    }

    /// <summary>
    /// Clears the mail transaction (recipients, sender, command order, cmdspc) but keeps HELO as
    /// done and leaves authentication untouched, so the client can start a new MAIL without
    /// greeting again.
    /// </summary>
    private void ResetState()
    {
      asyncDataMode = false;

      messageRecipients.Clear();
      reversePath = "";

      commandValidator.Reset();

      commandValidator.HeloOK = true;

      cmdSpace = false;
    }

    /// <summary>
    /// Builds the Received date from GetEnglishDate plus a signed offset, e.g. a UTC offset of
    /// +2:00 gives "+0200" and -5:00 gives "-0500".
    /// </summary>
    private string GetRFC822Date()
    {
      TimeSpan offsetToUTC = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
      string offsetStr = string.Format("{0:d2}{1:d2}", offsetToUTC.Hours, Math.Abs(offsetToUTC.Minutes));

      if (!offsetStr.StartsWith("-"))
        offsetStr = "+" + offsetStr;

      return GetEnglishDate(DateTime.Now) + " " + offsetStr;
    }

    /// <summary>
    /// Fixed English names independent of the current culture; the fallback return is never reached
    /// for a valid DayOfWeek.
    /// </summary>
    private string GetEnglishDay(DateTime date)
    {
      switch (date.DayOfWeek)
      {
        case DayOfWeek.Monday:
          return "Mon";

        case DayOfWeek.Tuesday:
          return "Tue";

        case DayOfWeek.Wednesday:
          return "Wed";

        case DayOfWeek.Thursday:
          return "Thu";

        case DayOfWeek.Friday:
          return "Fri";

        case DayOfWeek.Saturday:
          return "Sat";

        case DayOfWeek.Sunday:
          return "Sun";
      }

      return "Mon";
    }

    private string GetEnglishMonth(DateTime date)
    {
      switch (date.Month)
      {
        case 1:
          return "Jan";

        case 2:
          return "Feb";

        case 3:
          return "Mar";

        case 4:
          return "Apr";

        case 5:
          return "May";

        case 6:
          return "Jun";

        case 7:
          return "Jul";

        case 8:
          return "Aug";

        case 9:
          return "Sep";

        case 10:
          return "Oct";

        case 11:
          return "Nov";

        case 12:
          return "Dec";
      }

      return "Jan";
    }

    /// <summary>
    /// Short day, day of month without padding, short month, then year and 24-hour time formatted
    /// with the invariant culture.
    /// </summary>
    public string GetEnglishDate(DateTime date)
    {
      return string.Format("{0}, {1} {2} {3}",
                            GetEnglishDay(date),
                            date.Day,
                            GetEnglishMonth(date),
                            date.ToString(@"yyyy HH\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Consumes one data-phase chunk and returns true when the message is complete or must stop: on
    /// the lone-dot line, on too many hops or on an exception. Bytes go to the message file line by
    /// line; after a size overflow they are still scanned but not written, so the client can finish
    /// and then receive the 552.
    /// </summary>
    private bool WriteSocketDataToSpoolAsync(byte[] buffer, ref string errorText)
    {
      try
      {
        int count = buffer.Length;

        long maximumMessageSize = mailman.settings.DeliverySettings.maxMessageSizeInBytes;
        int maximumHopCount = mailman.settings.SMTPSettings.smtpMaxHopCount;

        bool allDataRecieved = false;

        ReportBandwidth(count);

        asyncTotalBytesReceived += count;

        // Limits of 1024 bytes or less are ignored. Example: with a 10485760-byte limit, the chunk
        // that brings the total to 10485761 fails the session; ReportTermination runs once because
        // asyncSessionFailed then stays true.
        if (!asyncSessionFailed && maximumMessageSize > 1024 && asyncTotalBytesReceived > maximumMessageSize)
        {
          asyncErrorText = string.Format("552 Message size exceeds maximum allowed size of {0}. Closing transmission channel.", mailman.settings.DeliverySettings.maxMessageSizeInBytes);
          asyncSessionFailed = true;
          ReportTermination();
        }

        // hopCount is updated during the scan below, so too many Received lines found in one chunk
        // are acted on at the start of the next chunk.
        if (!asyncSessionFailed && hopCount > maximumHopCount)
        {
          errorText = string.Format("554 Maximum hop count exceeded. Possible loop.", mailman.settings.DeliverySettings.maxMessageSizeInBytes);
          asyncSessionFailed = true;
          quit = true;
          ReportTermination();
          return true;
        }

        int readStart = 0;

        int j;
        for (j = 0; j < count; j++)
        {
          switch (buffer[j])
          {
            // A dot at line start enters FirstDot; a second dot right after it is dot-stuffing,
            // and advancing readStart drops the first dot from what is written, when the line does
            // not begin at offset 0 of this chunk.
            case 46: // .

              if (asyncDataState == SmtpDataState.FirstDot)
              {
                if (readStart > 0)
                {
                  readStart += 1;
                }

                asyncDataState = SmtpDataState.None;
              }
              else if (asyncDataState == SmtpDataState.LineStart)
              {
                asyncDataState = SmtpDataState.FirstDot;
              }
              else
              {
                asyncDataState = SmtpDataState.None;
              }

              break;

            // CR keeps FirstDot so that dot, CR, LF can be recognized; elsewhere it leaves
            // LineStart.
            case 13: // \r
              if (asyncDataState != SmtpDataState.FirstDot)
              {
                asyncDataState = SmtpDataState.None;
              }
              break;

            case 10: // \n
              // LF in FirstDot means the line was only a dot: the message is complete and that
              // line is not written.
              if (asyncDataState == SmtpDataState.FirstDot)
              {
                allDataRecieved = true;
              }
              else
              {
                ASCIIEncoding.ASCII.GetString(buffer, readStart, j - readStart + 1);

                // Each completed line is written from readStart through its LF, unless the session
                // has already failed.
                if (!asyncSessionFailed)
                  asyncBw.Write(buffer, readStart, j - readStart + 1);

                asyncDataState = SmtpDataState.LineStart;
                readStart = j + 1;

                // A header line with more than 8 collected bytes is tested as a Received line; a
                // line with none, the empty line after the headers, ends header tracking.
                if (asyncProcessingHeader)
                {
                  if (asyncLinePartIndex > 8)
                  {
                    if (IsReceivedLine(asyncLinePartBytes))
                    {
                      hopCount += 1;
                    }
                  }
                  else if (asyncLinePartIndex == 0)
                  {
                    asyncProcessingHeader = false;
                  }
                  asyncLinePartIndex = 0;
                }
              }
              break;

            case 0: // Insecure... mask out null

              // The replacement is made in the buffer before the line containing it is written.
              buffer[j] = 63;
              break;

            default:
              asyncDataState = SmtpDataState.None;

              // Only the first 11 ordinary bytes of a header line are kept; dots, CR and LF are
              // not collected.
              if (asyncProcessingHeader)
              {
                if (asyncLinePartIndex < 11)
                {
                  asyncLinePartBytes[asyncLinePartIndex] = buffer[j];
                  asyncLinePartIndex += 1;
                }
              }
              break;
          }

          if (allDataRecieved)
            break;
        }

        // The unfinished end of a line is written now and the next chunk continues it from offset
        // 0; nothing is written here while the state is FirstDot.
        if (!asyncSessionFailed && readStart < count && asyncDataState != SmtpDataState.FirstDot)
          asyncBw.Write(buffer, readStart, count - readStart);

        return allDataRecieved;
      }
      catch (Exception exc)
      {
        LogException(exc);
        errorText = "550 unknown error occurred during data transfer. closing transmission channel.";
        quit = true;
        asyncSessionFailed = true;
        ReportTermination();
        return true;
      }
    }

    private bool WriteSocketDataToSpool(string filePath, string returnPath, string recieved, ref string errorText)
    {
      SmtpDataState dataState = SmtpDataState.LineStart;
      byte[] buffer;
      int received;
      int totalBytesReceived = 0;
      long maximumMessageSize = mailman.settings.DeliverySettings.maxMessageSizeInBytes;
      int maximumHopCount = mailman.settings.SMTPSettings.smtpMaxHopCount;
      bool allDataRecieved = false;
      bool sessionFailed = false;

      int lineStartIndex = 0;
      byte[] lineStartBytes = new byte[11];

      bool processingHeader = true;

      Stream fs = null;
      BinaryWriter bw = null;
      hopCount = 0;

      try
      {
        fs = new BufferedStream(File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None));
        bw = new BinaryWriter(fs);

        bw.Write(Encoding.Default.GetBytes(returnPath));

        if (mailman.settings.SMTPSettings.disableReceivedAppend == false
          || isAuthenticated == false
          || isSenderLocal == false)
        {
          bw.Write(Encoding.Default.GetBytes(recieved));
        }

        int lastRecieveTime = Environment.TickCount;


        while (!allDataRecieved)
        {
          if (clientSocket.Available > 0)
          {
            lastRecieveTime = Environment.TickCount;
            buffer = new byte[clientSocket.Available];
            received = clientSocket.Receive(buffer);

            ReportBandwidth(received);

            totalBytesReceived += received;

            if (maximumMessageSize > 1024 && totalBytesReceived > maximumMessageSize)
            {
              SendData(string.Format("552 Message size exceeds maximum allowed size of {0}. Closing transmission channel.", mailman.settings.DeliverySettings.maxMessageSizeInBytes));
              quit = true;
              ReportTermination();

              return false;
            }
            if (!sessionFailed && hopCount > maximumHopCount)
            {
              errorText = string.Format("554 Maximum hop count exceeded. Possible loop.", mailman.settings.DeliverySettings.maxMessageSizeInBytes);
              sessionFailed = true;
            }

            int readStart = 0;

            int j;
            for (j = 0; j < received; j++)
            {
              switch (buffer[j])
              {
                case 46: // .

                  if (dataState == SmtpDataState.FirstDot)
                  {
                    if (readStart > 0)
                    {
                      readStart += 1;
                    }

                    dataState = SmtpDataState.None;
                  }
                  else if (dataState == SmtpDataState.LineStart)
                  {
                    dataState = SmtpDataState.FirstDot;
                  }
                  else
                  {
                    dataState = SmtpDataState.None;
                  }

                  break;

                case 13: // \r
                  if (dataState != SmtpDataState.FirstDot)
                  {
                    dataState = SmtpDataState.None;
                  }
                  break;

                case 10: // \n
                  if (dataState == SmtpDataState.FirstDot)
                  {
                    allDataRecieved = true;
                  }
                  else
                  {
                    Encoding.ASCII.GetString(buffer, readStart, j - readStart + 1);

                    if (!sessionFailed)
                      bw.Write(buffer, readStart, j - readStart + 1);

                    dataState = SmtpDataState.LineStart;
                    readStart = j + 1;

                    if (processingHeader)
                    {
                      if (lineStartIndex > 8)
                      {
                        if (IsReceivedLine(lineStartBytes))
                        {
                          hopCount += 1;
                        }
                      }
                      else if (lineStartIndex == 0)
                      {
                        processingHeader = false;
                      }
                      lineStartIndex = 0;
                    }
                  }
                  break;

                case 0: // Insecure... mask out null

                  buffer[j] = 63;
                  break;

                default:
                  dataState = SmtpDataState.None;

                  if (processingHeader)
                  {
                    if (lineStartIndex < 11)
                    {
                      lineStartBytes[lineStartIndex] = buffer[j];
                      lineStartIndex += 1;
                    }
                  }
                  break;
              }

              if (allDataRecieved)
                break;
            }

            if (!sessionFailed && readStart < received && dataState != SmtpDataState.FirstDot)
              bw.Write(buffer, readStart, received - readStart);

            if (allDataRecieved)
              break;
          }
          else
          {
            if (Environment.TickCount > (lastRecieveTime + commandIdleTimeOut))
            {
              errorText = "421 Command timeout. closing transmission channel.";
              ReportTermination();
              sessionFailed = true;
              quit = true;
              break;
            }
            else if (sessionTimeOutEnabled && Environment.TickCount > (startTickCount + sessionTimeOut))
            {
              errorText = "421 Session timeout, closing transmission channel\r\n";
              ReportTermination();
              sessionFailed = true;
              quit = true;
              break;
            }
            Thread.Sleep(30);
          }
        }
      }
      catch (Exception exc)
      {
        LogException(exc);
        errorText = "550 unknown error occurred during data transfer. closing transmission channel.";
        ReportTermination();
        quit = true;
        sessionFailed = true;
      }
      finally
      {
        if (bw != null)
        {
          bw.Flush();
          bw.Close();
        }
        else if (fs != null)
        {
          fs.Flush();
          fs.Close();
        }
      }

      return !sessionFailed;
    }

    private bool IsIDLine(byte[] lineStartBytes)
    {
      if (lineStartBytes.Length < 11)
        return false;

      if (lineStartBytes[0] != 77 && lineStartBytes[0] != 109)
        return false;
      if (lineStartBytes[1] != 69 && lineStartBytes[1] != 101)
        return false;
      if (lineStartBytes[2] != 83 && lineStartBytes[2] != 115)
        return false;
      if (lineStartBytes[3] != 83 && lineStartBytes[3] != 115)
        return false;
      if (lineStartBytes[4] != 65 && lineStartBytes[4] != 97)
        return false;
      if (lineStartBytes[5] != 71 && lineStartBytes[5] != 103)
        return false;
      if (lineStartBytes[6] != 69 && lineStartBytes[6] != 101)
        return false;
      if (lineStartBytes[7] != 45)
        return false;
      if (lineStartBytes[6] != 73 && lineStartBytes[6] != 105)
        return false;
      if (lineStartBytes[7] != 68 && lineStartBytes[7] != 100)
        return false;
      if (lineStartBytes[8] != ':')
        return false;

      return true;
    }

    /// <summary>
    /// Tests the first nine collected bytes against fixed letters, each accepted in two cases,
    /// followed by a colon; the array must be at least 11 bytes long.
    /// </summary>
    private bool IsReceivedLine(byte[] lineStartBytes)
    {
      if (lineStartBytes.Length < 11)
        return false;

      if (lineStartBytes[0] != 82 && lineStartBytes[0] != 114)
        return false;
      if (lineStartBytes[1] != 69 && lineStartBytes[1] != 101)
        return false;
      if (lineStartBytes[2] != 67 && lineStartBytes[2] != 99)
        return false;
      if (lineStartBytes[3] != 69 && lineStartBytes[3] != 101)
        return false;
      if (lineStartBytes[4] != 73 && lineStartBytes[4] != 105)
        return false;
      if (lineStartBytes[5] != 86 && lineStartBytes[5] != 118)
        return false;
      if (lineStartBytes[6] != 69 && lineStartBytes[6] != 101)
        return false;
      if (lineStartBytes[7] != 68 && lineStartBytes[7] != 100)
        return false;
      if (lineStartBytes[8] != ':')
        return false;

      return true;
    }

    /// <summary>
    /// Wraps the bytes and returns the new stream built by the Stream overload; the wrapper is
    /// disposed once that copy is made.
    /// </summary>
    public MemoryStream DoPeriodHandling(byte[] data, bool bAdd)
    {
      using(MemoryStream ms = new MemoryStream(data))
      {
        return DoPeriodHandling(ms, bAdd);
      }
    }

    /// <summary>
    /// Rewrites a stream line by line, ending every line with CRLF; with bAdd a leading dot is
    /// doubled, without it one leading dot is removed, e.g. "..x" becomes ".x". The reader closes
    /// the input stream, and the result is returned at position 0.
    /// </summary>
    public MemoryStream DoPeriodHandling(Stream stream, bool bAdd)
    {
      MemoryStream memStream = new MemoryStream();
      byte[] buffer = null;
      var sr = new StreamReader(stream);
      stream.Position = 0;

      var buf = sr.ReadLine();
      while (buf != null)
      {
        #region period handling

        if (buf.StartsWith("."))
        {
          if (buf == ".\r\n") //this indicates the End with <CRLF>.<CRLF>
            buf = "";
          else
            buf = bAdd ? "." + buf : buf.Substring(1);
        }

        #endregion

        buffer = Encoding.Default.GetBytes(buf + "\r\n");
        memStream.Write(buffer, 0, buffer.Length);

        buf = sr.ReadLine();
      }

      sr.Close();
      memStream.Position = 0;
      return memStream;
    }

    /// <summary>
    /// Removes the command word by length from the trimmed input, e.g. " MAIL FROM:&lt;a&gt; " with
    /// "MAIL" gives "FROM:&lt;a&gt;"; input shorter than the command is returned trimmed.
    /// </summary>
    public string GetArgsText(string input, string commandTextToRemove)
    {
      string workingText = input.Trim();
      if (workingText.Length >= commandTextToRemove.Length)
        workingText = workingText.Substring(commandTextToRemove.Length).Trim();

      return workingText;
    }

    /// <summary>
    /// A lookup that returns the IP itself, or throws, yields "UnknownHost".
    /// </summary>
    public string GetHostName(string ipStr)
    {
      try
      {
        string name = EvbeDex.DNS.PTRLookup.ReverseLookup(ipStr);
        if (name == ipStr)
          return "UnknownHost";

        return name;
      }
      catch (Exception)
      {
        return "UnknownHost";
      }
    }

    /// <summary>
    /// Takes the text between the first '&lt;' and the first '&gt;' when both exist, else the whole
    /// trimmed text, removes trailing dots and lowercases it, e.g. "&lt;User@Host.&gt;" gives
    /// "user@host". On an exception the value reached so far is returned.
    /// </summary>
    public string ParseEmailFromPath(string path)
    {
      string email = "";
      try
      {
        if (path.IndexOf('<') != -1 && path.IndexOf('>') != -1)
        {
          int left = path.IndexOf('<');
          int right = path.IndexOf('>');

          email = path.Substring(left + 1, right - (left + 1)).Trim();
        }
        else
        {
          email = path.Trim();
        }

        while (email.EndsWith("."))
        {
          email = email.Substring(0, email.Length - 1);
        }
      }
      catch { }

      return email.ToLowerInvariant();
    }

    /// <summary>
    /// Every reply passes through here, so each one raises serverResponseEvent and is logged with
    /// its CRLFs shown as spaces.
    /// </summary>
    private void SendData(string dataStr)
    {
      base.SendData(dataStr);

      #region invoke response event

      if (serverResponseEvent != null)
        serverResponseEvent(SessionID, dataStr);
      #endregion

      #region log

      if (log != null)
        log.Add(string.Format("[{0}][{1}] rsp: {2}", connectedIP, sessionID, dataStr.Replace("\r\n", " ")), Logging.LogLevels.Detailed);
      #endregion
    }

    /// <summary>
    /// Returns the text after the last '@', or the whole string when there is none, e.g. "a@b@c"
    /// gives "c".
    /// </summary>
    public string StripDomain(string email)
    {
      int pos = email.LastIndexOf('@');
      if (pos != -1)
        return email.Substring(pos + 1);

      return email;
    }

    private void LogException(Exception ex)
    {
      if (log != null)
        log.Add(string.Format("[{0}][{1}] Exception: {2}\r\n{3}", connectedIP, sessionID, ex.Message, ex.StackTrace), Logging.LogLevels.Exception);
    }

    /// <summary>
    /// A setting of 0 or less disables the limit. The counter is incremented before the comparison,
    /// so with a limit of 3 the fourth rejected recipient in a row returns true.
    /// </summary>
    private bool CountBadConsecutiveRecipient_HasExceededLimit()
    {
      if (mailman.settings.SMTPSettings.MaxBadConsecutiveRecipients <= 0)
        return false;

      return (++_MaxBadConsecutiveRecipients) > mailman.settings.SMTPSettings.MaxBadConsecutiveRecipients;
    }
    private void ResetBadConsecutiveRecepientCount()
    {
      _MaxBadConsecutiveRecipients = 0;
    }
    private void SignalEndSession_MaxBadRecipients()
    {
      // A session ended for bad recipients counts once against its sender (temporary sender
      // blocking); commands the client sent on before the end come here again.
      if (!quit && !string.IsNullOrEmpty(reversePath))
        mailman.settings.AccessManagers_Sender.IsBlackListed(reversePath.ToLowerInvariant());
      // Sent after the recipient's own 550, so the client gets two replies for that RCPT before
      // the session ends.
      SendData("550 Too many bad consecutive recipients.\r\n");
      ReportTermination();
      quit = true;
    }
  }
}

/*
 * Delivers a spooled message to its remote recipients and reports results per recipient. Send
 * sorts recipients into three groups: those refused because they forward to a blacklisted domain,
 * those needing a custom header or a domain-routing target, and the rest. The rest go out together
 * in one MessageDelivery session, while each recipient in the second group gets its own session.
 * Each group's results are raised through remoteDeliveryResultsEvent as a separate event, and the
 * outbound IP binding is worked out once, in the constructor.
 */
using System;
using System.Collections;

using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.SPF;
using EvbeDex.ZallaLio.Utilities;

namespace EvbeDex.ZallaLio.RelayServer
{
  public class RemoteDeliverySession2
  {
    #region Privates
    private SpoolMessage spoolMessage = null;
    private MessageDelivery messageSender = null;
    private ArrayList successList = new ArrayList();
    private ArrayList rejectionList = new ArrayList();
    private ArrayList failureList = new ArrayList();
    /// <summary>
    /// One list reused for every results event; it is cleared and refilled before each of the up to
    /// three events Send raises.
    /// </summary>
    private ArrayList resultList = new ArrayList();
    private Log log = null;
    private Mailman mailman = null;
    private string outboundIpBinding = "";
    /// <summary>
    /// Set once the binding has been computed, so an empty result is cached too rather than worked
    /// out again.
    /// </summary>
    private bool outBoundIpBindingLoaded = false;
    #endregion Privates
    #region Events
    public event RemoteDeliveryResultsDelegate remoteDeliveryResultsEvent;
    public event ForwardProhibitedDelegate forwardProhibitedEvent;
    #endregion Events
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
        if (mailman == null)
          mailman = Mailman.Get();

        return mailman;
      }
    }
    /// <summary>
    /// The IP address we will use to bind the outbound connection to, "" if we don't have to bind to any specific one
    /// </summary>
    public string OutboundIpBinding
    {
      get { if (!outBoundIpBindingLoaded) { outboundIpBinding = GetOutboundIPBinding(); outBoundIpBindingLoaded = true; } return outboundIpBinding; }
    }
    #endregion Properties
    #region Constructors
    public RemoteDeliverySession2(SpoolMessage spoolMessage, string dns1, string dns2)
    {
      // spoolMessage must be stored before OutboundIpBinding is read below, because the
      // ForeignDomainIP option reads its return path.
      this.spoolMessage = spoolMessage;

      messageSender = new MessageDelivery();
      messageSender.logEvent += new LogDelegate(messageSender_logEvent);
      messageSender.SetLocalIpBinding(OutboundIpBinding);
    }
    #endregion Constructors

    #region Private Methods
    private string GetOutboundIPBinding()
    {
      switch (Mailman.settings.outboundDeliveryBinding)
      {
        case OutboundDeliveryBindingOption.SpecifiedIP:
          // The mailman field is read directly, since the Mailman property in the switch above has
          // already filled it.
          return mailman.settings.DefaultOutboundDeliveryBinding.Trim();
        case OutboundDeliveryBindingOption.ForeignDomainIP:
          try {
            string returnPathDomain = StripDomain(spoolMessage.HeaderFile.ReturnPath);
            if (returnPathDomain.Length == 0)
              return "";
            else {
              Domain domain;
              if (Mailman.GetDomain(returnPathDomain, out domain))
                return domain.settings.serverIP.Trim();
              else
                return "";
            }
          }
          catch {
            return "";
          }
        default:
          return "";
      }
    }
    private void messageSender_logEvent(string logLine)
    {
      if (log != null)
        log.Add(string.Format("[{0}] {1}", spoolMessage.ID, logLine), LogLevels.debug);
    }
    private string StripDomain(string email)
    {
      int index = email.LastIndexOf('@');
      if (index != -1)
        return email.Substring(index + 1);
      else
        return email;
    }
    #endregion Private Methods

    #region Public Methods
    public void Send()
    {
      // Logging and the performance counter have their own try, so a failure there cannot stop
      // delivery.
      try
      {
        // Just logging
        if (log != null)
        {
          log.Add(string.Format("[{1}] Sending remote mail for {0}", spoolMessage.HeaderFile.ReturnPath, spoolMessage.ID), LogLevels.info);
        }

        PerfCounterHelper.IncrementCounter("Messages delivered externally / sec");
      }
      catch { }

      ArrayList sendingList = new ArrayList();
      ArrayList customHeaderList = new ArrayList();
      ArrayList forwardBlockedList = new ArrayList();

      string newTarget = "";
      RemoteRecipient remoteRecipient;
      bool hasCustomHeader = false;

      string returnPath = spoolMessage.HeaderFile.ReturnPath;
      string domainName = StripDomain(returnPath);

      // Stays false when the return-path domain is not hosted here or the lookup throws, so the
      // forward blacklist then applies.
      bool returnPathAllowsRelaysToForwardBlackListed = false;

      try
      {
        Domain domain = null;
        if (Mailman.GetDomain(StripDomain(returnPath), out domain))
        {
          returnPathAllowsRelaysToForwardBlackListed = domain.settings.bypassForwardBlackList;
        }
      }
      catch
      {
      }

      //
      // Break the recipients up into two lists, one for normal sends and another for recipients
      //	that need custom headers and then send each list.
      //
      for (int i = 0; i < spoolMessage.RemoteRecipients.Count; i++)
      {
        remoteRecipient = (RemoteRecipient)spoolMessage.RemoteRecipients[i];
        hasCustomHeader = false;

        // Check if the recipient is set to a forward domain that is currently blacklisted
        //  for forwarding
        //    First condition: Check if the from address is NOT related to or hosted by the ZallaLio installation
        //    Second condition: Check if the from is related to a domain that has flagged NOT to deliver to forward
        //      blacklisted domains
        if (!returnPathAllowsRelaysToForwardBlackListed &&
          remoteRecipient.irs.isForward &&
          mailman.settings.forwardBlackList.IsBlackListed(remoteRecipient.DomainName))
        {
          // A refused recipient gets a finished, failed 550 result here and is never sent; it is
          // reported in the last results event.
          Recipient delMe = new Recipient(remoteRecipient.RecipientAddress, remoteRecipient.irs.fwdDomain, remoteRecipient.irs.isForward);

          // 550 MUST NOT accept this message
          delMe.result.errorCode = 550;
          delMe.result.finished = true;
          delMe.result.succeeded = false;
          // Gives, for example, "Forwarding to example.net is not allowed"; the message ID appears
          // only in the log line below.
          delMe.result.errorText = string.Format("Forwarding to {1} is not allowed", spoolMessage.ID, remoteRecipient.DomainName);
          forwardBlockedList.Add(delMe);

          if (log != null)
            log.Add(string.Format("[{0}] {1}", spoolMessage.ID, delMe.result.errorText), LogLevels.info);

          // Trigger callback event to notify user of unperformed forwarding
          if (forwardProhibitedEvent != null)
            forwardProhibitedEvent(remoteRecipient.irs.fwdDomain, remoteRecipient.RecipientAddress);
        }
        else
        {
          // Check if there is a custom header
          if (remoteRecipient.customHeader != null)
            hasCustomHeader = true;

          // Check for any domain routing
          if (Mailman.settings.domainForwarding.GetTargetAddress(remoteRecipient.DomainName, out newTarget))
          {
            // A routed domain moves the recipient into the per-recipient group, because its target
            // server is applied by setting the shared sender's gateway for that one session.
            remoteRecipient.targetServer = newTarget;
            hasCustomHeader = true;
          }

          if (hasCustomHeader)
            customHeaderList.Add(new Recipient(remoteRecipient.RecipientAddress, remoteRecipient.irs.fwdDomain, remoteRecipient.irs.isForward));
          else
            sendingList.Add(new Recipient(remoteRecipient.RecipientAddress, remoteRecipient.irs.fwdDomain, remoteRecipient.irs.isForward));
        }
      }

      //
      // Send mail the ones that don't need a custom header in one sending session
      //
      if (sendingList.Count > 0)
      {
        // The bulk session runs before the per-recipient loop, so it is sent before any
        // CustomHeaderText is set in this call. The gateway set here is replaced inside that loop.
        try
        {
          if (Mailman.settings.relayToGatewayOnRetry >= 0 && Mailman.settings.relayGateway.Trim().Length > 0)
            messageSender.SetGatewayAddress(Mailman.settings.relayGateway.Trim());

          // Results are read back from each Recipient in the finally block, which runs even when
          // SendFile throws, so every bulk recipient is reported.
          messageSender.SendFile(spoolMessage.HeaderFile.ReturnPath, sendingList, spoolMessage.MessageFilePath, (int)spoolMessage.Size);
        }
        catch (Exception ex)
        {
          if (log != null)
            log.Add(string.Format("[{2}] {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), LogLevels.critical);
        }
        finally
        {
          // Send results
          if (remoteDeliveryResultsEvent != null)
          {
            resultList.Clear();
            foreach (Recipient r in sendingList)
            {
              // Each Recipient is matched back to its RemoteRecipient by address for the results
              // event.
              remoteRecipient = spoolMessage.GetRemoteRecipient(r.address);
              resultList.Add(new RemoteDeliveryRecipientResult(remoteRecipient, r.result));
            }

            remoteDeliveryResultsEvent(new RemoteDeliveryResultsEventArgs(spoolMessage, resultList));
          }
        }
      }

      //
      // Send mail to those with custom headers
      //	Break into one session per recipient.
      //
      if (customHeaderList.Count > 0)
      {
        try
        {
          Recipient irec;
          ArrayList curRecipientItem;

          for (int i = 0; i < customHeaderList.Count; i++)
          {
            try
            {
              // Each recipient gets its own session because CustomHeaderText and the gateway are
              // set on the shared messageSender, and both are set again for every recipient.
              irec = (Recipient)customHeaderList[i];
              remoteRecipient = spoolMessage.GetRemoteRecipient(irec.address);
              curRecipientItem = new ArrayList();
              curRecipientItem.Clear();
              curRecipientItem.Add(irec);

              if (remoteRecipient.customHeader != null)
                messageSender.CustomHeaderText = remoteRecipient.customHeader.ToString();
              else
                messageSender.CustomHeaderText = "";

              string sendFrom = spoolMessage.HeaderFile.ReturnPath;
              // Only forwards with a forward domain get an SRS-wrapped sender; if wrapping throws,
              // the plain return path is used. The bulk session always uses the plain return path.
              if (remoteRecipient.irs.isForward && remoteRecipient.irs.fwdDomain.Length > 0)
              {
                try
                {
                  sendFrom = SRS.WrapToForward(sendFrom, remoteRecipient.irs.fwdDomain);
                }
                catch { }
              }

              // Passing "" replaces any gateway left by the bulk session or an earlier recipient.
              if (remoteRecipient.targetServer.Length > 0)
                messageSender.SetGatewayAddress(remoteRecipient.targetServer);
              else
                messageSender.SetGatewayAddress("");

              messageSender.SendFile(sendFrom, curRecipientItem, spoolMessage.MessageFilePath, (int)spoolMessage.Size);
            }
            catch {}
          }
        }
        catch (Exception ex)
        {
          if (log != null)
            log.Add(string.Format("[{2}] {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), LogLevels.critical);
        }
        finally
        {
          // Send results
          if (remoteDeliveryResultsEvent != null)
          {
            resultList.Clear();
            foreach (Recipient r in customHeaderList)
            {
              remoteRecipient = spoolMessage.GetRemoteRecipient(r.address);
              resultList.Add(new RemoteDeliveryRecipientResult(remoteRecipient, r.result));
            }

            remoteDeliveryResultsEvent(new RemoteDeliveryResultsEventArgs(spoolMessage, resultList));
          }
        }
      }

      // Report any blocked forwards
      if (forwardBlockedList.Count > 0)
      {
        // Blocked recipients were never sent; their results were filled in when they were refused.
        if (remoteDeliveryResultsEvent != null)
        {
          resultList.Clear();
          foreach (Recipient r in forwardBlockedList)
          {
            remoteRecipient = spoolMessage.GetRemoteRecipient(r.address);
            resultList.Add(new RemoteDeliveryRecipientResult(remoteRecipient, r.result));
          }

          remoteDeliveryResultsEvent(new RemoteDeliveryResultsEventArgs(spoolMessage, resultList));
        }
      }
    }
    #endregion Public Methods
  }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using EvbeDex.Events;

namespace EvbeDex.ZallaLio.MailStore {
  public class EventActions {
    /// <summary>
    /// delegate for AddRecipientAction
    /// </summary>
    public static dlgAddRecipient AddRecipientDelegate;

    /// <summary>
    /// Add a recipient to the spool message based on the inputs supplied
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="inputs"></param>
    /// <param name="arguments"></param>
    /// <param name="hook"></param>
    /// <returns></returns>
    public static bool AddRecipientAction(int eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook) {
      //Get the recipient
      string recipient = ActionInput.GetValue(inputs, "addrecipient");

      //Get the spool message
      object spoolMessageObj = null;
      foreach (var arg in arguments) {
        if (arg.Key.EqualsInvariant("spoolmessage")) {
          spoolMessageObj = (arg as EventArgumentComplex).Value;
          break;
        }
      }

      //If we have the spool message and the delegate is valid, add the recipient
      if (spoolMessageObj != null && AddRecipientDelegate != null) {
        AddRecipientDelegate(spoolMessageObj, recipient);
      }

      //Return false because we don't need to rerun inbound rules based on this change
      return false;
    }

    /// <summary>
    /// Sends an alert through the default alert profile of the user named in the event arguments.
    /// Input Args
    /// "alertfrom"
    /// "alertsubject"
    /// "alertbody"
    /// "alertshortbody"
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="inputs"></param>
    /// <param name="arguments"></param>
    /// <param name="hook"></param>
    /// <returns></returns>
    public static bool AlertUserAction(int eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook) {
      try {
        string emailAddress = null;
        foreach (EventArgument arg in arguments) {
          if (arg.Key == "emailaddress") {
            emailAddress = arg.GetValue();
            break;
          }
        }

        if (emailAddress == null) return false;

        User user;
        if (!Mailman.Get().GetUser(emailAddress, out user)) return false;

        List<AlertProfile> alertProfiles = user.Settings.alertProfiles;
        List<PopupAlertItem> popupAlerts = user.Settings.popupAlerts;
        AlertProfile defaultProfile = null;
        foreach (AlertProfile profile in alertProfiles) {
          if (profile.IsDefaultProfile) {
            defaultProfile = profile;
          }
        }
        if (defaultProfile == null) return false;

        string alertFrom = ActionInput.GetValue(inputs, "alertfrom");
        string alertSubject = ActionInput.GetValue(inputs, "alertsubject");
        string alertBody = ActionInput.GetValue(inputs, "alertbody");
        string alertShortBody = ActionInput.GetValue(inputs, "alertshortbody");

        if (defaultProfile.DoPopup) {
          popupAlerts.Add(new PopupAlertItem(alertSubject, alertBody, DateTime.UtcNow));
          user.Settings.popupAlertTimeUTC = DateTime.UtcNow;
          user.Save();
        }
        if (defaultProfile.DoEmail) {
          EventHelper.SentAlertEmail(alertFrom, defaultProfile.EmailAddress, alertSubject, alertBody, hook.Owner);

        }
        if (defaultProfile.DoSMS) {
          EventHelper.SentAlertEmail(alertFrom, defaultProfile.SMSAddress, alertSubject, alertShortBody, hook.Owner);
        }

        return true;
      }
      catch { }
      return false;
    }

    /// <summary>
    /// Sends an alert through the alert profile given in the inputs.
    /// Input Args
    /// "alertprofileguid"
    /// "alertowner"
    /// "alertfrom"
    /// "alertsubject"
    /// "alertbody"
    /// "alertshortbody"
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="inputs"></param>
    /// <param name="arguments"></param>
    /// <param name="hook"></param>
    /// <returns></returns>
    public static bool AlertAction(int eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook) {
      try {
        string alertProfileGuid = ActionInput.GetValue(inputs, "alertprofileguid");
        //Default alert owner will be ""
        string alertOwner = ActionInput.GetValue(inputs, "alertowner");
        Domain domain = null;
        User user = null;
        List<AlertProfile> alertProfiles;
        List<PopupAlertItem> popupAlerts;
        if (alertOwner == "") {
          alertProfiles = Mailman.Get().settings.EventSettings.alertProfiles;
          popupAlerts = Mailman.Get().settings.EventSettings.popupAlerts;
        } else if (!alertOwner.Contains("@")) {
          if (!Mailman.Get().GetDomain(alertOwner, out domain)) return false;
          alertProfiles = domain.settings.alertProfiles;
          popupAlerts = domain.settings.popupAlerts;
        } else {
          if (!Mailman.Get().GetUser(alertOwner, out user)) return false;
          alertProfiles = user.Settings.alertProfiles;
          popupAlerts = user.Settings.popupAlerts;
        }
        AlertProfile profile = null;
        //Double check if the profile exists
        foreach (AlertProfile alertProfile in alertProfiles) {
          if (String.Compare(alertProfile.Uid, alertProfileGuid, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
            profile = alertProfile;
          }
        }
        if (profile == null) return false;

        string alertFrom = ActionInput.GetValue(inputs, "alertfrom");
        string alertSubject = ActionInput.GetValue(inputs, "alertsubject");
        string alertBody = ActionInput.GetValue(inputs, "alertbody");
        string alertShortBody = ActionInput.GetValue(inputs, "alertshortbody");

        if (profile.DoPopup) {
          popupAlerts.Add(new PopupAlertItem(alertSubject, alertBody, DateTime.UtcNow));
          if (alertOwner == "") {
            Mailman.Get().settings.EventSettings.popupAlertTimeUTC = DateTime.UtcNow;
            Mailman.Get().settings.Save();
          } else if (!alertOwner.Contains("@")) {
            domain.settings.popupAlertTimeUTC = DateTime.UtcNow;
            domain.SaveSettings();
          } else {
            user.Settings.popupAlertTimeUTC = DateTime.UtcNow;
            user.Save();
          }
        }
        if (profile.DoEmail) {
          EventHelper.SentAlertEmail(alertFrom, profile.EmailAddress, alertSubject, alertBody, hook.Owner);

        }
        if (profile.DoSMS) {
          EventHelper.SentAlertEmail(alertFrom, profile.SMSAddress, alertSubject, alertShortBody, hook.Owner);
        }

        return true;
      }
      catch { }
      return false;
    }

    /// <summary>
    /// EmailAction used to send notification emails when an event is fired.
    /// Input Args
    /// "emailfrom"
    /// "emailto"
    /// "emailsubject"
    /// "emailbody"
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="inputs"></param>
    /// <param name="arguments"></param>
    /// <param name="hook"></param>
    /// <returns></returns>
    public static bool EmailAction(int eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook) {
      try {
        EventHelper.SentAlertEmail(ActionInput.GetValue(inputs, "emailfrom"), ActionInput.GetValue(inputs, "emailto"), ActionInput.GetValue(inputs, "emailsubject"), ActionInput.GetValue(inputs, "emailbody"), hook.Owner);
        return true;
      }
      catch { }
      return false;
    }
    /// <summary>
    /// TrustedSenderAction used to add an address to the trusted senders of the owner user when an event is fired.
    /// Input Args
    /// "owner"
    /// "addaddress"
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="inputs"></param>
    /// <param name="arguments"></param>
    /// <param name="hook"></param>
    /// <returns></returns>
    public static bool TrustedSenderAction(int eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook) {
      try {
        User parentUser;
        string domain = ActionInput.GetValue(inputs, "owner");
        string addaddress = ActionInput.GetValue(inputs, "addaddress");
        if (Mailman.Get().GetUser(domain, out parentUser)) {
          if (parentUser.Settings.emailWhitelist.IsWhitelisted(addaddress)) return true;

          parentUser.Settings.emailWhitelist.AddAddress(addaddress);
          parentUser.Save();
        }
      }
      catch { return false; }
      return true;
    }

    /// <summary>
    /// CommandLineAction used to process events.
    /// Input Args
    /// "process"
    /// "arguments"
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="inputs"></param>
    /// <param name="arguments"></param>
    /// <param name="hook"></param>
    /// <returns></returns>
    public static bool CommandLineAction(int eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook) {
      try {
        string process = ActionInput.GetValue(inputs, "process");
        string args = ActionInput.GetValue(inputs, "arguments");

        // Configure the process using the StartInfo properties.
        Process.Start(new ProcessStartInfo(process, args) { WindowStyle = ProcessWindowStyle.Hidden });
      }
      catch { return false; }

      return true;
    }

    /// <summary>
    /// Used for debugging
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="inputs"></param>
    /// <param name="arguments"></param>
    /// <param name="hook"></param>
    /// <returns></returns>
    public static bool DebugPrintAction(int eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook) {
      Console.WriteLine("Event occured: " + eventType);
      foreach (var input in inputs) {
        Console.WriteLine(input);
      }
      foreach (var arg in arguments) {
        Console.WriteLine(arg);
      }
      return true;
    }
  }
}

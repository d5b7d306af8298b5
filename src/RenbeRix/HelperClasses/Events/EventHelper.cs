/*
 * Supplies prefill values for event forms and resolves alert profile names for the current user.
 * GetPrefillValue turns a prefill key into either a plain string or a dictionary from display text
 * to stored value. It takes display text from global resource strings and fills values from the
 * current user's domain or email address. The domainLevel and systemLevel flags choose whose data
 * is used, and systemLevel takes precedence. GetAlertProfile uses the same level rule to look up
 * one profile's name. Both methods swallow every exception and fall back to a default value.
 */
using System;
using System.Collections.Generic;
using EvbeDex.Events;
using RenbeRix.ProductInfo;

namespace RenbeRix.HelperClasses.Events
{
  public class EventHelper
  {
    /// <summary>
    /// Shared lookup for localized text used by both methods below.
    /// </summary>
    public static string GlobalString(string key)
    {
      return EvbeDex.Common.ResourceManager.GetGlobalResourceString(key);
    }

    public static object GetPrefillValue(string PrefillKey, Event e, bool domainLevel, bool systemLevel)
    {
      try
      {
        // Keys match case-insensitively because they are lowercased first; a null PrefillKey
        // throws here, and the catch then returns an empty string.
        string key = PrefillKey.ToLowerInvariant();
        switch (key)
        {
          case "longtext":
            // Resource keys are built from the event Key, for example "~EventText_DomainAdded_Long".
            return GlobalString("~EventText_" + e.Key + "_Long");
          case "shorttext":
            return GlobalString("~EventText_" + e.Key + "_Short");
          case "subjecttext":
            return GlobalString("~EventText_" + e.Key + "_Subject");
          // Returns a literal placeholder token rather than an address.
          case "toaddress":
            return "#toaddress#";
          case "domain":
            // An admin who is not impersonating gets an empty value, so the user's own data is
            // filled in only for ordinary users or during impersonation.
            if ((Global.CurrentAdmin != null) && (!Global.IsImpersonating))
              return "";
            return Global.CurrentUser.domain;
          case "emailaddress":
            if ((Global.CurrentAdmin != null) && (!Global.IsImpersonating))
              return "";
            return Global.CurrentUser.EmailAddress;
          case "bool":
            return new Dictionary<string, string>() { { GlobalStrings.True, "True" }, { GlobalStrings.False, "False" } };
          // systemLevel wins over domainLevel: the system owner is empty, the domain owner is the
          // user's domain, and otherwise the owner is the user's email address.
          case "owner":
            if (systemLevel)
              return "";
            if (domainLevel)
              return Global.CurrentUser.domain;
            return Global.CurrentUser.EmailAddress;
          case "abusedetectiontype":
            return new Dictionary<string, string>()
            {
              {GlobalString("SystemAdmin.frmIntrusionDetection_DenialOfService"),"DenialOfService"},
              {GlobalString("SystemAdmin.frmIntrusionDetection_EmailHarvesting"),"EmailHarvesting"},
              {GlobalString("SystemAdmin.frmIntrusionDetection_InternalSpammer"),"InternalSpammer"}
            };
          case "service":
            return new Dictionary<string, string>()
            {
              {GlobalStrings.SMTP,"SMTP"},
              {GlobalStrings.POP,"POP"},
              {GlobalStrings.IMAP,"IMAP"},
              {GlobalStrings.Delivery,"Delivery"},
              {GlobalStrings.POPRetrieval,"POPRetrieval"}
            };
          case "taskstatus":
            return new Dictionary<string, string>()
            {
              {GlobalStrings.NeedsAction,EvbeDex.Standards.Calendaring.EventStatus.NotStarted.ToString()},
              {GlobalStrings.InProcess,EvbeDex.Standards.Calendaring.EventStatus.InProgress.ToString()},
              {GlobalStrings.Completed,EvbeDex.Standards.Calendaring.EventStatus.Completed.ToString()},
              {GlobalStrings.Canceled,EvbeDex.Standards.Calendaring.EventStatus.Cancelled.ToString()}
            };
          case "spamlevels":
            return new Dictionary<string, string>()
            {
              {GlobalStrings.None,"none"},
              {GlobalStrings.Low,"low"},
              {GlobalStrings.Medium,"medium"},
              {GlobalStrings.High,"high"}
            };
          case "alertprofiles":
            List<AlertProfile> profiles;
            if (systemLevel)
              profiles = RemoteWrapper.GetSystemAlertProfiles(Global.CurrentUser);
            else if (domainLevel)
              profiles = RemoteWrapper.GetDomainAlertProfiles(Global.CurrentUser, Global.CurrentUser.domain);
            else
              profiles = RemoteWrapper.GetUserAlertProfiles(Global.CurrentUser, Global.CurrentUser.EmailAddress);

            // Profile names become keys, so two profiles with the same name make Add throw, and
            // the whole call returns an empty string.
            Dictionary<string, string> profilesdic = new Dictionary<string, string>();
            foreach (AlertProfile p in profiles)
            {
              profilesdic.Add(p.Name, p.Uid);
            }
            return profilesdic;
          case "mailinglistsubscribeunsubscribe":
            return new Dictionary<string, string>()
            {
              { GlobalStrings.Manual, "manual" },
              { GlobalStrings.EmailCommand, "emailcommand" }
            };
          case "daysofweek":
            // Indexer assignment means duplicate display strings overwrite earlier entries instead
            // of throwing.
            Dictionary<string, string> dow = new Dictionary<string, string>();
            dow[GlobalStrings.Sunday] = DayOfWeek.Sunday.ToString();
            dow[GlobalStrings.Monday] = DayOfWeek.Monday.ToString();
            dow[GlobalStrings.Tuesday] = DayOfWeek.Tuesday.ToString();
            dow[GlobalStrings.Wednesday] = DayOfWeek.Wednesday.ToString();
            dow[GlobalStrings.Thursday] = DayOfWeek.Thursday.ToString();
            dow[GlobalStrings.Friday] = DayOfWeek.Friday.ToString();
            dow[GlobalStrings.Saturday] = DayOfWeek.Saturday.ToString();
            return dow;
          // Unknown keys yield an empty string, the same result as any failure.
          default:
            return "";
        }
      }
      catch { }
      return "";
    }

    /// <summary>
    /// Returns the display name of the profile with profileId at the chosen level, or profileId
    /// itself if any lookup throws.
    /// </summary>
    public static string GetAlertProfile(string profileId, bool domainLevel, bool systemLevel)
    {
      try
      {
        string ret = "";
        if (systemLevel)
          ret = RemoteWrapper.GetSystemAlertProfile(Global.CurrentUser, profileId).Name;
        else if (domainLevel)
          ret = RemoteWrapper.GetDomainAlertProfile(Global.CurrentUser, Global.CurrentUser.domain, profileId).Name;
        else
          ret = RemoteWrapper.GetUserAlertProfile(Global.CurrentUser, Global.CurrentUser.EmailAddress, profileId).Name;

        // The built-in default profile's stored name, matched case-insensitively, is itself a
        // resource key, so it is swapped for its localized text.
        if (ret.ToLowerInvariant() == "@defaultnotifprofile")
          ret = GlobalString(ret);

        return ret;
      }
      catch { }
      return profileId;
    }
  }
}

/*
 * Turns a prefill key into the starting value for an event setting: either one string, such as
 * localized event text looked up by the event's key, or a dictionary that maps localized labels to
 * stored values for a choice list. The two scope flags decide whether owners and alert profiles
 * come from the system, the current user's domain or the user's own address. GetAlertProfile works
 * in the other direction, turning a stored profile id back into a display name at the same three
 * scopes. Both methods catch every exception and fall back to a plain value: an empty string or
 * the id passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZallaLio.Config.Calendaring;
using ZallaLio.RemoteInterface;
using EvbeDex.Events;
using EvbeDex.Common;

namespace RenbeRix.HelperClasses.Misc
{
    public static class EventHelper
    {
        /// <summary>
        /// Returns either a string or a Dictionary&lt;string, string&gt;, so callers must check the
        /// runtime type. Keys are matched after lowercasing, so "LongText" and "longtext" give the
        /// same result.
        /// </summary>
        public static object GetPrefillValue(string prefillKey, Event e, bool domainLevel, bool systemLevel, List<EventCondition> requirementConditions)
        {
            try
            {
                // A null prefillKey throws here and is caught below, so it yields String.Empty
                // like an unknown key.
                switch(prefillKey.ToLowerInvariant())
                {
                    case "longtext":
                        // When a "toaddress" requirement condition exists, the resource key
                        // switches to its WithToCondition variant, e.g.
                        // "~EventText_{key}_LongWithToCondition".
                        return (requirementConditions != null && requirementConditions.FirstOrDefault(x => x.Key == "toaddress") != null) ?
                                EvbeDex.Common.ResourceManager.GetGlobalResourceString("~EventText_" + e.Key + "_LongWithToCondition") :
                                EvbeDex.Common.ResourceManager.GetGlobalResourceString("~EventText_" + e.Key + "_Long");
                    case "shorttext":
                        return (requirementConditions != null && requirementConditions.FirstOrDefault(x => x.Key == "toaddress") != null) ?
                                EvbeDex.Common.ResourceManager.GetGlobalResourceString("~EventText_" + e.Key + "_ShortWithToCondition") :
                                EvbeDex.Common.ResourceManager.GetGlobalResourceString("~EventText_" + e.Key + "_Short");
                    case "subjecttext":
                        return EvbeDex.Common.ResourceManager.GetGlobalResourceString("~EventText_" + e.Key + "_Subject");
                    case "toaddress":
                        // Returns this literal token unchanged instead of looking up a value.
                        return "#toaddress#";
                    case "domain":
                        // A user session gets its own domain here, and so does an admin who is
                        // impersonating. A plain admin session gets an empty string.
                        return (Global.CurrentAdmin == null || Global.IsImpersonating) ? Global.CurrentUser.Domain : String.Empty;
                    case "emailaddress":
                        return (Global.CurrentAdmin == null || Global.IsImpersonating) ? Global.CurrentUser.EmailAddress : String.Empty;
                    case "bool":
                        // In every dictionary below, the key is the label shown to the user and
                        // the value is the stored value, for example GlobalStrings.True mapped to
                        // "True".
                        return new Dictionary<string, string>() { { GlobalStrings.True, "True" }, { GlobalStrings.False, "False" } };
                    case "owner":
                        // Scope is checked in a fixed order: system scope has no owner, domain
                        // scope uses the domain, and otherwise the user's email address is used.
                        // If both flags are true, system scope wins.
                        return systemLevel ? String.Empty : (domainLevel ? Global.CurrentUser.Domain : Global.CurrentUser.EmailAddress);
                    case "abusedetectiontype":
                        return new Dictionary<string, string>() { { GlobalStrings.DenialOfService, "DenialOfService" }, { GlobalStrings.EmailHarvesting, "EmailHarvesting" }, { Strings.SystemAdmin.frmIntrusionDetection.InternalSpammer, "InternalSpammer" }, { GlobalStrings.PasswordBruteForceByIp, "BruteForceBySession" } };
                    case "service":
                        return new Dictionary<string, string>() { { GlobalStrings.SMTP, "SMTP" }, { GlobalStrings.POP, "POP" }, { GlobalStrings.IMAP, "IMAP" }, { GlobalStrings.Delivery, "Delivery" }, { GlobalStrings.POPRetrieval, "POPRetrieval" } };
                    case "taskstatus":
                        return new Dictionary<string, string>() { { GlobalStrings.NeedsAction, EvbeDex.Standards.Calendaring.EventStatus.NotStarted.ToString() }, { GlobalStrings.InProcess, EvbeDex.Standards.Calendaring.EventStatus.InProgress.ToString() }, { GlobalStrings.Completed, EvbeDex.Standards.Calendaring.EventStatus.Completed.ToString() }, { GlobalStrings.Canceled, EvbeDex.Standards.Calendaring.EventStatus.Cancelled.ToString() } };
                    case "spamlevels":
                        return new Dictionary<string, string>() { { GlobalStrings.None, "none" }, { GlobalStrings.Low, "low" }, { GlobalStrings.Medium, "medium" }, { GlobalStrings.High, "high" } };
                    case "alertprofiles":
                        var alertProfiles = systemLevel ? RemoteWrapper.GetSystemAlertProfiles(Global.CurrentUser) : domainLevel ? RemoteWrapper.GetDomainAlertProfiles(Global.CurrentUser, Global.CurrentUser.Domain) : RemoteWrapper.GetUserAlertProfiles(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                        // Duplicate profile names make ToDictionary throw. The catch below then
                        // returns String.Empty instead of a partial list.
                        return alertProfiles.ToDictionary(profile => profile.Name, profile => profile.Uid);
                    case "mailinglistsubscribeunsubscribe":
                        return new Dictionary<string, string>() { { GlobalStrings.Manual, "manual" }, { GlobalStrings.EmailCommand, "emailcommand" } };
                    case "daysofweek":
                        return new Dictionary<string, string>() { { GlobalStrings.Sunday, DayOfWeek.Sunday.ToString() }, { GlobalStrings.Monday, DayOfWeek.Monday.ToString() }, { GlobalStrings.Tuesday, DayOfWeek.Tuesday.ToString() }, { GlobalStrings.Wednesday, DayOfWeek.Wednesday.ToString() }, { GlobalStrings.Thursday, DayOfWeek.Thursday.ToString() }, { GlobalStrings.Friday, DayOfWeek.Friday.ToString() }, { GlobalStrings.Saturday, DayOfWeek.Saturday.ToString() } };
                    default:
                        // Unknown keys return String.Empty, the same value a failure returns, so
                        // callers cannot tell the two cases apart.
                        return String.Empty;
                }
            }
            catch
            {
                return String.Empty;
            }
        }

        public static string GetAlertProfile(string profileId, bool domainLevel, bool systemLevel)
        {
            try
            {
                var name = systemLevel ? RemoteWrapper.GetSystemAlertProfile(Global.CurrentUser, profileId).Name : domainLevel ? RemoteWrapper.GetDomainAlertProfile(Global.CurrentUser, Global.CurrentUser.Domain, profileId).Name : RemoteWrapper.GetUserAlertProfile(Global.CurrentUser, Global.CurrentUser.EmailAddress, profileId).Name;
                return name.EqualsInvariant("@defaultnotifprofile") ? GlobalStrings.DefaultNotifProfile : name;

            }
            catch
            {
                return profileId;
            }
        }
    }
}

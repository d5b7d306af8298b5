/*
 * Sets up the mail store's event system. It registers named actions and numbered event definitions
 * with an EventManager, and it builds a small set of default alert hooks. RegisterActions builds
 * each action and registers it with a delegate. RegisterEvents then builds each event and attaches
 * actions fetched back by name through GetAction, so the actions must be registered first on the
 * same manager. RegisterDefaultEventHooks uses the factory methods to add prebuilt hooks whose
 * EventGuid values match event numbers registered here, and it records progress in
 * eventManager.DefaultsLoaded so that only the missing tiers are added.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Security;
using EvbeDex.Common;
using EvbeDex.Events;
using EvbeDex.ActiveSync;
using System.Linq;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Holds only static members, so it never needs an instance; all state lives in the cached
    /// Mailman and in the EventManager objects passed in.
    /// </summary>
    public class EventRegistration
    {
        /// <summary>
        /// Backing field for the mailman property. It is public, so other code can assign it
        /// directly, and a value set that way replaces the one that would otherwise come from
        /// Mailman.Get.
        /// </summary>
        public static Mailman _mailman;
        /// <summary>
        /// Lazily resolved shared Mailman. Only TestMailboxUsage reads it here, because
        /// RegisterDefaultEventHooks takes its own Mailman parameter with the same name.
        /// </summary>
        public static Mailman mailman
        {
            get
            {
                // Mailman.Get runs only while the field is null. After the first non-null result
                // every later read returns the cached object without calling Get again.
                if (_mailman == null)
                {
                    _mailman = Mailman.Get();
                }
                return _mailman;
            }
        }

        /// <summary>
        /// Adds the default hooks in three numbered tiers, skipping tiers at or below
        /// currentDefaults. The mailman parameter shadows the static property, so every use inside
        /// this method refers to the Mailman passed in, not the cached one.
        /// </summary>
        public static void RegisterDefaultEventHooks(int currentDefaults, Mailman mailman)
        {
            // Stays empty unless some alert profile is marked default. An empty value ends the
            // method before any hook is added.
            string defaultProfileGuid = "";
            // The loop does not stop at the first match, so when several profiles are marked
            // default, the Uid of the last one in list order is used.
            foreach (AlertProfile ap in mailman.settings.EventSettings.alertProfiles)
            {
                if (ap.IsDefaultProfile)
                    defaultProfileGuid = ap.Uid;
            }

            // Returning here leaves DefaultsLoaded unchanged, so a later call with a default
            // profile present can still add every tier. This return also blocks the disk space
            // tier, even though DefaultDiskSpaceHook does not take the profile Uid.
            if (string.IsNullOrEmpty(defaultProfileGuid))
                return;

            // The tiers are cumulative, not exclusive. With currentDefaults 0 all three blocks
            // run; with 1, only the second and third run; with 2, only the third; with 3 or more,
            // nothing is added. Raising the level when a new tier is added keeps older tiers from
            // being added a second time.
            if (currentDefaults < 1)
            {
                // DefaultsLoaded is raised before each tier's hooks are added. Any block that runs
                // leaves it at 3 by the end, because the third block always runs whenever an
                // earlier one does.
                mailman.eventManager.DefaultsLoaded = 1;
                mailman.eventManager.HookEvent(DefaultNewVersionHook(defaultProfileGuid));
                mailman.eventManager.HookEvent(DefaultLicenseExpirationHook(defaultProfileGuid));
            }
            if (currentDefaults < 2)
            {
                mailman.eventManager.DefaultsLoaded = 2;
                // This is the only default hook with no profile Uid; it alerts through
                // AlertUserAction instead of an alert profile.
                mailman.eventManager.HookEvent(DefaultDiskSpaceHook());
            }
            if (currentDefaults < 3)
            {
                mailman.eventManager.DefaultsLoaded = 3;
                mailman.eventManager.HookEvent(DefaultAddonExpirationHook(defaultProfileGuid));

                // Looks up hooks with an empty owner, which is the Owner value every factory
                // method here assigns. The loop below changes only those whose EventGuid is 10019,
                // the number DefaultLicenseExpirationHook sets.
                var orgAddonExpirationEvents = mailman.eventManager.GetHooksByOwner("");
                foreach (EventHook hook in orgAddonExpirationEvents)
                {
                    if (hook.EventGuid == 10019) // default license expiration hook
                    {
                        // The ContainsKey guard keeps a hook without a daysleft condition from
                        // throwing KeyNotFoundException; such a hook still has its existing
                        // conditions passed back through SetConditions.
                        if (hook.ConditionsByKey.ContainsKey("daysleft"))
                        {
                            // Both values are set to "5", the same pair
                            // DefaultLicenseExpirationHook gives a newly built hook. Hooks created
                            // before this tier therefore end up with the same threshold as new
                            // ones.
                            hook.ConditionsByKey["daysleft"].SetValue1("5");
                            hook.ConditionsByKey["daysleft"].SetValue2("5");
                        }
                        // The changed condition objects are handed back as a fresh list built from
                        // the dictionary's values. The edits above go through SetValue1 and
                        // SetValue2, and SetConditions receives the updated set.
                        hook.SetConditions(hook.ConditionsByKey.Values.ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Builds the default hook for event 10018, which RegisterEvents registers as NewVersion.
        /// Its single AlertAction sends to the given profile using resource text. It has no
        /// conditions, so nothing here narrows which occurrences of the event it reacts to.
        /// </summary>
        public static EventHook DefaultNewVersionHook(string defaultProfileGuid)
        {
            EventHook eh = new EventHook();
            List<EventAction> actions = new List<EventAction>();
            // The input keys alertprofileguid, alertfrom, alertsubject, alertshortbody and
            // alertbody match those RegisterActions declares for AlertAction. The alertowner input
            // declared there is not supplied here.
            EventAction ac = new EventAction("AlertAction", "@EventAction_Alert");
            // Unlike DefaultDiskSpaceHook, this action sets no constraint key or frequency.
            ac.Constrained = false;
            ac.Inputs.Add(new ActionInput("@EventInput_AlertProfile", "alertprofileguid", defaultProfileGuid));
            ac.Inputs.Add(new ActionInput("@EventInput_FromAddress", "alertfrom", ResourceManager.GetGlobalResourceString("@SystemAdministrator")));
            ac.Inputs.Add(new ActionInput("@EventInput_Subject", "alertsubject", ResourceManager.GetGlobalResourceString("~EventText_NewVersion_Subject")));
            ac.Inputs.Add(new ActionInput("@EventInput_EmailShort", "alertshortbody", ResourceManager.GetGlobalResourceString("~EventText_NewVersion_Short")));
            ac.Inputs.Add(new ActionInput("@EventInput_EmailBody", "alertbody", ResourceManager.GetGlobalResourceString("~EventText_NewVersion_Long")));
            actions.Add(ac);
            eh.SetActions(actions);

            // An empty list is still passed to SetConditions, so the hook receives an explicit
            // empty set of conditions rather than none at all.
            List<EventCondition> conditions = new List<EventCondition>();
            eh.SetConditions(conditions);

            eh.EventGuid = 10018;
            eh.EventGroup = "@DefaultEventGroup";
            // The "n" format gives 32 hex digits with no hyphens. Each call makes a new value, so
            // calling a factory twice produces two distinct hooks.
            eh.Guid = System.Guid.NewGuid().ToString("n");

            eh.Name = ResourceManager.GetGlobalResourceString("@Event_NewVersion");
            // GroupID and Owner are left empty. The empty owner is what the GetHooksByOwner("")
            // lookup in RegisterDefaultEventHooks matches on.
            eh.GroupID = "";
            eh.Owner = "";

            return eh;
        }

        /// <summary>
        /// Builds the default hook for event 30002, registered below as MailboxSize. It uses
        /// AlertUserAction rather than a profile-based alert and fires on a mailbox usage
        /// percentage above 75.
        /// </summary>
        public static EventHook DefaultDiskSpaceHook()
        {
            EventHook eh = new EventHook();
            List<EventAction> actions = new List<EventAction>();
            EventAction ac = new EventAction("AlertUserAction", "@EventAction_AlertUser");
            // The action is constrained on the emailaddress key. The same key is declared as an
            // event condition for 30002 and as the ConstraintKey of AlertUserAction in
            // RegisterActions.
            ac.Constrained = true;
            ac.ConstraintKey = "emailaddress";
            // TimeSpan(24, 0, 0) is 24 hours, 0 minutes and 0 seconds.
            ac.ConstraintFrequency = new System.TimeSpan(24, 0, 0);
            // alertowner is left empty here, whereas RegisterActions marks that input hidden and
            // prefilled from "owner".
            ac.Inputs.Add(new ActionInput("@EventInput_Owner", "alertowner", ""));
            ac.Inputs.Add(new ActionInput("@EventInput_FromAddress", "alertfrom", ResourceManager.GetGlobalResourceString("@SystemAdministrator")));
            ac.Inputs.Add(new ActionInput("@EventInput_Subject", "alertsubject", ResourceManager.GetGlobalResourceString("~EventText_MailboxSize_Subject")));
            ac.Inputs.Add(new ActionInput("@EventInput_EmailShort", "alertshortbody", ResourceManager.GetGlobalResourceString("~EventText_MailboxSize_Short")));
            ac.Inputs.Add(new ActionInput("@EventInput_EmailBody", "alertbody", ResourceManager.GetGlobalResourceString("~EventText_MailboxSize_Long")));
            actions.Add(ac);
            eh.SetActions(actions);

            List<EventCondition> conditions = new List<EventCondition>();
            // Uses the type name string "evbedex.events.eventconditionint", the key
            // "mailboxusagepercent", values "75" and "0", and the operator GreaterThan. With that
            // operator, a usage of 76 exceeds the threshold, while exactly 75 does not.
            EventCondition c = EventCondition.ConditionFactory("evbedex.events.eventconditionint", "@EventInput_MailboxUsagePercent", "mailboxusagepercent", "75", "0", "GreaterThan");
            // Flags this condition with AffectsReset, matching the flag RegisterEvents sets on the
            // mailboxusagepercent condition of event 30002, which also has AllowReset turned on.
            c.AffectsReset = true;
            conditions.Add(c);
            eh.SetConditions(conditions);

            eh.EventGuid = 30002;
            eh.EventGroup = "@DefaultEventGroup";
            eh.Guid = System.Guid.NewGuid().ToString("n");
            
            eh.Name = ResourceManager.GetGlobalResourceString("@Event_MailboxSize");
            eh.GroupID = "";
            eh.Owner = "";

            return eh;
        }

        /// <summary>
        /// Builds the default hook for event 10019, registered as LicenseExpiration. It alerts the
        /// given profile when the daysleft condition holds. RegisterDefaultEventHooks later
        /// rewrites daysleft on existing hooks with this number.
        /// </summary>
        public static EventHook DefaultLicenseExpirationHook(string defaultProfileGuid)
        {
            EventHook eh = new EventHook();
            List<EventAction> actions = new List<EventAction>();
            EventAction ac = new EventAction("AlertAction", "@EventAction_Alert");
            ac.Constrained = false;
            ac.Inputs.Add(new ActionInput("@EventInput_AlertProfile", "alertprofileguid", defaultProfileGuid));
            ac.Inputs.Add(new ActionInput("@EventInput_FromAddress", "alertfrom", ResourceManager.GetGlobalResourceString("@SystemAdministrator")));
            ac.Inputs.Add(new ActionInput("@EventInput_Subject", "alertsubject", ResourceManager.GetGlobalResourceString("~EventText_LicenseExpiration_Subject")));
            ac.Inputs.Add(new ActionInput("@EventInput_EmailShort", "alertshortbody", ResourceManager.GetGlobalResourceString("~EventText_LicenseExpiration_Short")));
            ac.Inputs.Add(new ActionInput("@EventInput_EmailBody", "alertbody", ResourceManager.GetGlobalResourceString("~EventText_LicenseExpiration_Long")));
            actions.Add(ac);
            eh.SetActions(actions);

            List<EventCondition> conditions = new List<EventCondition>();
            // Both values are "5" with LessThan. By plain comparison, 4 days left meets it and 5
            // does not.
            conditions.Add(EventCondition.ConditionFactory("evbedex.events.eventconditionint", "@EventInput_DaysLeft", "daysleft", "5", "5", "LessThan"));
            eh.SetConditions(conditions);

            // Must stay equal to the number RegisterEvents uses for LicenseExpiration and to the
            // 10019 checked in RegisterDefaultEventHooks. Otherwise the hook and the rewrite loop
            // would no longer target the same event.
            eh.EventGuid = 10019;
            eh.EventGroup = "@DefaultEventGroup";
            eh.Guid = System.Guid.NewGuid().ToString("n");

            eh.Name = ResourceManager.GetGlobalResourceString("@Event_LicenseExpiration");
            eh.GroupID = "";
            eh.Owner = "";

            return eh;
        }

        /// <summary>
        /// Builds the default hook for event 10020, registered as AddonExpiration. It has the same
        /// shape as the license hook, except for its subject and body texts and its name.
        /// </summary>
        public static EventHook DefaultAddonExpirationHook(string defaultProfileGuid)
        {
            EventHook eh = new EventHook();
            List<EventAction> actions = new List<EventAction>();
            EventAction ac = new EventAction("AlertAction", "@EventAction_Alert");
            ac.Constrained = false;
            ac.Inputs.Add(new ActionInput("@EventInput_AlertProfile", "alertprofileguid", defaultProfileGuid));
            ac.Inputs.Add(new ActionInput("@EventInput_FromAddress", "alertfrom", ResourceManager.GetGlobalResourceString("@SystemAdministrator")));
            ac.Inputs.Add(new ActionInput("@EventInput_Subject", "alertsubject", ResourceManager.GetGlobalResourceString("~EventText_AddonExpiration_Subject")));
            ac.Inputs.Add(new ActionInput("@EventInput_EmailShort", "alertshortbody", ResourceManager.GetGlobalResourceString("~EventText_AddonExpiration_Short")));
            ac.Inputs.Add(new ActionInput("@EventInput_EmailBody", "alertbody", ResourceManager.GetGlobalResourceString("~EventText_AddonExpiration_Long")));
            actions.Add(ac);
            eh.SetActions(actions);

            List<EventCondition> conditions = new List<EventCondition>();
            // Only daysleft is set. The licensefor string condition that RegisterEvents declares
            // for event 10020 is not given a value here.
            conditions.Add(EventCondition.ConditionFactory("evbedex.events.eventconditionint", "@EventInput_DaysLeft", "daysleft", "5", "5", "LessThan"));
            eh.SetConditions(conditions);

            eh.EventGuid = 10020;
            eh.EventGroup = "@DefaultEventGroup";
            eh.Guid = System.Guid.NewGuid().ToString("n");

            eh.Name = ResourceManager.GetGlobalResourceString("@Event_AddonExpiration");
            eh.GroupID = "";
            eh.Owner = "";

            return eh;
        }

        /// <summary>
        /// Registers every action that events can offer, each under a string name paired with a
        /// delegate from EventActions. The first constructor argument is the name GetAction is
        /// later called with, so renaming it breaks the lookups in AddStandardActions and
        /// RegisterEvents.
        /// </summary>
        public static void RegisterActions(EventManager eventManager)
        {
            // Each LastInput setting applies to the input added just before it. Reordering an
            // Inputs.Add call would move the hidden, prefill or input-type settings onto a
            // different input.
            EventAction ea = new EventAction("TrustedSender", "@EventAction_AddATrustedSender");
            ea.Inputs.Add(new ActionInput("@EventInput_Owner", "owner", ""));
            ea.LastInput.Hidden = true;
            ea.LastInput.PrefillKey = "owner";
            ea.Inputs.Add(new ActionInput("@EventInput_AddressToAdd", "addaddress", ""));
            // This input prefills from toaddress, while owner above prefills from owner and stays
            // hidden.
            ea.LastInput.PrefillKey = "toaddress";
            ea.Requires = EventRequirements.MessagesPresent;
            eventManager.RegisterAction(ea, new ActionEvent(EventActions.TrustedSenderAction));

            // Both inputs are Unconstrained. The action requires ServerPresent, unlike
            // TrustedSender, which requires MessagesPresent.
            ea = new EventAction("CommandLineAction", "@EventAction_CommandLine");
            ea.Inputs.Add(new ActionInput("@EventInput_Process", "process", ""));
            ea.LastInput.InputType = ConditionInputType.Unconstrained;
            ea.Inputs.Add(new ActionInput("@EventInput_Arguments", "arguments", ""));
            ea.LastInput.InputType = ConditionInputType.Unconstrained;
            ea.Requires = EventRequirements.ServerPresent;
            eventManager.RegisterAction(ea, new ActionEvent(EventActions.CommandLineAction));

            // Not attached to any event by AddStandardActions or by RegisterEvents as shown here.
            ea = new EventAction("DebugPrintAction", "@EventAction_Debug");
            ea.Inputs.Add(new ActionInput("@EventInput_EventMessage", "debugmessage", ""));
            eventManager.RegisterAction(ea, new ActionEvent(EventActions.DebugPrintAction));

            // The from and to inputs both prefill from "emailaddress". The subject prefills from
            // subjecttext, and the body takes Text input prefilled from longtext.
            ea = new EventAction("EmailAction", "@SendEmail");
            ea.Inputs.Add(new ActionInput("@EventInput_FromAddress", "emailfrom", ""));
            ea.LastInput.PrefillKey = "emailaddress";
            ea.LastInput.InputType = ConditionInputType.Unconstrained;
            ea.Inputs.Add(new ActionInput("@EventInput_ToAddress", "emailto", ""));
            ea.LastInput.PrefillKey = "emailaddress";
            ea.LastInput.InputType = ConditionInputType.Unconstrained;
            ea.Inputs.Add(new ActionInput("@EventInput_Subject", "emailsubject", ""));
            ea.LastInput.InputType = ConditionInputType.Unconstrained;
            ea.LastInput.PrefillKey = "subjecttext";
            ea.Inputs.Add(new ActionInput("@EventInput_EmailBody", "emailbody", ""));
            ea.LastInput.PrefillKey = "longtext";
            ea.LastInput.InputType = ConditionInputType.Text;
            eventManager.RegisterAction(ea, new ActionEvent(EventActions.EmailAction));


            // The keys declared here are the ones the default hook factories fill for AlertAction;
            // alertowner is hidden and prefilled from owner.
            ea = new EventAction("AlertAction", "@EventAction_Alert");
            ea.Inputs.Add(new ActionInput("@EventInput_Owner", "alertowner", ""));
            ea.LastInput.Hidden = true;
            ea.LastInput.PrefillKey = "owner";
            ea.Inputs.Add(new ActionInput("@EventInput_AlertProfile", "alertprofileguid", ""));
            // The profile Uid input is ValidValues prefilled from "alertprofiles". This is the
            // same kind of Uid that RegisterDefaultEventHooks takes from an alert profile and
            // passes to the factories.
            ea.LastInput.InputType = ConditionInputType.ValidValues;
            ea.LastInput.PrefillKey = "alertprofiles";
            ea.Inputs.Add(new ActionInput("@EventInput_FromAddress", "alertfrom", ""));
            ea.LastInput.PrefillKey = "emailaddress";
            ea.LastInput.InputType = ConditionInputType.Unconstrained;
            ea.Inputs.Add(new ActionInput("@EventInput_Subject", "alertsubject", ""));
            ea.LastInput.InputType = ConditionInputType.Unconstrained;
            ea.LastInput.PrefillKey = "subjecttext";
            ea.Inputs.Add(new ActionInput("@EventInput_EmailShort", "alertshortbody", ""));
            ea.LastInput.InputType = ConditionInputType.Text;
            ea.LastInput.PrefillKey = "shorttext";
            ea.Inputs.Add(new ActionInput("@EventInput_EmailBody", "alertbody", ""));
            ea.LastInput.PrefillKey = "longtext";
            ea.LastInput.InputType = ConditionInputType.Text;
            eventManager.RegisterAction(ea, new ActionEvent(EventActions.AlertAction));

            // Requires DomainPresent and carries ConstraintKey "emailaddress", the key
            // DefaultDiskSpaceHook also uses. The action has no alert profile input.
            ea = new EventAction("AlertUserAction", "@EventAction_AlertUser");
            ea.Requires = EventRequirements.DomainPresent;
            ea.ConstraintKey = "emailaddress";
            ea.Inputs.Add(new ActionInput("@EventInput_Owner", "alertowner", ""));
            ea.LastInput.Hidden = true;
            ea.LastInput.PrefillKey = "owner";
            ea.Inputs.Add(new ActionInput("@EventInput_FromAddress", "alertfrom", ""));
            ea.LastInput.PrefillKey = "emailaddress";
            ea.LastInput.InputType = ConditionInputType.Unconstrained;
            ea.Inputs.Add(new ActionInput("@EventInput_Subject", "alertsubject", ""));
            ea.LastInput.InputType = ConditionInputType.Unconstrained;
            ea.LastInput.PrefillKey = "subjecttext";
            ea.Inputs.Add(new ActionInput("@EventInput_EmailShort", "alertshortbody", ""));
            ea.LastInput.InputType = ConditionInputType.Text;
            ea.LastInput.PrefillKey = "shorttext";
            ea.Inputs.Add(new ActionInput("@EventInput_EmailBody", "alertbody", ""));
            ea.LastInput.PrefillKey = "longtext";
            ea.LastInput.InputType = ConditionInputType.Text;
            eventManager.RegisterAction(ea, new ActionEvent(EventActions.AlertUserAction));

            // Declared with Requires set to ActionConstrained and ConstraintKey "emailaddress".
            // Its single recipient input has an empty prefill key and Unconstrained input.
            ea = new EventAction("AddRecipientAction", "@EventAction_AddRecipient");
            ea.Requires = EventRequirements.ActionConstrained;
            ea.ConstraintKey = "emailaddress";
            ea.Inputs.Add(new ActionInput("@EventInput_Recipient", "addrecipient", ""));
            ea.LastInput.PrefillKey = "";
            ea.LastInput.InputType = ConditionInputType.Unconstrained;
            eventManager.RegisterAction(ea, new ActionEvent(EventActions.AddRecipientAction));
        }

        /// <summary>
        /// Appends AlertAction, EmailAction and CommandLineAction in that order to the given list.
        /// Events that add AlertUserAction first list it ahead of these three.
        /// </summary>
        private static void AddStandardActions(List<EventAction> actions, EventManager eventManager)
        {
            actions.Add(eventManager.GetAction("AlertAction"));
            actions.Add(eventManager.GetAction("EmailAction"));
            actions.Add(eventManager.GetAction("CommandLineAction"));
        }

        /// <summary>
        /// Fires event 30002, registered as MailboxSize, with a caller-chosen usage percentage and
        /// email address, plus fixed values for the other arguments. It goes through the cached
        /// mailman property, so it relies on Mailman.Get the first time it runs.
        /// </summary>
        public static void TestMailboxUsage(int percent, string user)
        {
            List<EventArgument> args = new List<EventArgument>();
            // This argument is what the mailboxusagepercent condition of the default disk space
            // hook compares against 75.
            args.Add(new EventArgumentInt("mailboxusagepercent", percent));
            args.Add(new EventArgumentInt("mailboxsizemax", 100));
            args.Add(new EventArgumentInt("mailboxuseagemb", 3));
            // emailaddress is the key AlertUserAction and the default disk space hook are
            // constrained on.
            args.Add(new EventArgumentString("emailaddress", user));
            args.Add(new EventArgumentString("domain", "whatever.com"));
            
            mailman.eventManager.FireEvent(30002, args);
        }

        /// <summary>
        /// Registers each event under a fixed number. Each Event takes a name, a category resource,
        /// a title resource, a description resource and requirement flags. Conditions and Arguments
        /// are filled in before RegisterEvent, and ev is reassigned to a new Event each time, so no
        /// two registrations share one object.
        /// </summary>
        public static void RegisterEvents(EventManager eventManager)
        {
            // Conditions and Arguments are kept apart. Only the entries in Conditions are declared
            // with condition types such as EventConditionString or EventConditionInt.
            Event ev = new Event("DomainAdded", "@EventInput_Domain", "@Event_DomainAdded", "@EventDescription_DomainAdded", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_DomainCount", "domaincount"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_DomainPercent", "domainpercent"));
            ev.Arguments.Add(new EventArgument("@EventInput_DomainMax", "domainmax"));
            ev.Arguments.Add(new EventArgument("@EventInput_ServerName", "servername"));
            // Fetches the standard actions by name, so RegisterActions must already have run on
            // this eventManager.
            AddStandardActions(ev.PossibleActions, eventManager);

            eventManager.RegisterEvent(10005, ev);

            ev = new Event("DomainRemoved", "@EventInput_Domain", "@Event_DomainRemoved", "@EventDescription_DomainRemoved", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_DomainCount", "domaincount"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_DomainPercent", "domainpercent"));
            ev.Arguments.Add(new EventArgument("@EventInput_DomainMax", "domainmax"));
            ev.Arguments.Add(new EventArgument("@EventInput_ServerName", "servername"));
            AddStandardActions(ev.PossibleActions, eventManager);

            eventManager.RegisterEvent(10015, ev);

            ev = new Event("DomainSize", "@EventInput_Domain", "@Event_DomainSize", "@EventDescription_DomainSize", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionInt("@EventInput_DomainUsagePercent", "domainusagepercent"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_DomainUsageMB", "domainusagemb"));
            ev.Arguments.Add(new EventArgument("@EventInput_DomainSizeMax", "domainsizemax"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            // LastCondition follows the same rule as LastInput: it refers to the condition added
            // most recently. Here that is the domain condition, not the earlier integer conditions
            // or the domainsizemax argument.
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            AddStandardActions(ev.PossibleActions, eventManager);
            // DomainSize sets MinFrequency 120 and DefaultFrequency 1440.
            ev.MinFrequency = 120;
            ev.DefaultFrequency = 1440;
            eventManager.RegisterEvent(20005, ev);

            // System Events
            
            ev = new Event("LicenseExpiration", "@System", "@Event_LicenseExpiration", "@EventDescription_LicenseExpiration", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionInt("@EventInput_DaysLeft", "daysleft"));
            AddStandardActions(ev.PossibleActions, eventManager);
            // 10019 is the number the default license hook and the rewrite loop in
            // RegisterDefaultEventHooks rely on.
            eventManager.RegisterEvent(10019, ev);

            ev = new Event("AddonExpiration", "@System", "@Event_AddonExpiration", "@EventDescription_AddonExpiration", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionInt("@EventInput_DaysLeft", "daysleft"));
            ev.Conditions.Add(new EventConditionString("@EventInput_AddonName", "licensefor"));
            AddStandardActions(ev.PossibleActions, eventManager);
            // 10020 matches DefaultAddonExpirationHook. This event also has a licensefor condition
            // that the default hook leaves unset.
            eventManager.RegisterEvent(10020, ev);

            ev = new Event("NewVersion", "@System", "@Event_NewVersion", "@EventDescription_NewVersion", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Version", "version"));
            ev.Arguments.Add(new EventArgument("@EventInput_Description", "description"));
            ev.Arguments.Add(new EventArgument("@EventInput_Link", "link"));
            AddStandardActions(ev.PossibleActions, eventManager);
            // 10018 matches DefaultNewVersionHook.
            eventManager.RegisterEvent(10018, ev);

            ev = new Event("Memory", "@System", "@Event_Memory", "@EventDescription_Memory", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionInt("@EventInput_MemoryMB", "memorymbused"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_MemoryPercent", "memorypercent"));
            ev.Arguments.Add(new EventArgument("@EventInput_MemoryMBMax", "memorymbmax"));
            ev.Arguments.Add(new EventArgument("@EventInput_ServerName", "servername"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10009, ev);

            ev = new Event("IDSRuleTriggered", "@Security", "@Event_IDSRuleTriggered", "@EventDescription_IDSRuleTriggered", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_RuleType", "ruletype"));
            // The rule type is a ValidValues input prefilled from abusedetectiontype.
            ev.LastCondition.PrefillKey = "abusedetectiontype";
            ev.LastCondition.InputType = ConditionInputType.ValidValues;
            ev.Conditions.Add(new EventConditionString("@IPAddress", "ipaddress"));
            ev.Conditions.Add(new EventConditionString("@EventInput_RuleName", "rulename"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10004, ev);

            ev = new Event("ClamAVFailure", "@Security", "@Event_ClamAVFailure", "@EventDescription_ClamAVFailure", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_ClamIP", "clamip"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_ClamPort", "clamport"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_ConsecutiveFailures", "consecutivefailures"));
            ev.Conditions.Add(new EventConditionString("@EventInput_FileName", "filename"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_FileSize", "filesize"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10013, ev);

            ev = new Event("VirusFound", "@Security", "@Event_VirusFound", "@EventDescription_VirusFound", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_FromAddress", "fromaddress"));
            ev.Conditions.Add(new EventConditionString("@EventInput_ToAddress", "toaddress"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Subject", "subject"));
            ev.Conditions.Add(new EventConditionString("@EventInput_VirusName", "virusname"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Filename", "filename"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10016, ev);

            ev = new Event("OutgoingMessageBlocked", "@Security", "@Event_OutgoingMessageBlocked", "@EventDescription_OutgoingMessageBlocked", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_FromAddress", "fromaddress"));
            ev.Conditions.Add(new EventConditionString("@EventInput_ToAddress", "toaddress"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Subject", "subject"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_SpamWeight", "weight"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Filename", "filename"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10017, ev);

            ev = new Event("SpamAssassinFailure", "@Security", "@Event_SpamAssassinFailure", "@EventDescription_SpamAssassinFailure", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_SpamAssassinIP", "spamassassinip"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_SpamAssassinPort", "spamassassinport"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Name", "spamassassinname"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_ConsecutiveFailures", "consecutivefailures"));
            ev.Conditions.Add(new EventConditionString("@EventInput_FileName", "filename"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_FileSize", "filesize"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10011, ev);

            ev = new Event("GatewayFailure", "@System", "@Event_GatewayFailure", "@EventDescription_GatewayFailure", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_GatewayIP", "gatewayip"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10012, ev);

            ev = new Event("SpoolCount", "@System", "@EventInput_SpoolCount", "@EventDescription_SpoolCount", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionInt("@EventInput_SpoolCount", "spoolcount"));
            ev.Arguments.Add(new EventArgument("@EventInput_ServerName", "servername"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10002, ev);

            ev = new Event("SettingsChanged", "@System", "@Event_SettingsChanged", "@EventDescription_SettingsChanged", EventRequirements.ServerPresent);
            ev.Arguments.Add(new EventArgument("@EventInput_ServerName", "servername"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10014, ev);

            ev = new Event("ThreadUsage", "@System", "@Event_ThreadUsage", "@EventDescription_ThreadUsage", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionInt("@EventInput_NumberOfThreads", "threads"));
            ev.Arguments.Add(new EventArgument("@EventInput_ServerName", "servername"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10010, ev);

            ev = new Event("SystemUptime", "@System", "@Event_SystemUptime", "@EventDescription_SystemUptime", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionInt("@EventInput_UptimeDays", "uptimedays"));
            ev.Arguments.Add(new EventArgument("@EventInput_ServerName", "servername"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10003, ev);

            // ServiceStopped (10001) and ServiceStarted (10000) have the same conditions and
            // arguments. Both have the service condition as ValidValues prefilled from "service".
            ev = new Event("ServiceStopped", "@System", "@Event_ServiceStopped", "@EventDescription_ServiceStopped", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Service", "service"));
            ev.LastCondition.PrefillKey = "service";
            ev.LastCondition.InputType = ConditionInputType.ValidValues;
            ev.Arguments.Add(new EventArgument("@EventInput_ServerName", "servername"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10001, ev);

            ev = new Event("ServiceStarted", "@System", "@Event_ServiceStarted", "@EventDescription_ServiceStarted", EventRequirements.ServerPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Service", "service"));
            ev.LastCondition.PrefillKey = "service";
            ev.LastCondition.InputType = ConditionInputType.ValidValues;
            ev.Arguments.Add(new EventArgument("@EventInput_ServerName", "servername"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(10000, ev);

            // Mailing list, alias, user and throttling events require DomainPresent at the event
            // level. Their domain condition alone is given ServerPresent as its own requirement.
            ev = new Event("ListAdded", "@MailingList", "@Event_ListAdded", "@EventDescription_ListAdded", EventRequirements.DomainPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_ListName", "listname"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(20002, ev);

            ev = new Event("ListRemoved", "@MailingList", "@Event_ListRemoved", "@EventDescription_ListRemoved", EventRequirements.DomainPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_ListName", "listname"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(20004, ev);

            ev = new Event("ListSent", "@MailingList", "@Event_ListSent", "@EventDescription_ListSent", EventRequirements.DomainPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_ListName", "listname"));
            ev.Conditions.Add(new EventConditionString("@EventInput_FromAddress", "fromaddress"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(20003, ev);

            ev = new Event("AliasAdded", "@Alias", "@Event_AliasAdded", "@EventDescription_AliasAdded", EventRequirements.DomainPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_AliasName", "aliasname"));
            ev.Conditions.Add(new EventConditionString("@EventInput_AliasAddresses", "aliasaddresses"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(20006, ev);

            ev = new Event("AliasRemoved", "@Alias", "@Event_AliasRemoved", "@EventDescription_AliasRemoved", EventRequirements.DomainPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_AliasName", "aliasname"));
            ev.Conditions.Add(new EventConditionString("@EventInput_AliasAddresses", "aliasaddresses"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(20007, ev);

            ev = new Event("UserAdded", "@User", "@Event_UserAdded", "@EventDescription_UserAdded", EventRequirements.DomainPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_Username", "username"));
            ev.Conditions.Add(new EventConditionString("@EventInput_FullName", "fullname"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(20000, ev);

            ev = new Event("UserDeleted", "@User", "@Event_UserDeleted", "@EventDescription_UserDeleted", EventRequirements.DomainPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_Username", "username"));
            ev.Conditions.Add(new EventConditionString("@EventInput_FullName", "fullname"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(20001, ev);

            // The two flags are combined with bitwise OR, so both ThrottlingPresent and
            // DomainPresent are set on this event.
            ev = new Event("UserThrottled", "@Throttling", "@Event_UserThrottled", "@EventDescription_UserThrottled", EventRequirements.ThrottlingPresent | EventRequirements.DomainPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_FromAddress", "fromaddress"));
            ev.Arguments.Add(new EventArgument("@EventInput_ThrottleLimitType", "throttlelimittype"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(20008, ev);

            ev = new Event("DomainThrottled", "@Throttling", "@Event_DomainThrottled", "@EventDescription_DomainThrottled", EventRequirements.ThrottlingPresent | EventRequirements.DomainPresent);
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Arguments.Add(new EventArgument("@EventInput_ThrottleLimitType", "throttlelimittype"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(20009, ev);

            ev = new Event("LocalMessageDelivered", "@Email", "@Event_LocalMessageDelivered", "@EventDescription_LocalMessageDelivered", EventRequirements.None);
            ev.Conditions.Add(new EventConditionString("@EventInput_ToAddress", "toaddress"));
            ev.LastCondition.PrefillKey = "emailaddress";
            ev.LastCondition.Requirements = EventRequirements.DomainPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_ToDomain", "todomain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_FromAddress", "fromaddress"));
            ev.Conditions.Add(new EventConditionString("@EventInput_FromDomain", "fromdomain"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Subject", "subject"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_SizeInKB", "sizekb"));
            // The boolean condition is ValidValues prefilled from "bool". The spam level after it
            // is ValidValues prefilled from "spamlevels".
            ev.Conditions.Add(new EventConditionBool("@EventInput_IntraDomain", "intradomain"));
            ev.LastCondition.InputType = ConditionInputType.ValidValues;
            ev.LastCondition.PrefillKey = "bool";
            ev.Conditions.Add(new EventConditionString("@EventInput_SpamLevel", "spamlevel"));
            ev.LastCondition.InputType = ConditionInputType.ValidValues;
            ev.LastCondition.PrefillKey = "spamlevels";
            // AlertUserAction is added before the standard actions, so it is first in the list for
            // this event.
            ev.PossibleActions.Add(eventManager.GetAction("AlertUserAction"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(30000, ev);
            ev.PossibleActions.Add(eventManager.GetAction("AddRecipientAction"));

            ev = new Event("RemoteMessageDelivered", "@Email", "@Event_RemoteMessageDelivered", "@EventDescription_RemoteMessageDelivered", EventRequirements.None);
            ev.Conditions.Add(new EventConditionString("@EventInput_ToAddress", "toaddress"));
            ev.Conditions.Add(new EventConditionString("@EventInput_ToDomain", "todomain"));
            ev.Conditions.Add(new EventConditionString("@EventInput_FromAddress", "fromaddress"));
            // Unlike LocalMessageDelivered, the emailaddress prefill and DomainPresent requirement
            // go on fromaddress, and the domain prefill and ServerPresent requirement go on
            // fromdomain. The to-side conditions have no prefill.
            ev.LastCondition.PrefillKey = "emailaddress";
            ev.LastCondition.Requirements = EventRequirements.DomainPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_FromDomain", "fromdomain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_Subject", "subject"));
            ev.Conditions.Add(new EventConditionBool("@EventInput_IntraDomain", "intradomain"));
            ev.LastCondition.InputType = ConditionInputType.ValidValues;
            ev.LastCondition.PrefillKey = "bool";
            ev.Conditions.Add(new EventConditionInt("@EventInput_SizeInKB", "sizekb"));
            ev.PossibleActions.Add(eventManager.GetAction("AlertUserAction"));
            AddStandardActions(ev.PossibleActions, eventManager);
            // TrustedSender is added here and nowhere else among the events shown, after the three
            // standard actions.
            ev.PossibleActions.Add(eventManager.GetAction("TrustedSender"));
            eventManager.RegisterEvent(30001, ev);
            ev.PossibleActions.Add(eventManager.GetAction("AddRecipientAction"));

            // The event registered as 30002 is the one DefaultDiskSpaceHook and TestMailboxUsage
            // use. The two usage conditions are both flagged AffectsReset.
            ev = new Event("MailboxSize", "@User", "@Event_MailboxSize", "@EventDescription_MailboxSize", EventRequirements.None);
            ev.Conditions.Add(new EventConditionInt("@EventInput_MailboxUsagePercent", "mailboxusagepercent"));
            ev.LastCondition.AffectsReset = true;
            ev.Conditions.Add(new EventConditionInt("@EventInput_MailboxUsageMB", "mailboxusagemb"));
            ev.LastCondition.AffectsReset = true;
            ev.Arguments.Add(new EventArgument("@EventInput_MailboxSizeMax", "mailboxsizemax"));
            // Domain and email address conditions follow the same pattern as the collaboration
            // events below: domain requires ServerPresent and emailaddress requires DomainPresent,
            // each prefilled from a key of the same name.
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_EmailAddress", "emailaddress"));
            ev.LastCondition.PrefillKey = "emailaddress";
            ev.LastCondition.Requirements = EventRequirements.DomainPresent;
            ev.PossibleActions.Add(eventManager.GetAction("AlertUserAction"));
            AddStandardActions(ev.PossibleActions, eventManager);
            // 4 * 60 evaluates to 240, twice the MinFrequency given to DomainSize.
            // DefaultFrequency is 1440 for both events.
            ev.MinFrequency = 4 * 60;
            ev.DefaultFrequency = 1440;
            // Of the events shown, MailboxSize is the only one with AllowReset turned on.
            ev.AllowReset = true;
            eventManager.RegisterEvent(30002, ev);

            // CalendarReminder (30004) and TaskReminder (30005) both end with the domain and
            // emailaddress conditions and offer AlertUserAction ahead of the standard actions.
            ev = new Event("CalendarReminder", "@Collaboration", "@Event_CalendarReminder", "@EventDescription_CalendarReminder", EventRequirements.None);
            ev.Conditions.Add(new EventConditionString("@EventInput_Subject", "subject"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Location", "location"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Description", "description"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_EmailAddress", "emailaddress"));
            ev.LastCondition.PrefillKey = "emailaddress";
            ev.LastCondition.Requirements = EventRequirements.DomainPresent;
            ev.PossibleActions.Add(eventManager.GetAction("AlertUserAction"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(30004, ev);

            ev = new Event("TaskReminder", "@Collaboration", "@Event_TaskReminder", "@EventDescription_TaskReminder", EventRequirements.None);
            ev.Conditions.Add(new EventConditionString("@EventInput_Subject", "subject"));
            ev.Conditions.Add(new EventConditionString("@EventInput_Description", "description"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_Priority", "priority"));
            ev.Conditions.Add(new EventConditionInt("@EventInput_PercentComplete", "percentcomplete"));
            // Task status is a ValidValues input prefilled from taskstatus. Priority and
            // percentcomplete are plain integer conditions.
            ev.Conditions.Add(new EventConditionString("@Status", "status"));
            ev.LastCondition.PrefillKey = "taskstatus";
            ev.LastCondition.InputType = ConditionInputType.ValidValues;
            ev.Conditions.Add(new EventConditionString("@EventInput_Domain", "domain"));
            ev.LastCondition.PrefillKey = "domain";
            ev.LastCondition.Requirements = EventRequirements.ServerPresent;
            ev.Conditions.Add(new EventConditionString("@EventInput_EmailAddress", "emailaddress"));
            ev.LastCondition.PrefillKey = "emailaddress";
            ev.LastCondition.Requirements = EventRequirements.DomainPresent;
            ev.PossibleActions.Add(eventManager.GetAction("AlertUserAction"));
            AddStandardActions(ev.PossibleActions, eventManager);
            eventManager.RegisterEvent(30005, ev);
        }
    }
}

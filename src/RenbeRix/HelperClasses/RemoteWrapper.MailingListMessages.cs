/*
 * Forwards mailing-list, activation-log, WebDAV-log and theme requests from the web layer to the
 * remote mail object EvbeDex.ZallaLio.Remoting.RemoteMail.mail. Most methods hand a lambda to
 * SessionCallWithConnection, which supplies the session string that the remote call takes as its
 * first argument. The others check the connection themselves with ThrowErrorIfNotConnected and
 * make the call inside a RemotingTracker. The list methods that take a list id address the list in
 * the caller's own domain, taken from usr.Domain.
 */
namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// Takes no session and no UserData, only a live connection. When the caller omits
        /// domainName, an empty string is passed on to the service.
        /// </summary>
        public static void UnsubscribeSubscribersFromListViaPublicInterface(string emailAddress, string listName, string domainName = "")
        {
            // Throws before the tracker is created, so a dropped connection fails without a
            // tracked call.
            EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

            using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("UnsubscribeSubscribersFromListViaPublicInterface"))
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.mail.UnsubscribeSubscribersFromListViaPublicInterface(emailAddress, listName, domainName);
            }
        }

        public static void DeleteMailListByName(ZallaLio.RemoteInterface.DataClasses.UserData usr, string domainName, string listname)
        {
            // Unlike the id-based list methods, the domain comes from the domainName argument and
            // not from usr.Domain, so a caller can name a list in another domain.
            SessionCallWithConnection(usr, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.DeleteMailListByName(sessionStr, domainName, listname));
        }

        public static ZallaLio.Config.MailingLists.MailingList GetMailListWithSystemMessages(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId)
        {
            // The domain is read once into a local, so the lambda captures that string rather than
            // reading it from usr when it runs.
            var domain = usr.Domain;
            return SessionCallWithConnection(usr, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.GetMailListWithSystemMessages(sessionStr, domain, listId));
        }

        public static void ResetMailingListSystemMessages(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId, System.Collections.Generic.List<string> idsToReset)
        {
            var domain = usr.Domain;
            // idsToReset goes to the service as given, with no null or empty check here.
            SessionCallWithConnection(usr, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.ResetMailingListSystemMessages(sessionStr, domain, listId, idsToReset));
        }

        public static ZallaLio.Config.MailingLists.SystemMessage GetMailListFileByName(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId, string messageName)
        {
            var domain = usr.Domain;
            return SessionCallWithConnection(usr, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.GetMailListFileByName(sessionStr, domain, listId, messageName));
        }

        public static void SetMailListFileByName(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId, string messageName, string messageSubject, string messageValue)
        {
            var domain = usr.Domain;
            SessionCallWithConnection(usr, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SetMailListFileByName(sessionStr, domain, listId, messageName, messageSubject, messageValue));
        }

        public static void SaveMailListTemplate(ZallaLio.RemoteInterface.DataClasses.UserData usr, ZallaLio.Config.MailingLists.MessageTemplate toSave)
        {
            var domain = usr.Domain;
            SessionCallWithConnection(usr, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SaveMailListTemplate(sessionStr, domain, toSave));
        }

        public static ZallaLio.Config.MailingLists.MailingList GetMailListByName(ZallaLio.RemoteInterface.DataClasses.UserData usr, string listname)
        {
            var domain = usr.Domain;
            return SessionCallWithConnection(usr, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.GetMailListByName(sessionStr, domain, listname));
        }

        public static void OptInAllSubscribersToList(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId)
        {
            var domain = usr.Domain;
            SessionCallWithConnection(usr, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.OptInAllSubscribersToList(sessionStr, domain, listId));
        }

        /// <summary>
        /// True when the mail service answers over remoting.
        /// </summary>
        public static bool TestRemoting()
        {
            // Uses an unnamed tracker, unlike the named trackers elsewhere; the service result is
            // returned from inside the using, so the tracker is disposed after the remote test
            // finishes.
            using (new EvbeDex.Common.IO.Logging.RemotingTracker())
                return EvbeDex.ZallaLio.Remoting.RemoteMail.TestRemoting();
        }

        /// <summary>
        /// Activation runs on the system administrator's licence pages, so the line goes to the
        /// service's activation log under that administrator's session.
        /// </summary>
        public static void AddToActivationLog(string activationOperation)
        {
            SessionCallWithConnection(Global.CurrentAdmin, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.AddToActivationLog(sessionStr, activationOperation));
        }

        /// <summary>
        /// A line of the service's WebDAV log; the service takes it without a login.
        /// </summary>
        public static void AddWebDAVLog(ZallaLio.RemoteInterface.DataClasses.UserData usr, string emailAddress, string sessionId, string text, int logLevel)
        {
            EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();
            // Calls the service with usr.SessionStr directly, with no session refresh or retry
            // around the call.
            using (new EvbeDex.Common.IO.Logging.RemotingTracker())
                EvbeDex.ZallaLio.Remoting.RemoteMail.mail.AddWebDAVLog(usr.SessionStr, emailAddress, sessionId, text, logLevel);
        }

        public static void GetSystemTheme(ZallaLio.RemoteInterface.DataClasses.UserData usr, out ZallaLio.RemoteInterface.DataClasses.ThemeSettings theme)
        {
            // The out parameter takes the remote result, so theme is assigned whenever the call
            // returns normally.
            theme = SessionCallWithConnection(usr, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.GetSystemTheme(sessionStr));
        }

        public static void SetSystemTheme(ZallaLio.RemoteInterface.DataClasses.UserData usr, ZallaLio.RemoteInterface.DataClasses.ThemeSettings theme)
        {
            SessionCallWithConnection(usr, (sessionStr) => EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SetSystemTheme(sessionStr, theme));
        }
    }
}

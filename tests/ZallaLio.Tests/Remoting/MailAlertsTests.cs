using System;
using System.Collections.Generic;
using EvbeDex.Events;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailAlertsTests
    {
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
        private readonly string email = "ivy@" + ServerStore.Domain;

        public MailAlertsTests(ServerStore store)
        {
        }

        [Fact]
        public void UserAlertProfileIsAddedUpdatedAndRemoved()
        {
            Mail mail = new Mail();
            AlertProfile profile = new AlertProfile { Name = "pager", DoEmail = true, EmailAddress = "pager@remote.test" };
            try
            {
                mail.AddUserAlertProfile(session, email, profile);
                Assert.Equal("pager@remote.test", mail.GetUserAlertProfile(session, email, profile.Uid.ToUpperInvariant()).EmailAddress);

                mail.UpdateUserAlertProfile(session, email, new AlertProfile { Uid = profile.Uid, Name = "pager", DoSMS = true, SMSAddress = "sms@remote.test" });
                AlertProfile back = mail.GetUserAlertProfiles(session, email).Find(p => p.Uid == profile.Uid);
                Assert.True(back.DoSMS);
                Assert.False(back.DoEmail);
            }
            finally
            {
                mail.RemoveUserAlertProfile(session, email, profile.Uid);
            }
            Assert.Null(mail.GetUserAlertProfile(session, email, profile.Uid));
        }

        [Fact]
        public void OnlyDuePopupsCountAsActiveAlerts()
        {
            Mail mail = new Mail();
            PopupAlertItem due = new PopupAlertItem("due", "text", DateTime.UtcNow.AddMinutes(-5));
            PopupAlertItem snoozed = new PopupAlertItem("snoozed", "text", DateTime.UtcNow.AddMinutes(-5)) { SnoozeTimeUTC = DateTime.UtcNow.AddHours(1) };
            try
            {
                mail.SetUsersPopupAlerts(session, email, new List<PopupAlertItem> { due, snoozed });
                Assert.Equal(2, mail.GetUsersPopupAlerts(session, email).Count);

                Dictionary<string, int> active = mail.CheckForActiveAlerts(null, new List<string> { email, "bob@" + ServerStore.Domain, "nobody@" + ServerStore.Domain });
                Assert.Equal(1, active.Count);
                Assert.Equal(1, active[email]);
            }
            finally
            {
                mail.SetUsersPopupAlerts(session, email, new List<PopupAlertItem>());
            }
        }
    }
}

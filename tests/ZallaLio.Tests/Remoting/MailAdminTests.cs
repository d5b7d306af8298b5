using System;
using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.EmailReports;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailAdminTests
    {
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public MailAdminTests(ServerStore store)
        {
        }

        [Fact]
        public void AddedUserGroupIsListedForItsMembersOnly()
        {
            Mail mail = new Mail();
            mail.AddUserGroup(session, ServerStore.Domain, new UserGroup("", "Admin test group", new[] { "alice", "bob" }, false));
            UserGroup group = mail.GetUserGroupCollection(session, ServerStore.Domain).customUserGroups.Single(g => g.name == "Admin test group");
            try
            {
                Assert.Equal(new[] { "alice", "bob" }, mail.GetUserGroup(session, ServerStore.Domain, group.guid).userNames);
                Assert.Contains(mail.GetUserGroupsByUser(session, ServerStore.Domain, "bob", false), g => g.guid == group.guid);
                Assert.DoesNotContain(mail.GetUserGroupsByUser(session, ServerStore.Domain, "carol", false), g => g.guid == group.guid);
            }
            finally
            {
                mail.RemoveUserGroup(session, ServerStore.Domain, group.guid);
            }
            Assert.Null(mail.GetUserGroup(session, ServerStore.Domain, group.guid));
        }

        [Fact]
        public void ADamagedScheduledReportsFileIsNotOverwritten()
        {
            string file = Path.Combine(Path.GetTempPath(), "ScheduledReports-" + Guid.NewGuid().ToString("N") + ".xml");
            string damaged = "<ScheduledReports><ScheduledEmailReport><idEmailReport>r1</idEmailReport><frequency>Daily</frequency></ScheduledEmailReport>"
                + "<ScheduledEmailReport><idEmailReport>r2";
            File.WriteAllText(file, damaged);
            try
            {
                Assert.ThrowsAny<Exception>(() => new ScheduledReportManager(file).RemoveEmailReport("r3"));
                Assert.Equal(damaged, File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

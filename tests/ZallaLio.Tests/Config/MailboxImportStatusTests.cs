using System.Linq;
using Xunit;
using ZallaLio.Config;
using ZallaLio.Config.MailRetrieval;

namespace ZallaLio.Tests.Config
{
	public class MailboxImportStatusTests
	{
		[Fact]
		public void ImportIsDoneOnlyWhenEveryRequestedKindIs()
		{
			MailboxImportStatus status = new MailboxImportStatus("Gmail", MailboxImportItem.Email | MailboxImportItem.Contacts);
			Assert.Equal(new[] { "contacts", "email" }, status.Status.Keys.OrderBy(k => k).ToArray());

			status.SetValue("email", 12, true);
			Assert.False(status.Status.All(s => s.Value.Done));
			Assert.Equal(12, status.Status["email"].NumberImported);

			status.SetValue("notes", 3, false);
			status.SetAsDone();
			Assert.True(status.Status.All(s => s.Value.Done));
			Assert.Equal(3, status.Status["notes"].NumberImported);
		}
	}
}

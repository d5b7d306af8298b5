using System.IO;
using EvbeDex.Common.IO.Logging;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class RemotingTrackerTests
	{
		[Fact]
		public void StopWritesOneLinePerCallName()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			try
			{
				RemotingTracker.Enabled = true;
				RemotingTrackerSummary.Start(folder);
				using (new RemotingTracker("GetAddressBook")) { }
				using (new RemotingTracker("GetAddressBook")) { }
				using (new RemotingTracker()) { }
				RemotingTrackerSummary.Stop();

				string[] lines = File.ReadAllLines(Path.Combine(folder, "remotingTracker.log"));
				Assert.Equal(2, lines.Length);
				Assert.Contains(lines, l => l.Contains(" GetAddressBook calls=2 "));
				Assert.Contains(lines, l => l.Contains(" StopWritesOneLinePerCallName calls=1 "));
			}
			finally
			{
				RemotingTracker.Enabled = false;
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}
	}
}

using System.IO;
using EvbeDex.Common.Logging;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class LogTests
	{
		[Fact]
		public void FlushWritesTheKeptLinesAtOrAboveItsLevel()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			string path = Path.Combine(folder, "cyren.log");
			try
			{
				Log log = new Log(path, LogLevels.Information);
				log.Add("first", LogLevels.Information);
				log.Add("hidden", LogLevels.Verbose);
				log.Add("second", LogLevels.Warning);
				Assert.False(File.Exists(path));
				log.Flush();
				log.Flush();

				string[] lines = File.ReadAllLines(path);
				Assert.Equal(2, lines.Length);
				Assert.EndsWith(" [Information] first", lines[0]);
				Assert.EndsWith(" [Warning] second", lines[1]);
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}
	}
}

using System;
using System.IO;
using EvbeDex.ZallaLio;
using Xunit;

namespace ZallaLio.Tests.Service
{
	public class ServerStatManagerTests
	{
		// A frame written to its ten-minute slot reads back, from the file on disk, under the same
		// stat types: a gauge as its average, a counter one higher than counted, an unreported
		// counter as 0.
		[Fact]
		public void WrittenFrameReadsBackByStatType()
		{
			string dir = Path.Combine(Path.GetTempPath(), "serverstats-" + Guid.NewGuid().ToString("N"));
			try
			{
				int slot = ServerStatManager.CalculateSlotOffset(3, 14, 37);
				Assert.Equal(375, slot);

				ServerStatsFrame frame = new ServerStatsFrame(2024, 3, slot);
				frame.cpu.AddSample(10);
				frame.cpu.AddSample(20);
				frame.messagesIncoming = 5;
				new ServerStatManager(dir).WriteStats(frame, 2024, 3, slot);

				ServerStatManagerFileReadItem[] read = new ServerStatManager(dir).ReadStats(
					new[] { ServerStatType.CPU, ServerStatType.MessagesIn, ServerStatType.MessagesOut },
					new DateTime(2024, 3, 3, 14, 30, 0), new DateTime(2024, 3, 3, 14, 39, 59));

				Assert.Equal(new[] { 15 }, read[0].results);
				Assert.Equal(new[] { 6 }, read[1].results);
				Assert.Equal(new[] { 0 }, read[2].results);
			}
			finally
			{
				if (Directory.Exists(dir))
					Directory.Delete(dir, true);
			}
		}

		// A month file left in the older "yyyymm" name form is skipped when the directory is
		// read, so stats are still written and read back.
		[Fact]
		public void OlderMonthFileNameDoesNotStopStats()
		{
			string dir = Path.Combine(Path.GetTempPath(), "serverstats-" + Guid.NewGuid().ToString("N"));
			try
			{
				Directory.CreateDirectory(dir);
				File.WriteAllBytes(Path.Combine(dir, "202402.stat3"), new byte[0]);
				int slot = ServerStatManager.CalculateSlotOffset(3, 14, 37);
				ServerStatsFrame frame = new ServerStatsFrame(2024, 3, slot);
				frame.messagesIncoming = 5;
				ServerStatManager manager = new ServerStatManager(dir);
				manager.WriteStats(frame, 2024, 3, slot);

				ServerStatManagerFileReadItem[] read = manager.ReadStats(new[] { ServerStatType.MessagesIn },
					new DateTime(2024, 3, 3, 14, 30, 0), new DateTime(2024, 3, 3, 14, 39, 59));

				Assert.Equal(new[] { 6 }, read[0].results);
			}
			finally
			{
				if (Directory.Exists(dir))
					Directory.Delete(dir, true);
			}
		}
	}
}

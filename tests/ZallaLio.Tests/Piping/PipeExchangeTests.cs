using System;
using System.Collections.Generic;
using System.Threading;
using ZallaLio.Piping;
using Xunit;

namespace ZallaLio.Tests.Piping
{
	public class PipeExchangeTests
	{
		[Fact]
		public void EveryMessageSentArrivesWhole()
		{
			string pipe = "zl-test-" + Guid.NewGuid().ToString("N");
			List<string> received = new List<string>();
			PipeServer server = new PipeServer();
			server.PipeMessage += data => { lock (received) { received.Add(data); Monitor.PulseAll(received); } };
			server.Listen(pipe);

			PipeClient client = new PipeClient();
			// Sent back to back: each connection must reach the listener, none is dropped between two.
			for (int i = 0; i < 20; i++)
			{
				Assert.True(client.Send("c05 ping " + i + " ~%!#~ é", pipe, 5000));
			}

			lock (received)
			{
				while (received.Count < 20 && Monitor.Wait(received, 5000)) { }
				Assert.Equal(20, received.Count);
				Assert.Contains("c05 ping 7 ~%!#~ é", received);
			}
		}

		[Fact]
		public void SendWithoutListenerFailsAndLogs()
		{
			PipeClient client = new PipeClient();
			List<bool> notify = new List<bool>();
			client.LogEvent += (text, tell) => notify.Add(tell);

			Assert.False(client.Send("c05", "zl-test-nobody-" + Guid.NewGuid().ToString("N"), 300));
			Assert.Equal(new[] { false }, notify);
		}
	}
}

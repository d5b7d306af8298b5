using System;
using System.IO;
using EvbeDex.Spam.Commtouch;
using Xunit;

namespace ZallaLio.Tests.Piping
{
	public class CyrenClientRelayTests
	{
		[Fact]
		public void ServiceStartsCyrenClientWhichRelaysPingAndAnswersScan()
		{
			Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CyrenClient.exe")), "CyrenClient.exe must be built beside the tests");

			CommtouchDaemon.LicenseDetails = new CommtouchLicenseDetails("", "1.0.0", "ZallaLio", CommtouchCapability.SpamDefense);
			CommtouchDaemon.Instance.Reinitialize();
			Assert.True(CommtouchDaemon.Instance.Ping(10000));

			string message = Path.GetTempFileName();
			File.WriteAllText(message, "Received: from helo.example (host [192.0.2.1]) by mx with SMTP;\r\nSubject: hi\r\n\r\nbody\r\n");
			CommtouchMessageResult result = new CommtouchClientInterface().ProcessMessage(message, new[] { "a@b.example" }, new string[0], new global::ZallaLio.Config.Spam.CommtouchSettings());
			File.Delete(message);

			// The stand-in engine refuses every licence, so CyrenClient answers e10 with its error.
			Assert.True(result.Error);
			Assert.Equal("The engine is not initialized: no valid licence.", result.ErrorText);
		}
	}
}

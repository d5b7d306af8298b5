using EvbeDex.LicensingEx;
using EvbeDex.LicensingEx.Storage.ActivationDetails;
using Xunit;

namespace ZallaLio.Tests.EvbeDex
{
	// No key is ever accepted: an empty or any other activation string reads as no licence,
	// and activation always refuses.
	public class LicenseTests
	{
		[Theory]
		[InlineData("")]
		[InlineData("ZALLALIO-ENT-0000-0000")]
		public void NoActivationStringGivesALicence(string activation)
		{
			License license = new License(activation);

			Assert.False(license.IsActivated);
			Assert.True(license.IsExpired);
			Assert.Equal("", license.LicenseKey);
			Assert.Equal(0, license.MaxSites);
			Assert.Null(license.ActiveSyncAddon);
			Assert.Null(license.CommtouchAntiSpamAddon);
		}

		[Fact]
		public void ActivationIsRefused()
		{
			ActivationResult result = new License("").Activate(License.GetActivationUrl(true), new ActivationInputs { LicenseKey = "ANY" });

			Assert.False(result.Result);
			Assert.False(DailyStats.SendMailLicenseStatistics(License.GetActivationUrl(true), new MailLicenseStatisticsData()).Result);
			Assert.False(Encryption.Verify("REVOKEANY", "c2lnbmF0dXJl"));
		}
	}
}

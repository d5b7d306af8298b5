using System.Text.RegularExpressions;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The system admin's incoming gateway list (SystemAdmin/frmSmartHosts.aspx) as the web host serves it.
	[Collection("Servers")]
	public class GatewayListTests
	{
		private static readonly int port = SiteBrowser.HostSite();

		// A gateway added on frmSmartHost.aspx is listed with its type, its edit link and its check box;
		// Delete with its box checked removes it.
		[Fact]
		public void AddedGatewayIsListedAndDeleted()
		{
			SiteBrowser admin = new SiteBrowser(port);
			admin.Get("login.aspx");
			admin.Post("login.aspx", "ctl00$MPH$btnLogin", "ctl00$MPH$txtUserName=admin", "ctl00$MPH$txtPassword=admin");
			admin.Get("SystemAdmin/frmSmartHost.aspx");
			admin.Post("SystemAdmin/frmSmartHost.aspx", "ctl00$BPH$btnSave", "ctl00$MPH$txtIPAddress_SettingText=127.0.0.45");

			Match row = Regex.Match(admin.Html, "data-id=\"(\\w+)\"[^>]*><td class=\"hgCheck\"><input[^>]*/></td><td>127\\.0\\.0\\.45</td><td>(.*?)</td>");
			Assert.True(row.Success, admin.Html);
			Assert.Contains("[@BackupMX]", row.Groups[2].Value);
			string guid = row.Groups[1].Value;
			Assert.Contains("frmSmartHost.aspx?edit=" + guid, admin.Html);

			admin.Post("SystemAdmin/frmSmartHosts.aspx", "ctl00$BPH$btnDelete", "ctl00$MPH$HyperGrid1$cb=" + guid);
			Assert.DoesNotContain("127.0.0.45", admin.Html);
		}
	}
}

using System.IO;
using global::EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.Bindings;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The bindings pages (frmBindings, frmBinding, frmBindingPort): the check of a port's certificate file.
	[Collection("Servers")]
	public class BindingsCertificateCheckTests
	{
		private readonly ServerStore store;

		public BindingsCertificateCheckTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void VerifyCertificateTellsAMissingFileFromOneThatIsNoCertificate()
		{
			Mail mail = new Mail();
			string session = MailSessionTests.Login(mail, "admin", "admin").sessionStr;
			string path = Path.Combine(store.Root, "not-a-certificate.pfx");

			Assert.Equal(CertificateTestResult.FileNotFound, mail.VerifyCertificate(session, path, "pw"));
			File.WriteAllText(path, "this is no certificate");
			try
			{
				Assert.Equal(CertificateTestResult.NotValid, mail.VerifyCertificate(session, path, "pw"));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}

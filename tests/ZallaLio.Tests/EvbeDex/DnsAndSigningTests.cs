using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using EvbeDex.DNS;
using EvbeDex.MailSigning;
using EvbeDex.MailSigning.DKIM;
using EvbeDex.ZallaLio.DnsLookupLib;
using SPFChecker = EvbeDex.ZallaLio.SPF.SPFChecker;
using SPFCheckResultType = EvbeDex.ZallaLio.SPF.SPFCheckResultType;
using SRS = EvbeDex.ZallaLio.SPF.SRS;
using Xunit;

namespace ZallaLio.Tests.EvbeDex
{
	// Lookups and signature checks go through DnsLookupLib to the fake name server.
	public class DnsAndSigningTests : IDisposable
	{
		private const string Message = "From: Ann <ann@example.test>\r\nTo: bob@example.org\r\nSubject: Hello  there\r\n\r\nHi Bob,\r\n\r\nsee you.\r\n\r\n";
		private readonly FakeDnsServer dns = new FakeDnsServer();
		private readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024);

		public DnsAndSigningTests()
		{
			DnsLookup.dnsServers = new[] { "127.0.0.1" };
			MXLookup.dnsLookupType = DnsLookupOption.UsePrimaryTryOthers;
			string pem = PemHelper.GetPemFromPublicRsaKey(rsa);
			string key = pem.Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "").Replace("\r\n", "");
			dns.Txt["sel._domainkey.example.test"] = "v=DKIM1; k=rsa; p=" + key;
		}

		public void Dispose()
		{
			dns.Dispose();
		}

		[Fact]
		public void MxRecordsComeByPreferenceWithTheirAddresses()
		{
			dns.Mx["example.test"] = new List<KeyValuePair<int, string>>
			{
				new KeyValuePair<int, string>(20, "mx2.example.test"),
				new KeyValuePair<int, string>(10, "mx1.example.test")
			};
			dns.A["mx1.example.test"] = "192.0.2.10";

			MXRecord[] records = MXLookup.Lookup("example.test");

			Assert.Equal(new[] { "mx1.example.test", "mx2.example.test" }, Array.ConvertAll(records, r => r.exchange));
			Assert.Equal("192.0.2.10", records[0].IP);
			Assert.Empty(MXLookup.Lookup("nomx.example.test"));
		}

		[Fact]
		public void DkimSignatureVerifiesAndAChangedBodyFails()
		{
			string message = Message;
			DkimSignatureField field = new DkimSignatureField { domain = "example.test", selector = "sel" };
			Assert.True(DKIM.TryGetSignature(ref message, field, rsa, new MessageSigningArgs()));

			string signed = field.GetHeaderString() + "\r\n" + Message;
			Assert.Equal(VerificationResult.Pass, DKIM.VerifySignature(ref signed));

			string tampered = signed.Replace("see you", "pay me");
			Assert.Equal(VerificationResult.Fail, DKIM.VerifySignature(ref tampered));

			string unsigned = Message;
			Assert.Equal(VerificationResult.NotSigned, DKIM.VerifySignature(ref unsigned));
		}

		[Fact]
		public void SimpleCanonicalizationKeepsWhitespaceSignificant()
		{
			string message = Message;
			DkimSignatureField field = new DkimSignatureField
			{
				domain = "example.test",
				selector = "sel",
				canonicalizationAlgorithm_Header = CanonicalizationAlgorithm.SimplePolicies,
				canonicalizationAlgorithm_Body = CanonicalizationAlgorithm.SimplePolicies,
				hashAlgorithm = global::EvbeDex.MailSigning.HashAlgorithm.Sha1
			};
			DKIM.TryGetSignature(ref message, field, rsa, new MessageSigningArgs { headerOption = MessageSigningHeaderOptions.Specified, specifiedHeaders = new[] { "subject" } });
			string signed = field.GetHeaderString() + "\r\n" + Message;

			string respaced = signed.Replace("Hello  there", "Hello there");
			Assert.Equal(VerificationResult.Pass, DKIM.VerifySignature(ref signed));
			Assert.Equal(VerificationResult.Fail, DKIM.VerifySignature(ref respaced));
		}

		[Fact]
		public void DomainKeysSignatureVerifies()
		{
			string message = Message;
			global::EvbeDex.MailSigning.DomainKeys.DomainKeySignatureField field = new global::EvbeDex.MailSigning.DomainKeys.DomainKeySignatureField { domain = "example.test", selector = "sel" };
			Assert.True(global::EvbeDex.MailSigning.DomainKeys.DomainKeys.TryGetSignature(ref message, field, rsa));

			string signed = field.GetHeaderString() + "\r\n" + Message;
			Assert.Equal(VerificationResult.Pass, global::EvbeDex.MailSigning.DomainKeys.DomainKeys.VerifySignature(ref signed));
		}

		// A %{d2} macro in a sender policy keeps the domain's two rightmost labels.
		[Fact]
		public void SpfMacroWithALabelCountKeepsTheRightmostLabels()
		{
			dns.Txt["mail.a.spfmacro.test"] = "v=spf1 a:%{d2} -all";
			dns.A["spfmacro.test"] = "192.0.2.7";
			SPFChecker checker = new SPFChecker("192.0.2.7", "ann@mail.a.spfmacro.test", "mail.a.spfmacro.test", "ann@mail.a.spfmacro.test");

			checker.DoCheck();

			Assert.Equal(SPFCheckResultType.Pass, checker.result);
		}

		// A rewritten sender address keeps the day it was made: a bounce to it is accepted for a
		// few days, also when it comes back through a second forwarder, and refused weeks later.
		[Fact]
		public void RewrittenSenderAddressKeepsItsDay()
		{
			string first = new SRS.SRS0 { TT = SrsStamp(DateTime.UtcNow.AddDays(-1)), OriginalSenderServer = "example.org", OriginalSenderUser = "ann", SendingServer = "fwd.test" }.ToString();
			Assert.Equal("ann@example.org", SRS.UnWrapToBounce(first, "fwd.test"));
			Assert.Equal(first, SRS.UnWrapToBounce(SRS.WrapToForward(first, "next.test"), "next.test"));

			string old = new SRS.SRS0 { TT = SrsStamp(DateTime.UtcNow.AddDays(-30)), OriginalSenderServer = "example.org", OriginalSenderUser = "ann", SendingServer = "fwd.test" }.ToString();
			Assert.Throws<Exception>(() => SRS.UnWrapToBounce(old, "fwd.test"));
		}

		// The day stamp SRS addresses carry: two base-32 digits of a day count modulo 1024.
		private static string SrsStamp(DateTime day)
		{
			const string digits = "0123456789ACDEFHJKLMNPQRSTUVWXYZ";
			int stamp = (day.Year * 366 + day.DayOfYear + 124) % 1024;
			return "" + digits[stamp / 32] + digits[stamp % 32];
		}
	}
}

using System.IO;
using EvbeDex.ZallaLio.Mime;
using Xunit;

namespace ZallaLio.Tests.Mime
{
	public class MimeReaderTests
	{
		private const string Message =
			"Return-Path: <alice@example.test>\r\n" +
			"Received: from mx.example.test ([127.0.0.1]) by local\r\n" +
			"From: Alice <alice@example.test>\r\n" +
			"Subject: Hello\r\n" +
			"  folded\r\n" +
			"MIME-Version: 1.0\r\n" +
			"Content-Type: multipart/alternative; boundary=\"b1\"\r\n" +
			"\r\n" +
			"preamble\r\n" +
			"--b1\r\n" +
			"Content-Type: text/plain; charset=us-ascii\r\n" +
			"\r\n" +
			"Plain Body Text\r\n" +
			"--b1\r\n" +
			"Content-Type: text/html\r\n" +
			"\r\n" +
			"<p>html</p>\r\n" +
			"--b1--\r\n";

		[Fact]
		public void ReadsHeaderAndParts()
		{
			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllText(path, Message);
				MimeReader reader = new MimeReader(path);

				Assert.Equal("Hello folded", reader.Header["Subject"]);
				Assert.Equal("alice@example.test", reader.Header.ReturnPath);
				Assert.Equal("127.0.0.1", reader.Header.SendersIP);

				MimePart main = reader.MainPart;
				Assert.Equal("multipart", main.Header.ContentType);
				Assert.Equal("alternative", main.Header.ContentSubtype);
				Assert.Equal(2, main.Parts.Count);
				Assert.Equal("plain", main.Parts[0].Header.ContentSubtype);
				Assert.Equal("html", main.Parts[1].Header.ContentSubtype);
				Assert.True(reader.Contains("body text"));
				Assert.False(reader.Contains("absent words"));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void ContainsTextSearchesTextPartsWithOrWithoutWildcards()
		{
			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllText(path, Message);
				MimeReader reader = new MimeReader(path);

				Assert.True(reader.ContainsText(new[] { "absent", "BODY TEXT" }, false));
				Assert.True(reader.ContainsText(new[] { "plain*text" }, true));
				Assert.False(reader.ContainsText(new[] { "body" }, true));
				Assert.False(reader.ContainsText(new[] { "preamble" }, false));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void SendersIPSkipsTheServersOwnGateways()
		{
			RFC2822Header header = new RFC2822Header(
				"Received: from gw.example.test ([10.0.0.5]) by local\r\n" +
				"Received: from client.example.test ([192.0.2.7]) by gw\r\n" +
				"Subject: hi\r\n\r\n");
			global::EvbeDex.ZallaLio.MailStore.IPRange[] gateways = { new global::EvbeDex.ZallaLio.MailStore.IPRange("10.0.0.1", "10.0.0.9") };

			Assert.Equal("10.0.0.5", header.SendersIP);
			Assert.Equal("192.0.2.7", header.GetSendersIP(gateways));
		}

		[Fact]
		public void PartWithoutContentTypeTakesDefault()
		{
			string text = "Content-Transfer-Encoding: 7bit\r\n\r\n";
			MimeHeader header = new MimeHeader(ref text, "text", "plain");

			Assert.Equal("text", header.ContentType);
			Assert.Equal("plain", header.ContentSubtype);
			Assert.Equal("7bit", header["content-transfer-encoding"].Value);
		}

		[Fact]
		public void DigestEntryWithoutContentTypeHoldsAPlainTextMessage()
		{
			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllText(path,
					"Content-Type: multipart/digest; boundary=\"d1\"\r\n" +
					"\r\n" +
					"--d1\r\n" +
					"\r\n" +
					"From: Bob <bob@example.test>\r\n" +
					"Subject: first\r\n" +
					"\r\n" +
					"Body one\r\n" +
					"--d1--\r\n");
				MimePart entry = (MimePart)Assert.Single(new MimeReader(path).MainPart.Parts);
				Assert.Equal("message", entry.Header.ContentType);

				MimePart message = (MimePart)Assert.Single(entry.Parts);
				Assert.Equal("text", message.Header.ContentType);
				Assert.Equal("plain", message.Header.ContentSubtype);
				Assert.Empty(message.Parts);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void UnquotedDisplayNameKeepsAllItsWords()
		{
			RFC2822Address address = new RFC2822AddressLine("John Q Smith <john@example.test>").Addresses[0];

			Assert.Equal("John Q Smith", address.displayName);
			Assert.Equal("john", address.localPart);
			Assert.Equal("example.test", address.domain);
		}

		[Fact]
		public void SettingReturnPathReplacesTheOneThereIs()
		{
			RFC2822Header header = new RFC2822Header("Return-Path: <a@example.test>\r\nSubject: hi\r\n\r\n");
			header["Return-Path"] = "<b@example.test>";

			Assert.Equal("Return-Path: <b@example.test>\r\nSubject: hi\r\n\r\n", header.ToString());
			Assert.Equal("b@example.test", header.ReturnPath);
		}
	}
}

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
		public void PartWithoutContentTypeTakesDefault()
		{
			string text = "Content-Transfer-Encoding: 7bit\r\n\r\n";
			MimeHeader header = new MimeHeader(ref text, "text", "plain");

			Assert.Equal("text", header.ContentType);
			Assert.Equal("plain", header.ContentSubtype);
			Assert.Equal("7bit", header["content-transfer-encoding"].Value);
		}
	}
}

using System;
using System.IO;
using global::EvbeDex.Common.MIME;
using global::EvbeDex.ZallaLio.Mime;
using Xunit;

namespace ZallaLio.Tests.Web
{
	/// <summary>
	/// The MIME members ActiveSync's SmartForward and SmartReply build on: a device's message is read
	/// for its bodies and attachments, and a new message carries the attachments over as they stand.
	/// </summary>
	public class ActiveSyncSmartForwardMimeTests
	{
		private const string Message =
			"From: Alice <alice@example.test>\r\n" +
			"To: bob@example.test\r\n" +
			"Subject: Hello\r\n" +
			"MIME-Version: 1.0\r\n" +
			"Content-Type: multipart/mixed; boundary=\"b1\"\r\n" +
			"\r\n" +
			"--b1\r\n" +
			"Content-Type: text/plain; charset=\"utf-8\"\r\n" +
			"Content-Transfer-Encoding: quoted-printable\r\n" +
			"\r\n" +
			"caf=C3=A9 au lait=\r\n" +
			" please\r\n" +
			"--b1\r\n" +
			"Content-Type: text/html; charset=utf-8\r\n" +
			"Content-Transfer-Encoding: base64\r\n" +
			"\r\n" +
			"PHA+Y2Fmw6k8L3A+\r\n" +
			"--b1\r\n" +
			"Content-Type: text/plain; name=\"notes.txt\"\r\n" +
			"Content-Disposition: attachment; filename=\"notes.txt\"\r\n" +
			"Content-Transfer-Encoding: base64\r\n" +
			"\r\n" +
			"bm90ZXM=\r\n" +
			"--b1--\r\n";

		[Fact]
		public void BodiesAreTheTextPartsThatAreNoAttachmentAndDecodeInTheirCharset()
		{
			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllText(path, Message);
				MimeReader reader = new MimeReader(path);
				global::EvbeDex.ZallaLio.Mime.MimePart plain = reader.MainPart.Parts[0];
				global::EvbeDex.ZallaLio.Mime.MimePart html = reader.MainPart.Parts[1];
				global::EvbeDex.ZallaLio.Mime.MimePart attachment = reader.MainPart.Parts[2];

				Assert.True(plain.IsPrimaryPlainTextPart);
				Assert.False(plain.IsPrimaryHtmlPart);
				Assert.True(html.IsPrimaryHtmlPart);
				Assert.False(attachment.IsPrimaryPlainTextPart);
				Assert.False(reader.MainPart.IsPrimaryPlainTextPart);

				Assert.Equal("caf\u00e9 au lait please\r\n", reader.GetTextPartExact(plain));
				Assert.Equal("<p>caf\u00e9</p>", reader.GetTextPartExact(html));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void CopiedPartIsWrittenAsItStandsAndAFileAttachmentInBase64()
		{
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
				MimeMessageCreator mmc = new MimeMessageCreator("multipart", "mixed");
				mmc.SetHeader("From", "alice@example.test");
				mmc.BCC = "hidden@example.test";
				global::EvbeDex.Common.MIME.MimePart copied = new global::EvbeDex.Common.MIME.MimePart("text", "plain", 65001, MIMETransferEncoding.ThirtyTwoBitLinefeeds);
				copied.SetHeader("Content-Type", "text/plain; name=\"notes.txt\"");
				copied.SetHeader("Content-Transfer-Encoding", "base64");
				copied.Data = "bm90ZXM=\r\n";
				mmc.Parts.Add(copied);
				mmc.Parts.Add(new global::EvbeDex.Common.MIME.MimePart(file, "photo.png", string.Empty));

				string text = mmc.ToString();

				Assert.Equal(1, text.Split(new[] { "From: " }, StringSplitOptions.None).Length - 1);
				Assert.DoesNotContain("hidden@example.test", text);
				Assert.Contains("Content-Type: text/plain; name=\"notes.txt\"\r\nContent-Transfer-Encoding: base64\r\n\r\nbm90ZXM=\r\n", text);
				Assert.Contains("Content-Type: image/png;\r\n\tname=\"photo.png\"\r\nContent-Transfer-Encoding: base64\r\n\r\nAQID\r\n", text);
				Assert.Contains("Content-Disposition: attachment;\r\n\tfilename=\"photo.png\"\r\n", text);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}

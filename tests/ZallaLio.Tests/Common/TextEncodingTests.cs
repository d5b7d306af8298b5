using System.Text;
using EvbeDex.Common.MIME;
using EvbeDex.Common.Text;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class TextEncodingTests
	{
		[Fact]
		public void DecodesEncodedWordsAndJoinsAdjacentOnes()
		{
			Assert.Equal("Grüße aus Köln", CommonTextConverter.FindAndDecodeWords("=?utf-8?B?R3LDvMOfZQ==?= =?iso-8859-1?Q?_aus_K=F6ln?="));
			Assert.Equal("plain text", CommonTextConverter.FindAndDecodeWords("plain text"));
			Assert.Equal("", CommonTextConverter.FindAndDecodeWords(null));
		}

		[Fact]
		public void QuotedPrintableRoundTripsWithSoftBreaks()
		{
			string text = "Prix: 10 € = dix euros " + new string('x', 100) + "\r\nfin ";
			string qp = MimeEncoder.EncodeToQuotedPrintable(text, Encoding.UTF8);

			foreach (string line in qp.Split('\n'))
				Assert.True(line.TrimEnd('\r').Length <= 76);
			Assert.Contains("=E2=82=AC", qp);
			Assert.EndsWith("fin=20", qp);
			Assert.Equal(text, TextEncodingConverter.DecodeQuotedPrintable(qp, Encoding.UTF8));
		}

		[Fact]
		public void HeaderStringIsEncodedOnlyWhenNotAscii()
		{
			Assert.Equal("Hello", global::EvbeDex.Common.Text.Encoder.EncodeHeaderString("Hello", Encoding.UTF8.CodePage, "Subject: ").text);

			string subject = "Réunion " + new string('é', 60);
			EncodedResult result = global::EvbeDex.Common.Text.Encoder.EncodeHeaderString(subject, Encoding.UTF8.CodePage, "Subject: ");
			Assert.StartsWith("=?utf-8?B?", result.text);
			Assert.Contains("\r\n ", result.text);
			Assert.Equal(subject, CommonTextConverter.FindAndDecodeWords(result.text));
		}

		[Fact]
		public void FormatWithBracketsEncodesOnlyNonAsciiNames()
		{
			Assert.Equal("<jo@example.test>", new EmailAddress("", "jo@example.test").FormatWithBrackets);
			Assert.Equal("\"Jo\" <jo@example.test>", new EmailAddress("Jo", "jo@example.test").FormatWithBracketsEncoded(65001));
			string encoded = new EmailAddress("J\u00f6", "jo@example.test").FormatWithBracketsEncoded(65001);
			Assert.StartsWith("=?utf-8?B?", encoded);
			Assert.Equal("J\u00f6 <jo@example.test>", global::EvbeDex.Common.Text.Encoder.DecodeHeaderString(encoded));
		}
	}
}

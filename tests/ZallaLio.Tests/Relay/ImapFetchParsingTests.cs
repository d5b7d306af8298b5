using System.Collections.Generic;
using EvbeDex.IMAPClient;
using Xunit;

namespace ZallaLio.Tests.Relay
{
    public class ImapFetchParsingTests
    {
        private static ImapClientResponseLine Line(string text)
        {
            // As the client reads them: without the line break, counting its two bytes.
            return new ImapClientResponseLine(text, text.Length + 2);
        }

        [Fact]
        public void FetchLiteralBecomesTheBody()
        {
            string body = "Subject: x\r\n\r\nhi\r\n";
            ImapClientResponseLine[] lines =
            {
                Line("* 1 FETCH (UID 7 FLAGS (\\Seen) RFC822.SIZE 17 BODY[] {" + body.Length + "}"),
                Line("Subject: x"),
                Line(""),
                Line("hi"),
                Line(")"),
                Line("* 2 FETCH (UID 9 FLAGS ())")
            };

            Dictionary<int, MetaMessage> messages = Utility.ParseFetch(lines);

            Assert.Equal(new[] { 7, 9 }, new List<int>(messages.Keys).ToArray());
            Assert.Equal(body, messages[7].Body);
            Assert.Equal("", messages[9].Body);
        }

        [Fact]
        public void ListLineSplitsIntoFlagsDelimiterAndName()
        {
            List<string> pieces = Utility.IntelligentSplitWithParenth("* LIST (\\HasNoChildren \\Marked) \"/\" \"Sent Items\"");

            Assert.Equal(new[] { "*", "LIST", "(\\HasNoChildren \\Marked)", "/", "Sent Items" }, pieces.ToArray());
            Assert.Equal("(\\Seen)", Utility.ExtractParams("* 3 FETCH (UID 12 FLAGS (\\Seen))")["FLAGS"]);
        }
    }
}

using System.IO;
using System.Xml;
using Xunit;
using ZallaLio.Config;
using ZallaLio.Config.MessageArchive;
using ZallaLio.Config.Spam;

namespace ZallaLio.Tests.Config
{
	public class ArchiveAndSpamSettingsTests
	{
		// Writes one element with save, then reads it back from just after its start tag, as the
		// settings loader does.
		private static XmlTextReader WriteAndOpen(System.Action<XmlTextWriter> save)
		{
			StringWriter text = new StringWriter();
			using (XmlTextWriter writer = new XmlTextWriter(text))
				save(writer);
			XmlTextReader reader = new XmlTextReader(new StringReader(text.ToString()));
			reader.MoveToContent();
			return reader;
		}

		[Fact]
		public void ArchiveRuleRoundTripsAndNeedsADomain()
		{
			MessageArchiveRule rule = new MessageArchiveRule("example.test") { archivePath = "/tmp/archive", incoming = true };

			MessageArchiveRule read = MessageArchiveRule.LoadFromXml(WriteAndOpen(rule.SaveToXml));

			Assert.Equal("example.test", read.domain);
			Assert.Equal("/tmp/archive", read.archivePath);
			Assert.True(read.incoming);
			Assert.False(read.outgoing);
			Assert.Null(MessageArchiveRule.LoadFromXml(WriteAndOpen(new MessageArchiveRule().SaveToXml)));
			Assert.Equal("example.test", MessageArchiveRule.GetHashKey(" Example.TEST "));
		}

		[Fact]
		public void SpamAssassinServerKeepsDefaultPortWhenPortIsNotANumber()
		{
			SpamAssassinServer server = new SpamAssassinServer("sa1", "127.0.0.1", 7830, false, true, System.DateTime.MinValue);
			SpamAssassinServer read = SpamAssassinServer.LoadFromXml(WriteAndOpen(w => server.SaveToXml(w, "SpamAssassinServer")), "spamassassinserver");
			Assert.Equal("sa1", read.SpamAssassinServerName);
			Assert.Equal(7830, read.SpamAssassinPort);
			Assert.False(read.Enabled);

			string xml = "<SpamAssassinServer><ip>127.0.0.1</ip><port>lots</port></SpamAssassinServer>";
			XmlTextReader reader = new XmlTextReader(new StringReader(xml));
			reader.MoveToContent();
			Assert.Equal(783, SpamAssassinServer.LoadFromXml(reader, "spamassassinserver").SpamAssassinPort);
		}

		[Fact]
		public void CustomBodyRuleRoundTripsEveryItem()
		{
			CustomBodyRule rule = new CustomBodyRule { RuleName = "pills", RuleType = CustomBodyRuleType.Wildcard, RuleSource = CustomRuleSource.Header, RuleArg = "subject", SpamWeight = 15, MatchMultiple = true };
			rule.RuleItems.Add("cheap*");
			rule.RuleItems.Add("free?");

			CustomBodyRule read = CustomBodyRule.ReadFromXml(WriteAndOpen(rule.WriteToXml));

			Assert.Equal(rule.RuleId, read.RuleId);
			Assert.Equal(CustomBodyRuleType.Wildcard, read.RuleType);
			Assert.Equal(CustomRuleSource.Header, read.RuleSource);
			Assert.Equal("subject", read.RuleArg);
			Assert.Equal(new[] { "cheap*", "free?" }, read.RuleItems.ToArray());
			Assert.Equal(15, read.SpamWeight);
			Assert.True(read.MatchMultiple);
		}

		[Fact]
		public void Ip4rBitmapMatchesOnlyTheRequiredBits()
		{
			Ip4rLookup lookup = new Ip4rLookup("zen", "zen.example.test", "", "127.0.0.4", true);
			Assert.True(lookup.CheckBitMapValue("127.0.0.6"));
			Assert.False(lookup.CheckBitMapValue("127.0.0.2"));
			Assert.False(lookup.CheckBitMapValue("not an ip"));
		}
	}
}

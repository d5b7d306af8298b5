using System;
using System.IO;
using System.Xml;
using Xunit;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using ZallaLio.Config.Gateway;
using ZallaLio.Config.Smarthost;

namespace ZallaLio.Tests.Config
{
	public class RoutingSettingsTests
	{
		[Fact]
		public void GatewayRoundTripsAndHandlesItsPriorities()
		{
			GatewayConfig gateway = new GatewayConfig { guid = "g1", address = "127.0.0.1", port = 2525, priorityLow = 3, priorityHigh = 5 };
			StringWriter text = new StringWriter();
			using (XmlTextWriter writer = new XmlTextWriter(text))
				gateway.SaveToXml(writer);
			XmlTextReader reader = new XmlTextReader(new StringReader(text.ToString()));
			reader.MoveToContent();

			GatewayConfig read = GatewayConfig.LoadFromXml(reader);

			Assert.Equal("127.0.0.1", read.address);
			Assert.Equal(2525, read.port);
			Assert.False(read.HandlesPriority(2));
			Assert.True(read.HandlesPriority(3));
			Assert.True(read.HandlesPriority(5));
			Assert.False(read.HandlesPriority(6));
		}

		[Fact]
		public void SmartHostRoundTripsAndPicksTheActionOfTheSpamLevel()
		{
			SmartHost host = new SmartHost { Type = SmartHostType.DomainForward, Address = "127.0.0.1", DomainsToForward = new[] { "a.test", "b.test" } };
			host.HighAction.Type = SmartHostSpamActionType.Reroute;
			host.HighAction.Value = "spam@a.test";
			StringWriter text = new StringWriter();
			using (XmlTextWriter writer = new XmlTextWriter(text))
				host.ToXml(writer);
			XmlTextReader reader = new XmlTextReader(new StringReader(text.ToString()));
			reader.MoveToContent();

			SmartHost read = SmartHost.FromXml(reader);
			string argument = "";

			Assert.Equal(SmartHostType.DomainForward, read.Type);
			Assert.Equal(new[] { "a.test", "b.test" }, read.DomainsToForward);
			Assert.True(read.SpamChecksEnabled);
			Assert.Equal(SmartHostSpamActionType.Reroute, read.GetSpamAction("high", ref argument));
			Assert.Equal("spam@a.test", argument);
			Assert.Equal(SmartHostSpamActionType.None, read.GetSpamAction("none", ref argument));
		}

		[Fact]
		public void GreylistBypassFileRoundTripsAndIgnoresAnUnknownOption()
		{
			string file = Path.Combine(Path.GetTempPath(), "greylist-" + Guid.NewGuid().ToString("n") + ".xml");
			try
			{
				GreylistBypassConfig config = new GreylistBypassConfig { filterOption = GreyListFilterOption.SpecifiedOnly };
				config.ipList.Add(new IpConfig { ipStr = "127.0.0.1", description = "Local address" });
				config.ipRangeList.Add(new IpRangeConfig("10.0.0.1", "10.0.0.9", "lan"));
				config.SaveToXml(file);

				GreylistBypassConfig read = GreylistBypassConfig.LoadFromXml(file);

				Assert.Equal(GreyListFilterOption.SpecifiedOnly, read.filterOption);
				Assert.Equal("127.0.0.1", read.ipList[0].ipStr);
				Assert.Equal("10.0.0.9", read.ipRangeList[0].endIp);

				File.WriteAllText(file, "<GreylistBypass><FilterOption>Sometimes</FilterOption></GreylistBypass>");
				Assert.Equal(GreyListFilterOption.EveryoneNotSpecified, GreylistBypassConfig.LoadFromXml(file).filterOption);
			}
			finally
			{
				File.Delete(file);
				File.Delete(file.Replace(".xml", "_bak.xml"));
			}
		}

		[Fact]
		public void CalendarLookupSavesAndFindsEntriesByAnyGuidForm()
		{
			string dir = Path.Combine(Path.GetTempPath(), "cfgtest-" + Guid.NewGuid().ToString("n"));
			Directory.CreateDirectory(dir);
			try
			{
				CalendarLookup lookup = new CalendarLookup(dir);
				lookup.Add(new CalendarLookupData { guid = "AB-CD", userName = "jo@example.test", lastAccessed = new DateTime(2020, 1, 2, 3, 4, 5) });
				lookup.Save();

				CalendarLookupData read = new CalendarLookup(dir).Get("{abcd}");

				Assert.Equal("jo@example.test", read.userName);
				Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), read.lastAccessed);
				Assert.Null(new CalendarLookup(dir).Get("ef01"));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}

using System;
using System.IO;
using System.Xml;
using RenbeRix.HelperClasses.Syncing;
using Xunit;

namespace ZallaLio.Tests.Web
{
	/// <summary>
	/// SyncML over WBXML: the server's answer is written with SyncMLWbXmlWriter, a device's message
	/// is read with SyncMLWbXmlParser; what one writes the other reads back.
	/// </summary>
	public class SyncMLTests
	{
		[Fact]
		public void WbXmlMessageReadsBackWithItsMetaNamespace()
		{
			string xml = "<SyncML><SyncHdr><VerDTD>1.1</VerDTD><MsgID>2</MsgID><Target><LocURI>dev-1</LocURI></Target></SyncHdr>" +
				"<SyncBody><Alert><CmdID>3</CmdID><Data>201</Data><Item><Meta><Anchor xmlns='syncml:metinf'><Last>0</Last><Next>42</Next></Anchor></Meta></Item></Alert><Final/></SyncBody></SyncML>";

			byte[] wbxml = new SyncMLWbXmlWriter(SyncMLWbXmlTokens.Get()).Translate(ref xml);
			string read = new SyncMLWbXmlParser(SyncMLWbXmlTokens.Get()).Translate(wbxml);

			Assert.Equal(new byte[] { 0x03, 0x01, 0x6A, 0x00, 0x6D }, new ArraySegment<byte>(wbxml, 0, 5));
			Assert.Contains("<Anchor xmlns=\"syncml:metinf\"><Last>0</Last><Next>42</Next></Anchor>", read);
			Assert.Contains("<Data>201</Data>", read);
			Assert.Contains("<Final />", read);
		}

		[Fact]
		public void DeviceInformationTravelsAsNestedWbXmlInsideData()
		{
			string xml = "<SyncML><SyncBody><Results><CmdID>1</CmdID><Item><DataWBXML><DevInf xmlns='syncml:devinf'><VerDTD>1.1</VerDTD>" +
				"<DataStore><SourceRef>card</SourceRef><Rx-Pref><CTType>text/x-vcard</CTType></Rx-Pref></DataStore></DevInf></DataWBXML></Item></Results></SyncBody></SyncML>";

			byte[] wbxml = new SyncMLWbXmlWriter(SyncMLWbXmlTokens.Get()).Translate(ref xml);
			string read = new SyncMLWbXmlParser(SyncMLWbXmlTokens.Get()).Translate(wbxml);

			Assert.Contains("<Data><DevInf xmlns=\"syncml:devinf\"><VerDTD>1.1</VerDTD><DataStore><SourceRef>card</SourceRef><Rx-Pref><CTType>text/x-vcard</CTType></Rx-Pref></DataStore></DevInf></Data>", read);
		}

		[Fact]
		public void SifTaskWithReminderSetOffGetsNoAlarm()
		{
			string sif = "<task><Subject>Call Bob</Subject><ReminderSet>0</ReminderSet><ReminderTime>20240109T083000</ReminderTime><StartDate>20240110T000000</StartDate></task>";
			Assert.Empty(SyncTask.XmlToTask(new XmlTextReader(new StringReader(sif)), "task-1").AlarmList);
		}

		[Fact]
		public void SifTaskReminderSentToADeviceReadsBackAsTheSameAlarm()
		{
			string sif = "<task><Subject>Call Bob</Subject><ReminderSet>1</ReminderSet><ReminderTime>20240110T084500</ReminderTime><StartDate>20240110T090000</StartDate></task>";
			string sent = SyncTask.TaskToXml(SyncTask.XmlToTask(new XmlTextReader(new StringReader(sif)), "task-2"));
			Assert.Contains("<ReminderTime>20240110T084500</ReminderTime>", sent);
			Assert.Equal(TimeSpan.FromMinutes(-15), SyncTask.XmlToTask(new XmlTextReader(new StringReader(sent)), "task-2").AlarmList[0].Trigger.Relative);
		}
	}
}

using System;
using System.IO;
using System.Text;
using EvbeDex.Common.TNEF;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class TnefTests
	{
		private static void Attribute(BinaryWriter w, ushort id, ushort type, byte[] value)
		{
			w.Write((byte)2);
			w.Write(id);
			w.Write(type);
			w.Write(value.Length);
			w.Write(value);
			w.Write((ushort)0);
		}

		[Fact]
		public void ReadsAttachmentsWithTheirLongFileNames()
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(0x223E9F78u);
			w.Write((ushort)1);
			// First attachment: short title, data, and PR_ATTACH_LONG_FILENAME (unicode).
			Attribute(w, 0x9002, 6, new byte[14]);
			Attribute(w, 0x8010, 1, Encoding.ASCII.GetBytes("REPORT~1.TXT\0"));
			Attribute(w, 0x800F, 6, Encoding.ASCII.GetBytes("hello"));
			byte[] name = Encoding.Unicode.GetBytes("Report 2026.txt\0");
			var props = new MemoryStream();
			var p = new BinaryWriter(props);
			p.Write(2u);
			p.Write((ushort)0x0003); p.Write((ushort)0x0E21); p.Write(7);
			p.Write((ushort)0x001F); p.Write((ushort)0x3707); p.Write(1); p.Write(name.Length); p.Write(name); p.Write(new byte[(4 - name.Length % 4) % 4]);
			Attribute(w, 0x9005, 6, props.ToArray());
			// Second attachment: an embedded object without file data.
			Attribute(w, 0x9002, 6, new byte[14]);
			Attribute(w, 0x8010, 1, Encoding.ASCII.GetBytes("object\0"));

			TnefFile tnef = TnefFile.ParseFromWinmailData(ms.ToArray());

			Assert.Equal(2, tnef.Attachments.Count);
			Assert.Equal("Report 2026.txt", tnef.Attachments[0].FileName);
			Assert.Equal("hello", Encoding.ASCII.GetString(tnef.Attachments[0].Data));
			Assert.True(tnef.Attachments[0].IsValid);
			Assert.False(tnef.Attachments[1].IsValid);
			Assert.Throws<FormatException>(() => TnefFile.ParseFromWinmailData(Encoding.ASCII.GetBytes("not tnef")));
		}
	}
}

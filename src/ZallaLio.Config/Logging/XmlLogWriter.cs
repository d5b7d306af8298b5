using System.IO;
using System.Text;
using System.Xml;

namespace ZallaLio.Config.Logging
{
	/// <summary>
	/// The XML writer the WebDAV answers are written with. While Log is true (the default) it
	/// keeps a copy of what it writes for the log (LogText); a block written with Log false is
	/// left out of the copy, so Log must change only between whole elements.
	/// </summary>
	public class XmlLogWriter : XmlTextWriter
	{
		private readonly StringWriter logText = new StringWriter();
		private readonly XmlTextWriter log;

		public XmlLogWriter(TextWriter writer) : base(writer)
		{
			log = new XmlTextWriter(logText);
		}

		public XmlLogWriter(Stream stream, Encoding encoding) : base(stream, encoding)
		{
			log = new XmlTextWriter(logText);
		}

		public bool Log { get; set; } = true;

		/// <summary>
		/// What was written while Log was true.
		/// </summary>
		public string LogText
		{
			get
			{
				log.Flush();
				return logText.ToString();
			}
		}

		public override void WriteStartDocument()
		{
			base.WriteStartDocument();
			if (Log) log.WriteStartDocument();
		}

		public override void WriteStartDocument(bool standalone)
		{
			base.WriteStartDocument(standalone);
			if (Log) log.WriteStartDocument(standalone);
		}

		public override void WriteEndDocument()
		{
			base.WriteEndDocument();
			if (Log) log.WriteEndDocument();
		}

		public override void WriteStartElement(string prefix, string localName, string ns)
		{
			base.WriteStartElement(prefix, localName, ns);
			if (Log) log.WriteStartElement(prefix, localName, ns);
		}

		public override void WriteEndElement()
		{
			base.WriteEndElement();
			if (Log) log.WriteEndElement();
		}

		public override void WriteFullEndElement()
		{
			base.WriteFullEndElement();
			if (Log) log.WriteFullEndElement();
		}

		public override void WriteStartAttribute(string prefix, string localName, string ns)
		{
			base.WriteStartAttribute(prefix, localName, ns);
			if (Log) log.WriteStartAttribute(prefix, localName, ns);
		}

		public override void WriteEndAttribute()
		{
			base.WriteEndAttribute();
			if (Log) log.WriteEndAttribute();
		}

		public override void WriteString(string text)
		{
			base.WriteString(text);
			if (Log) log.WriteString(text);
		}

		public override void WriteCData(string text)
		{
			base.WriteCData(text);
			if (Log) log.WriteCData(text);
		}

		public override void WriteComment(string text)
		{
			base.WriteComment(text);
			if (Log) log.WriteComment(text);
		}

		public override void WriteRaw(string data)
		{
			base.WriteRaw(data);
			if (Log) log.WriteRaw(data);
		}

		public override void WriteWhitespace(string ws)
		{
			base.WriteWhitespace(ws);
			if (Log) log.WriteWhitespace(ws);
		}
	}
}

using System.IO;
using System.Text;
using System.Xml;

namespace ZallaLio.Config.Logging
{
	/// <summary>
	/// The XML writer the WebDAV answers are written with.
	/// </summary>
	public class XmlLogWriter : XmlTextWriter
	{
		public XmlLogWriter(TextWriter writer) : base(writer)
		{
		}

		public XmlLogWriter(Stream stream, Encoding encoding) : base(stream, encoding)
		{
		}
	}
}

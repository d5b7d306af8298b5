/*
 * Sets up the base protocol handler for version 2.5. The constructor installs a WbXmlParser and a
 * WbXmlWriter as the shared Parser and Writer, and attachments are written as Email-namespace
 * elements.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using ZallaLio.Config.Bindings;

namespace EvbeDex.ActiveSync
{
	public class VersionHandler2_5 : VersionHandlerBase
	{
		public VersionHandler2_5() : base()		{

			Parser = new WbXmlParser();
			Writer = new WbXmlWriter();
		}
		
		public override ProtocolVersion GetVersion()
		{
			return ProtocolVersion.Version2_5;
        }

        public override void OutputAttachments(XmlTextWriter writer, List<Attachment> attachments, string ns)
        {
            writer.WriteStartElement("Attachments", "Email");
            foreach (var attachment in attachments)
            {
                writer.WriteStartElement("Attachment", "Email");
                // AttName carries the attachment's FileReference; the 12.0 handler writes the same
                // value under a FileReference element instead.
                writer.WriteElementString("AttName", "Email", attachment.FileReference);
                writer.WriteElementString("DisplayName", "Email", attachment.DisplayName);
                writer.WriteElementString("AttMethod", "Email", ((int)attachment.Method).ToString());
                writer.WriteElementString("AttSize", "Email", attachment.EstimatedDataSize.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
	}
}

/*
 * Builds the protocol 12.0 XML for a message body and its attachment list, and inherits everything
 * else from the 2.5 handler. OutputBodyXml writes a NativeBodyType element followed by a Body
 * element. OutputAttachments replaces the 2.5 Email-namespace layout with AirSyncBase elements
 * that carry file references and inline details.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using EvbeDex.ActiveSync;

namespace EvbeDex.ActiveSync
{
	public class VersionHandler12_0 : VersionHandler2_5
	{
		
		public override ProtocolVersion GetVersion()
		{
			return ProtocolVersion.Version12;
		}

        public override void OutputBodyXml(System.Xml.XmlTextWriter writer, SyncBody body, string ns)
        {

            // When IsNullOrEmpty holds for the data, nothing is written at all, not even
            // NativeBodyType, so the item gets no Body element.
            if (body.Data.IsNullOrEmpty()) return;

            // A MIME native type is reported as HTML; any other type is written as its numeric
            // enum value.
            if (body.NativeBodyType == BodyType.MIME) writer.WriteElementString("NativeBodyType", "AirSyncBase", ((int)BodyType.HTML).ToString());
            else writer.WriteElementString("NativeBodyType", "AirSyncBase", ((int)body.NativeBodyType).ToString());

            writer.WriteStartElement("Body", "AirSyncBase");
            writer.WriteElementString("Type", "AirSyncBase", ((int)body.Type).ToString());

            // Truncation details are written only for truncated bodies, so Truncated is always
            // written as 1 here.
            if (body.Truncated)
            {
                writer.WriteElementString("Truncated", "AirSyncBase", body.Truncated ? "1" : "0");
                writer.WriteElementString("EstimatedDataSize", "AirSyncBase", body.EstimatedDataSize.ToString());
            }

            writer.WriteStartElement("Data", "AirSyncBase");
            // xml:space=preserve tells the reader to keep the body's whitespace as written.
            writer.WriteAttributeString("xml", "space", null, "preserve");
            // NUL characters are not legal in XML, so each one is replaced by a space before
            // writing.
            writer.WriteString(body.Data.Replace('\0', ' '));
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        public override void OutputAttachments(XmlTextWriter writer, List<Attachment> attachments, string ns)
        {
            writer.WriteStartElement("Attachments", "AirSyncBase");
            foreach (var attachment in attachments)
            {
                writer.WriteStartElement("Attachment", "AirSyncBase");
                writer.WriteElementString("DisplayName", "AirSyncBase", attachment.DisplayName);
                writer.WriteElementString("FileReference", "AirSyncBase", attachment.FileReference);
                writer.WriteElementString("Method", "AirSyncBase", ((int)attachment.Method).ToString());
                writer.WriteElementString("EstimatedDataSize", "AirSyncBase", attachment.EstimatedDataSize.ToString());
                // Only inline attachments get the IsInline flag and the content identifier
                // elements.
                if (attachment.Inline)
                {
                    writer.WriteElementString("IsInline", "AirSyncBase", attachment.Inline ? "1" : "0");
                    writer.WriteElementString("ContentId", "AirSyncBase", attachment.ContentId);
                    writer.WriteElementString("ContentLocation", "AirSyncBase", attachment.ContentId);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
	}
}

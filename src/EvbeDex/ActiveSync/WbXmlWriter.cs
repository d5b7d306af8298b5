using System;
using System.IO;
using System.Text;
using System.Xml;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Writes the XML text of an ActiveSync reply as WBXML 1.3 (unknown public id, UTF-8, no
    /// string table): each element by its code page's token (WbXmlCodePages, by the element's
    /// namespace), text as inline strings.
    /// </summary>
    public class WbXmlWriter
    {
        private static readonly byte[] Header = { 0x03, 0x01, 0x6A, 0x00 };

        public byte[] Write(string xml)
        {
            MemoryStream output = new MemoryStream();
            output.Write(Header, 0, Header.Length);
            int page = 0;
            XmlReaderSettings settings = new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, IgnoreProcessingInstructions = true, DtdProcessing = DtdProcessing.Prohibit };
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            int elementPage = WbXmlCodePages.GetPage(reader.NamespaceURI);
                            if (elementPage < 0)
                                throw new FormatException("No WBXML code page for namespace " + reader.NamespaceURI);
                            byte token = WbXmlCodePages.GetToken(elementPage, reader.LocalName);
                            if (token == 0)
                                throw new FormatException(string.Format("No WBXML tag for {0} in {1}", reader.LocalName, reader.NamespaceURI));
                            if (elementPage != page)
                            {
                                output.WriteByte(0x00);
                                output.WriteByte((byte)elementPage);
                                page = elementPage;
                            }
                            if (reader.IsEmptyElement)
                            {
                                output.WriteByte(token);
                            }
                            else
                            {
                                output.WriteByte((byte)(token | 0x40));
                            }
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                        case XmlNodeType.SignificantWhitespace:
                            output.WriteByte(0x03);
                            byte[] bytes = Encoding.UTF8.GetBytes(reader.Value);
                            output.Write(bytes, 0, bytes.Length);
                            output.WriteByte(0x00);
                            break;
                        case XmlNodeType.EndElement:
                            output.WriteByte(0x01);
                            break;
                    }
                }
            }
            return output.ToArray();
        }
    }
}

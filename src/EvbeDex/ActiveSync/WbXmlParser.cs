using System;
using System.IO;
using System.Text;
using System.Xml;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Reads an ActiveSync WBXML request (WBXML 1.3, UTF-8, no string table) into XML text whose
    /// elements are in their code page's namespace (WbXmlCodePages), as the commands read it.
    /// </summary>
    public class WbXmlParser
    {
        private const byte SwitchPage = 0x00;
        private const byte End = 0x01;
        private const byte StrI = 0x03;
        private const byte Opaque = 0xC3;

        public string Parse(byte[] wbxml)
        {
            int pos = 0;
            ReadByte(wbxml, ref pos);                       // version
            ReadMultiByte(wbxml, ref pos);                  // public identifier
            ReadMultiByte(wbxml, ref pos);                  // charset (UTF-8)
            int stringTableLength = ReadMultiByte(wbxml, ref pos);
            pos += stringTableLength;                       // string table, not used

            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                int page = 0;
                int depth = 0;
                while (pos < wbxml.Length)
                {
                    byte token = ReadByte(wbxml, ref pos);
                    switch (token)
                    {
                        case SwitchPage:
                            page = ReadByte(wbxml, ref pos);
                            break;
                        case End:
                            writer.WriteEndElement();
                            depth--;
                            break;
                        case StrI:
                            writer.WriteString(ReadInlineString(wbxml, ref pos));
                            break;
                        case Opaque:
                            int length = ReadMultiByte(wbxml, ref pos);
                            if (pos + length > wbxml.Length)
                                throw new FormatException("WBXML opaque data runs past the end");
                            writer.WriteString(Encoding.UTF8.GetString(wbxml, pos, length));
                            pos += length;
                            break;
                        default:
                            string name = WbXmlCodePages.GetTagName(page, token & 0x3F);
                            if (name == null)
                                throw new FormatException(string.Format("Unknown WBXML tag 0x{0:X2} in code page {1}", token & 0x3F, page));
                            if ((token & 0x80) != 0)
                                throw new FormatException("WBXML attributes are not used by ActiveSync");
                            writer.WriteStartElement(name, WbXmlCodePages.GetNamespace(page));
                            if ((token & 0x40) != 0)
                                depth++;
                            else
                                writer.WriteEndElement();
                            break;
                    }
                }
                if (depth != 0)
                    throw new FormatException("WBXML ends inside an element");
            }
            return text.ToString();
        }

        private static byte ReadByte(byte[] data, ref int pos)
        {
            if (pos >= data.Length)
                throw new FormatException("WBXML ends early");
            return data[pos++];
        }

        private static int ReadMultiByte(byte[] data, ref int pos)
        {
            int value = 0;
            byte b;
            do
            {
                b = ReadByte(data, ref pos);
                value = (value << 7) | (b & 0x7F);
            } while ((b & 0x80) != 0);
            return value;
        }

        private static string ReadInlineString(byte[] data, ref int pos)
        {
            int start = pos;
            while (pos < data.Length && data[pos] != 0)
                pos++;
            if (pos >= data.Length)
                throw new FormatException("WBXML string has no end");
            string value = Encoding.UTF8.GetString(data, start, pos - start);
            pos++;
            return value;
        }
    }
}

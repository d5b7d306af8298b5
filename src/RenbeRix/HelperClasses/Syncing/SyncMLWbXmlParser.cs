using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// Reads a WBXML (WAP Binary XML 1.x) SyncML message back into its XML text, the inverse of
    /// SyncMLWbXmlWriter: tags from the provider's code pages, each page's namespace declared where
    /// it starts, inline and string-table strings as text, and opaque data either as the device
    /// information it carries (a nested WBXML document, read with the DevInf tokens) or as UTF-8
    /// text.
    /// </summary>
    public class SyncMLWbXmlParser
    {
        private const byte SWITCH_PAGE = 0x00;
        private const byte END = 0x01;
        private const byte ENTITY = 0x02;
        private const byte STR_I = 0x03;
        private const byte LITERAL = 0x04;
        private const byte STR_T = 0x83;
        private const byte OPAQUE = 0xC3;

        private readonly WbXmlTokenProvider tokens;
        private byte[] data;
        private int pos;
        private byte[] stringTable = new byte[0];
        private Encoding enc = Encoding.UTF8;
        private string rootNamespace;

        public SyncMLWbXmlParser(WbXmlTokenProvider provider)
        {
            tokens = provider;
        }

        public string Translate(byte[] wbxml)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                Translate(wbxml, writer);
            }
            return sb.ToString();
        }

        private void Translate(byte[] wbxml, XmlWriter writer)
        {
            data = wbxml;
            pos = 0;
            ReadHeader();

            CodePage page = tokens.codePageMap[0];
            Stack<string> open = new Stack<string>();
            while (pos < data.Length)
            {
                byte token = data[pos++];
                switch (token)
                {
                    case SWITCH_PAGE:
                        page = tokens.codePageMap[data[pos++]];
                        break;
                    case END:
                        if (open.Count > 0)
                        {
                            open.Pop();
                            writer.WriteEndElement();
                        }
                        break;
                    case ENTITY:
                        writer.WriteString(char.ConvertFromUtf32((int)ReadMBUint()));
                        break;
                    case STR_I:
                        writer.WriteString(ReadInlineString());
                        break;
                    case STR_T:
                        writer.WriteString(ReadTableString((int)ReadMBUint()));
                        break;
                    case OPAQUE:
                        int length = (int)ReadMBUint();
                        byte[] opaque = new byte[length];
                        Array.Copy(data, pos, opaque, 0, length);
                        pos += length;
                        WriteOpaque(writer, opaque, open.Count > 0 ? open.Peek() : "");
                        break;
                    case LITERAL:
                    case 0x44:
                    case 0x84:
                    case 0xC4:
                        throw new InvalidDataException("WBXML literal tags are not used by SyncML.");
                    default:
                        if ((token & 0x3F) < 0x05)
                            throw new InvalidDataException("Unsupported WBXML token 0x" + token.ToString("X2") + ".");
                        if ((token & 0x80) != 0)
                            throw new InvalidDataException("WBXML attributes are not used by SyncML.");
                        string name = page.GetWord((byte)(token & 0x3F));
                        if (name == null)
                            throw new InvalidDataException("Unknown tag 0x" + token.ToString("X2") + " in code page " + page.Name + ".");
                        string ns = page == tokens.codePageMap[0] && rootNamespace != null ? rootNamespace : page.Name;
                        writer.WriteStartElement(name, ns);
                        if ((token & 0x40) != 0)
                            open.Push(name);
                        else
                            writer.WriteEndElement();
                        break;
                }
            }
        }

        /// <summary>
        /// Version, public id (a SyncML 1.2 id makes the first page's namespace SYNCML:SYNCML1.2),
        /// charset and the string table.
        /// </summary>
        private void ReadHeader()
        {
            pos++; // version
            uint publicId = ReadMBUint();
            int publicIdIndex = -1;
            if (publicId == 0)
                publicIdIndex = (int)ReadMBUint();
            uint charset = ReadMBUint();
            if (charset != 0 && charset != 106)
            {
                try
                {
                    // The IANA MIB enum of the charset; 106 is UTF-8.
                    enc = charset == 4 ? Encoding.GetEncoding("iso-8859-1") : Encoding.UTF8;
                }
                catch (ArgumentException)
                {
                }
            }
            int tableLength = (int)ReadMBUint();
            stringTable = new byte[tableLength];
            Array.Copy(data, pos, stringTable, 0, tableLength);
            pos += tableLength;

            string publicText = publicIdIndex >= 0 ? ReadTableString(publicIdIndex) : "";
            if (publicId == 0x1201 || publicText.IndexOf("SyncML 1.2", StringComparison.OrdinalIgnoreCase) >= 0)
                rootNamespace = "SYNCML:SYNCML1.2";
        }

        /// <summary>
        /// Opaque data inside Data that is itself a WBXML document with a DevInf root becomes that
        /// XML; anything else is text.
        /// </summary>
        private void WriteOpaque(XmlWriter writer, byte[] opaque, string element)
        {
            if (element == "Data" && opaque.Length > 4 && opaque[0] >= 0x01 && opaque[0] <= 0x03)
            {
                try
                {
                    string inner = new SyncMLWbXmlParser(DevInfWbXmlTokens.Get()).Translate(opaque);
                    if (inner.StartsWith("<DevInf", StringComparison.Ordinal))
                    {
                        writer.WriteRaw(inner);
                        return;
                    }
                }
                catch (Exception)
                {
                    // Not a nested document: the bytes are written as text below.
                }
            }
            writer.WriteString(enc.GetString(opaque));
        }

        private uint ReadMBUint()
        {
            uint value = 0;
            byte b;
            do
            {
                b = data[pos++];
                value = (value << 7) | (uint)(b & 0x7F);
            }
            while ((b & 0x80) != 0);
            return value;
        }

        private string ReadInlineString()
        {
            int start = pos;
            while (data[pos] != 0)
                pos++;
            string text = enc.GetString(data, start, pos - start);
            pos++;
            return text;
        }

        private string ReadTableString(int offset)
        {
            int end = offset;
            while (end < stringTable.Length && stringTable[end] != 0)
                end++;
            return enc.GetString(stringTable, offset, end - offset);
        }
    }
}

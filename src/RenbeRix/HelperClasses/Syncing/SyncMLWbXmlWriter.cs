/*
 * Converts a SyncML XML string into WBXML bytes and, at the same time, into an indented readable
 * copy of that XML. Translate walks the input with an XmlTextReader in TranslateInner. Each
 * element name becomes a one-byte token from a WbXmlTokenProvider code page, and a page switch is
 * emitted when an element's namespace names a different page. Text is written as inline
 * null-terminated UTF-8 strings. Elements named DataWBXML go to WriteWBXMLEmbedded, which encodes
 * their inner XML with a second writer built on DevInfWbXmlTokens and embeds that output as an
 * opaque block. The byte buffer and the active code page are instance state shared by all these
 * methods.
 */
namespace RenbeRix.HelperClasses.Syncing
{
using System.Xml;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using RenbeRix;


    public class SyncMLWbXmlWriter
    {
        /// <summary>
        /// The page whose tokens are in effect in the output. It starts at codePageMap[0] and stays
        /// switched across later elements until another SWITCH_PAGE is written.
        /// </summary>
        private CodePage currentCodePage;
        private WbXmlTokenProvider tokens;
        Encoding enc = System.Text.Encoding.UTF8;
        /// <summary>
        /// Grows for the whole life of the instance, and Translate returns everything in it so far,
        /// so each document needs its own writer, as WriteWBXMLEmbedded does for nested data.
        /// </summary>
        List<byte> wbXml;

        public SyncMLWbXmlWriter(WbXmlTokenProvider provider)
        {
            tokens = provider;
            currentCodePage = tokens.codePageMap[0];
            // These fixed WBXML header bytes open every output, including the nested output that
            // WriteWBXMLEmbedded embeds as opaque data.
            wbXml = new List<byte> { 0x03, 0x01, 0x6A, 0x00 };
        }

        /// <summary>
        /// Returns the WBXML bytes and replaces xml with the indented readable rendering. In that
        /// rendering, text longer than 32 characters is cut to its first 30 plus "...", while the
        /// bytes always carry the full text.
        /// </summary>
        public byte[] Translate(ref string xml)
        {
            using (StringReader sr = new StringReader(xml))
            {
                using (XmlTextReader reader = new XmlTextReader(sr))
                {
                    // With no resolver, no external resources are fetched while reading.
                    reader.XmlResolver = null;
                    using (StringWriter sw = new StringWriter())
                    {
                        using (XmlTextWriter writer = new XmlTextWriter(sw))
                        {
                            writer.Formatting = Formatting.Indented;
                            TranslateInner(reader, writer);
                            xml = sw.ToString();
                        }
                    }
                }
            }

            return wbXml.ToArray();
        }

        private void TranslateInner(XmlTextReader reader, XmlTextWriter writer)
        {
            bool disableRead = false;
            // disableRead skips one Read after a DataWBXML element, because ReadInnerXml has
            // already moved the reader to the following node, and a further Read would drop that
            // node.
            while (disableRead || reader.Read())
            {
                disableRead = false;
                string nameSpace = reader.NamespaceURI;

                // Elements without a namespace are given the first page's name, so after a
                // namespaced element they switch back to that page.
                if (nameSpace.IsNullOrEmpty())
                {
                    nameSpace = tokens.codePageMap[0].Name;
                }

                switch (reader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        writer.WriteEndElement();
                        //7.43
                        //Means that we reach the end of element or attribute so we patch this with END token
                        wbXml.Add(0x01);
                        break;

                    case XmlNodeType.Element:
                        //Check if the element is DataWBXML, we do not save DataWBXML
                        if (reader.Name == "DataWBXML")
                        {
                            WriteWBXMLEmbedded(reader, writer);
                            disableRead = true;
                            continue;
                        }

                        byte token;
                        // Fast path: the namespace matches the active page and that page knows the
                        // name, so only the token is written and no page switch is needed.
                        if (nameSpace.EqualsInvariant(currentCodePage.Name) && currentCodePage.words.ContainsKey(reader.Name))
                        {
                            token = currentCodePage.words[reader.Name];
                        }
                        else
                        {
                            // If the namespace already matches the active page, reaching this
                            // branch means the word is missing from that page, and the check below
                            // throws. So every successful pass through this branch has switched
                            // pages.
                            if (nameSpace.HasValue() && !nameSpace.EqualsInvariant(currentCodePage.Name))
                            {
                                //Need to swap codepage first
                                currentCodePage = SwitchCodePage(nameSpace);
                            }

                            // SwitchCodePage returns null for an unknown namespace, and the
                            // exception then stops the translation.
                            if (currentCodePage == null || !currentCodePage.words.ContainsKey(reader.Name))
                            {
                                throw new Exception("Could not find code page containing word '" + reader.Name + "'");
                            }

                            //first we need to do the SWITCH_PAGE token.  (0x00)
                            wbXml.Add(0x00);
                            //now we need to write the token of the code page
                            if (!tokens.wordMap.ContainsKey(currentCodePage))
                            {
                                throw new Exception("Could not find word for '" + currentCodePage + "'");
                            }
                            // wordMap gives the page's index byte, which follows the SWITCH_PAGE
                            // byte.
                            wbXml.Add(tokens.wordMap[currentCodePage]);

                            //now we need to write the word..
                            if (!currentCodePage.words.ContainsKey(reader.Name))
                            {
                                throw new Exception("Could not find token for '" + reader.Name + "'");
                            }
                            token = currentCodePage.words[reader.Name];
                        }

                        // For an empty element only the bare token is written: no content flag and
                        // no END byte.
                        if (reader.IsEmptyElement)
                        {
                            //Empty element, so there is no END token because there is no content
                            writer.WriteElementString(reader.Name, currentCodePage.Name, "");
                            wbXml.Add(token);
                        }
                        else
                        {
                            writer.WriteStartElement(reader.Name, currentCodePage.Name);

                            //plus 64 cause we have content
                            wbXml.Add((byte)(token | (byte)64));
                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        wbXml.Add(0x03);
                        foreach (byte b in enc.GetBytes(reader.Value))
                        {
                            wbXml.Add(b);
                        }
                        wbXml.Add(0x00);

                        // Only the readable copy is shortened. A value of 31 or 32 characters is
                        // written whole, and a 40-character value appears as its first 30
                        // characters plus "...".
                        if (reader.Value.Length > 32)
                        {
                            writer.WriteString(reader.Value.Substring(0, 30) + "...");
                        }
                        else
                        {
                            writer.WriteString(reader.Value);
                        }
                        break;

                    case XmlNodeType.CDATA:
                    case XmlNodeType.Text:

                        //7.3.5
                        //Any inline string must be terminated by a null byte
                        wbXml.Add(0x03);
                        foreach (byte b in enc.GetBytes(reader.Value))
                        {
                            wbXml.Add(b);
                        }
                        wbXml.Add(0x00);

                        if (reader.Value.Length > 32)
                        {
                            writer.WriteString(reader.Value.Substring(0, 30) + "...");
                        }
                        else
                        {
                            writer.WriteString(reader.Value);
                        }
                        break;
                }
            }

        }


        /// <summary>
        /// Appends val as a WBXML multi-byte integer, 7 bits per byte with the high bit set on
        /// every byte but the last. Tracing 300: the first pass adds 0x2C and leaves 2, the second
        /// adds 0x82, and the reverse gives 0x82 0x2C. For 0 the loop writes no byte.
        /// </summary>
        private void WriteMBUint(uint val)
        {
            List<byte> temp = new List<byte>();
            while (val > 0)
            {
                byte b = (byte)(val & 0x7f);
                val >>= 7;

                if (val > 0)
                {
                    //This value hasn't terminated
                    // Every group but the lowest-order one (the first made) carries the
                    // continuation flag 0x80 (WBXML mb_u_int32).
                    temp.Add((byte)(
                        (temp.Count == 0 ? 0 : 0x80) | b //Include the octet's bits
                        ));
                    //Skip the "write to stream"
                    continue;
                }

                // The highest-order group lands first after Reverse; it carries the flag unless
                // it is the only byte.
                temp.Add((byte)(
                    (temp.Count == 0 ? 0 : 0x80)
                  | b)); //Include the octet's bits
            }

            //The bytes are reversed in little-endian order.
            temp.Reverse();

            temp.Each(b => wbXml.Add(b));
        }



        /// <summary>
        /// Writes a DataWBXML element as a Data element holding an opaque block: the Data token
        /// with content flag, OPAQUE, a length, the nested WBXML bytes, then END.
        /// </summary>
        private void WriteWBXMLEmbedded(XmlTextReader reader, XmlTextWriter writer)
        {
            // The active page must contain "Data", or the dictionary lookup throws.
            byte token = currentCodePage.words["Data"];
            writer.WriteStartElement("Data", currentCodePage.Name);
            //plus 64 cause we have content
            wbXml.Add((byte)(token | (byte)64));

            // The readable copy receives the inner XML unchanged; the reader ends up past the
            // element's end tag.
            string xml = reader.ReadInnerXml();
            writer.WriteRaw(xml);

            // The nested bytes are encoded with the DevInf token set and begin with their own
            // header.
            SyncMLWbXmlWriter nestedWriter = new SyncMLWbXmlWriter(DevInfWbXmlTokens.Get());
            byte[] buffer = nestedWriter.Translate(ref xml);

            //OPAQUE token (1100 0011)
            wbXml.Add((byte)195);

            // The length prefix counts every nested byte, header included.
            WriteMBUint((uint)buffer.Length);

            foreach (byte b in buffer)
            {
                wbXml.Add(b);
            }

            writer.WriteEndElement();
            wbXml.Add(0x01);
        }

        /// <summary>
        /// Linear search of wordMap's pages for one whose name matches by EqualsInvariant; null
        /// when none does.
        /// </summary>
        private CodePage SwitchCodePage(string name)
        {
            foreach (CodePage page in tokens.wordMap.Keys)
            {
                if (name.EqualsInvariant(page.Name))
                {
                    return page;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first page, in wordMap's key order, whose words contain the given word by
        /// EqualsInvariant, or null.
        /// </summary>
        private CodePage FindCodePage(string word)
        {
            foreach (CodePage page in tokens.wordMap.Keys)
            {
                foreach (string wordKey in page.words.Keys)
                {
                    if (wordKey.EqualsInvariant(word))
                    {
                        return page;
                    }
                }
            }
            return null;
        }
    }
}

/*
 * Helpers that read single values from SyncML XML by streaming it with XmlTextReader, and that add
 * elements or raw markup to an XmlDocument. Name matching for reads is either lower-cased
 * (GetNodeValue) or through EqualsInvariant (CheckExists), while the XmlDocument helpers match
 * names exactly. Parse errors are caught and turned into empty or false results, except in
 * AddNode.
 */
using System;
using System.Xml;
using System.IO;

namespace RenbeRix.HelperClasses.Syncing
{
    public static class XmlHelper
    {
        /// <summary>
        /// Consumes the reader until it finds text inside an element named nodeName that appears
        /// after an element named parentName has started. With no parentName the search starts at
        /// once, and names are compared in lower case.
        /// </summary>
        public static string GetNodeValue(string parentName, string nodeName, XmlTextReader reader)
        {
            bool startValue = false;
            if (string.IsNullOrEmpty(parentName))
            {
                startValue = true;
            }else{
                parentName = parentName.ToLower();
            }
            nodeName = nodeName.ToLower();

            string currElement = "";
            string nodeValue = "";
            try
            {

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // currElement changes only on start tags, so text after a closing tag
                            // still counts for the last element opened.
                            currElement = reader.Name.ToLower();
                            // startValue is never reset, so matches are also accepted after the
                            // parent element has closed.
                            if (currElement == parentName)
                            {
                                startValue = true;
                            }
                            break;

                        case XmlNodeType.Text:
                            if (currElement == nodeName && startValue)
                            {
                                nodeValue = reader.Value;
                                // The first matching text wins, and an empty value comes back as a
                                // single space.
                                return string.IsNullOrEmpty(nodeValue) ? " " : nodeValue;
                            }

                            break;

                        case XmlNodeType.Attribute:
                            nodeValue = reader.Value;
                            break;

                        case XmlNodeType.CDATA:
                            if (currElement == nodeName && startValue)
                            {
                                nodeValue = reader.Value;
                            }
                            break;

                        case XmlNodeType.Entity:
                            nodeValue = reader.Value;
                            break;
                    }
                 }
             }
            catch (Exception)
            {
            }

            // When no text matched, this is the last CDATA value seen inside nodeName, or "".
            return nodeValue;
        }

        public static string GetNodeValue(string parentName, string nodeName, XmlNode parseNode)
        {
            // Builds a fresh reader over the node's OuterXml, so the search covers the node itself
            // and everything inside it.
            return GetNodeValue(parentName, nodeName, new XmlTextReader(new StringReader(parseNode.OuterXml)));
        }

        public static bool CheckExists(string nodeName, XmlNode parseNode)
        {
            using (StringReader stringReader = new StringReader(parseNode.OuterXml))
            {
                using (XmlTextReader reader = new XmlTextReader(stringReader))
                {
                    return CheckExists(nodeName, reader);
                }
            }
        }

        /// <summary>
        /// True at the first element whose name matches by EqualsInvariant. A parse error or the
        /// end of input gives false.
        /// </summary>
        private static bool CheckExists(string nodeName, XmlTextReader xmlReader)
        {
            try
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if (xmlReader.Name.EqualsInvariant(nodeName))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Appends the raw childNodes markup to the InnerXml of every element named parentName.
        /// Setting InnerXml reparses the markup, so malformed markup throws there, and that
        /// exception is swallowed after any earlier matches were already changed.
        /// </summary>
        public static void AddChildNodeS(string parentName, string childNodes, ref XmlDocument xmlDoc)
        {
            if (string.IsNullOrEmpty(parentName))
            {
                return;
            }

            try
            {
                foreach (XmlNode myNode in xmlDoc.GetElementsByTagName(parentName))
                {
                    if (XmlNodeType.Element == myNode.NodeType)
                    {
                        if (myNode.Name == parentName)
                        {
                            myNode.InnerXml = myNode.InnerXml + childNodes;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// With no parentName, the new element is appended to the document itself. XmlDocument
        /// accepts only one root element, so that branch works only on a document without one.
        /// Otherwise every element named parentName receives its own new child.
        /// </summary>
        public static void AddNode(string parentName, string nodeName, string nodeValue, ref XmlDocument xmlDoc)
        {
            if (string.IsNullOrEmpty(parentName))
            {
                XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, null);
                node.InnerText = nodeValue;
                xmlDoc.AppendChild(node);
                return;
            }

            foreach (XmlNode myNode in xmlDoc.GetElementsByTagName(parentName))
            {
                if (XmlNodeType.Element == myNode.NodeType)
                {
                    if (myNode.Name == parentName)
                    {
                        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, null);
                        // Here an empty value leaves the new element without text, while the root
                        // branch above sets InnerText unconditionally.
                        if (!string.IsNullOrEmpty(nodeValue))
                        {
                            node.InnerText = nodeValue;
                        }

                        myNode.AppendChild(node);
                    }
                }
            }
        }
    }
}

using System;
using System.Xml;

namespace RenbeRix.HelperClasses.XML
{
	public static class XmlHelper
	{
		/// <summary>
		/// Get the node value for the first instance of the specified tag
		/// </summary>
		/// <param name="parentName">Name of the parent node</param>
		/// <param name="nodeName">Value to find for the specified node</param>
		/// <param name="reader">XML Reader containing the XML string</param>
		public static string GetNodeValue(string parentName, string nodeName, XmlTextReader reader)
		{
			// An empty parent name means any matching node counts; otherwise the node must come
			// after an element with the parent's name.
			bool parent = false;
			if (string.IsNullOrEmpty(parentName))
				parent = true;
		    else 
				parentName = parentName.ToLower();

            // Tag names are compared lowercased, so matching ignores case.
            nodeName = nodeName.ToLower();

			string currentNode = "";
			string returnString = "";

			try
			{	
				while(reader.Read())
				{
					switch(reader.NodeType)
					{
						case XmlNodeType.Element:
							currentNode = reader.Name.ToString().ToLower();
							if(currentNode == parentName)
							{
								parent = true;
							}
							break;
						case XmlNodeType.Text:
							// The text is taken from the first element named nodeName once the
							// parent has been seen, even if that element is not inside the parent.
							if(currentNode == nodeName)
								if(parent)
								{
									returnString = reader.Value.ToString();
								    // A found but empty value comes back as a single space, so
								    // callers can tell "found, empty" from "not found" (empty
								    // string).
								    return string.IsNullOrEmpty(returnString) ? " " : returnString;
								}
							break;
						case XmlNodeType.Attribute:
							// These cases only record the value of the requested node once the
							// parent has been seen; the loop keeps reading, so a later match may
							// overwrite it and the last one seen is returned.
							if(currentNode == nodeName && parent)
								returnString = reader.Value.ToString();
							break;
						case XmlNodeType.CDATA:
							if(currentNode == nodeName && parent)
								returnString = reader.Value.ToString();
							break;
						case XmlNodeType.Entity:
							if(currentNode == nodeName && parent)
								returnString = reader.Value.ToString();
							break;
						default:
							break;
					}
				}
			}
			catch(System.Exception ex)
			{
                // Malformed XML ends the search quietly and whatever was captured so far is
                // returned.
                string exMsg = ex.Message;
			}
          
			return(returnString);
		}
		public static string GetNodeValue(string parentName, string nodeName, XmlNode parseNode)
		{
			// The node is reparsed from its OuterXml with no resolver, so external entities and
			// DTDs are not fetched.
			return XmlHelper.GetNodeValue(parentName, nodeName, new XmlTextReader(new System.IO.StringReader(parseNode.OuterXml)) { XmlResolver = null });
		}

        public static bool CheckExists(string nodeName, XmlNode parseNode)
		{
            using(var textReader = new System.IO.StringReader(parseNode.OuterXml))
            {
                using(var xmlTextReader = new XmlTextReader(textReader))
                {
                    xmlTextReader.XmlResolver = null;
            		return CheckExists(nodeName, xmlTextReader);
                }
            }
		}
		
		private static bool CheckExists(string nodeName, XmlTextReader xmlReader)
		{
			try
			{	
				while(xmlReader.Read())
				{
					// Unlike GetNodeValue, only element names are checked; a text node with that
					// name does not count.
					if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToString().EqualsInvariant(nodeName))
						return true;
				}
			}
			catch
			{
			}
			
			return false;
		}

		/// <summary>
		/// Add a child node string
		/// </summary>
		/// <param name="parentName">Name of the parent node</param>
		/// <param name="childNodes">String containing the full xml of a node and its children to add</param>
		/// <param name="xmlDoc">XML Document to be updated</param>
		public static void AddChildNodeS(string parentName, string childNodes, ref XmlDocument xmlDoc)
		{
		    if (string.IsNullOrEmpty(parentName))
		    {
		        return;
		    }
			try
			{
				XmlNodeList xnHosts = xmlDoc.GetElementsByTagName(parentName);
				foreach (XmlNode node in xnHosts)
				{
					// Every element with this exact, case-sensitive name gets the fragment
					// appended, not just the first.
					if (XmlNodeType.Element == node.NodeType && node.Name == parentName)
					{
						// Appending to InnerXml reparses the whole content; an invalid fragment
						// throws and is swallowed, leaving the node unchanged.
						node.InnerXml += childNodes;
					}
				}
			}
			catch(System.Exception ex)
			{
                string exMsg = ex.Message;
			}
		}

        public static void AddNode(string parentName, string nodeName, string nodeValue, ref XmlDocument xmlDoc)
        {
            if (string.IsNullOrEmpty(parentName))
            {
                // With no parent the node goes at the document root; a document that already has a
                // root element throws here.
                XmlNode node = xmlDoc.CreateNode("element", nodeName, null);
                node.InnerText = nodeValue;
                xmlDoc.AppendChild(node);
            }
            else
            {
                XmlNodeList xnHosts = xmlDoc.GetElementsByTagName(parentName);
                foreach (XmlNode node in xnHosts)
                {
                    if (XmlNodeType.Element == node.NodeType && node.Name == parentName)
                    {
                        XmlNode newNode = xmlDoc.CreateNode("element", nodeName, null);
                        // An empty or null value leaves the new element empty.
                        if (!string.IsNullOrEmpty(nodeValue))
                        {
                            newNode.InnerText = nodeValue;
                        }
                        node.AppendChild(newNode);
                    }
                }
            }
        }
    }
}

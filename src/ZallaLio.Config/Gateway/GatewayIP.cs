/*
 * Holds one gateway IP entry and round-trips it through XML. ToXML writes a GatewayIP element with
 * UID, IP and Description children. FromXML reads onward from the reader's current position up to
 * the matching end element, filling properties from text nodes.
 */
using System;
using System.Xml;

using EvbeDex.DNS;
using EvbeDex.Standards;

namespace ZallaLio.Config.Gateway
{
	[Serializable]
	public sealed class GatewayIP
	{
		public string UID{get;set;}
		public string IP{get;set;}
		public string Description{get;set;}

		public void ToXML(XmlTextWriter writer)
		{
			writer.WriteStartElement("GatewayIP");
			writer.WriteElementString("UID",UID);
			writer.WriteElementString("IP",IP);
			writer.WriteElementString("Description",Description);
			writer.WriteEndElement();
		}

		public static GatewayIP FromXML(XmlTextReader reader)
		{
			GatewayIP toReturn = new GatewayIP();
			string currentElement = "";

			while(reader.Read())
			{
				// Element names are compared without case, and text goes to whichever element
				// opened last. Unknown elements are ignored.
				if(reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant()== "gatewayip")
				{
					break;
				}
				else if(reader.NodeType == XmlNodeType.Element)
				{
					currentElement = reader.Name;
					continue;
				}
				else if(reader.NodeType == XmlNodeType.Text)
				{
					try
					{
						switch(currentElement.ToLowerInvariant())
						{
							case "uid":
								toReturn.UID = reader.Value;
								break;
							case "ip":
								toReturn.IP = reader.Value;
								break;
							case "description":
								toReturn.Description = reader.Value;
								break;
						}
					}
					catch{}
				}
			}

			return toReturn;
		}
	}
}

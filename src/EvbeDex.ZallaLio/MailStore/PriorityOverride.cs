using System;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Container for holding one priority override, along with methods for handling xml saving and loading
    /// </summary>
    public class PriorityOverride
    {
        public string address = "";
        public int priority = 5;
        public string description = "";


        /// <summary>
        /// Creates a new instance of the PriorityOverride class
        /// </summary>
        /// <param name="address">The address that comes from the message</param>
        /// <param name="priority">The priority of messages from this address if the domain is local</param>
        /// <param name="description">A string description that will be included in messages from this address to show why the priority is what it is</param>
        public PriorityOverride(string address, int priority, string description)
        {
            this.address = address;
            this.priority = priority;
            this.description = description;
        }

        /// <summary>
        /// Gets the hash key for this instance
        /// </summary>
        /// <returns>A string to be used for hashing this instance</returns>
        public string GetHashKey()
        {
            return GetHashKey(address);
        }

        /// <summary>
        /// Gets the hash key for a given address
        /// </summary>
        /// <param name="address">The address to get the key for</param>
        /// <returns>A string to be used for hashing an address</returns>
        public static string GetHashKey(string address)
        {
            return address.Trim().ToLowerInvariant();
        }


        /// <summary>
        /// Saves this PriorityOverride to an xml XmlWriter
        /// </summary>
        /// <param name="writer">The XmlWriter object to write to</param>
        public void SaveToXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("PriorityOverride");
            writer.WriteElementString("address", address);
            writer.WriteElementString("priority", priority.ToString());
            writer.WriteElementString("description", description);
            writer.WriteEndElement();
        }


        /// <summary>
        /// Loads up a PriorityOverride instance from an xml XmlTextReader
        /// </summary>
        /// <param name="reader">The XmlTextReader to read from</param>
        /// <param name="po">The resulting PriorityOverride object, if successful</param>
        /// <returns>True if the load was successful or not</returns>
        public static bool LoadFromXml(XmlTextReader reader, out PriorityOverride po)
        {
            po = null;
            string address = "";
            // A value of -1 marks "no priority read". A missing or unparsable priority element
            // leaves it at -1, and the override is rejected.
            int priority = -1;
            string description = "";
            string element = "";

            while (reader.Read())
            {
                // The loop ends at the closing PriorityOverride tag, so the reader stops just past
                // this one override. A caller can then keep reading sibling elements.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "priorityoverride")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    // This remembers the most recent element name so the text node that follows
                    // can be matched to its field. Unknown element names are ignored.
                    element = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (element.ToLowerInvariant())
                    {
                        case "address":
                            address = reader.Value.Trim();
                            break;
                        case "priority":
                            // If the text does not parse, TryParse sets priority to 0, not -1. An
                            // override with unparsable priority text therefore still loads, with
                            // priority 0.
                            int.TryParse(reader.Value.Trim(), out priority);
                            break;
                        case "description":
                            description = reader.Value.Trim();
                            break;
                    }
                }
            }

            // An override needs an address and a priority. The description may be empty.
            if (string.IsNullOrEmpty(address) || priority == -1)
            {
                return false;
            }

            po = new PriorityOverride(address, priority, description);
            return true;
        }
    }
}

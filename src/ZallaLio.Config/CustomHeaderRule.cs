using System;
using System.Xml;

namespace ZallaLio.Config
{
    /// <summary>
    /// CustomHeaderRule settings storage class
    /// </summary>
    [Serializable]
    public class CustomHeaderRule
    {
        /// <summary>
        /// The weight of the rule
        /// </summary>
        public int Weight;
        /// <summary>
        /// The header to look for
        /// </summary>
        public string Header = "";
        /// <summary>
        /// The value to search the header for
        /// </summary>
        public string Value = "";
        /// <summary>
        /// The unique ID for the custom header rule
        /// </summary>
        public string Guid = System.Guid.NewGuid().ToString("n");

        /// <summary>
        /// Loads the CustomHeaderRule class from xml
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static CustomHeaderRule ReadFromXml(XmlTextReader reader)
        {
            CustomHeaderRule customHeader = new CustomHeaderRule();
            string CurrentTag = "";

            while (reader.Read())
            {
                // Reads until </CustomHeaderRule>, compared ignoring case. Empty child elements
                // leave their defaults, so Header and Value stay "" and Weight stays 0.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "customheaderrule")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                    CurrentTag = reader.Name;
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (CurrentTag.ToLowerInvariant())
                    {
                        case "header":
                            customHeader.Header = reader.Value;
                            break;
                        case "value":
                            customHeader.Value = reader.Value;
                            break;
                        case "guid":
                            customHeader.Guid = reader.Value;
                            break;
                        case "weight":
                            // A non-numeric weight throws FormatException, which aborts loading
                            // the whole rule.
                            customHeader.Weight = int.Parse(reader.Value);
                            break;
                    }
                }
            }

            return customHeader;
        }
    }
}

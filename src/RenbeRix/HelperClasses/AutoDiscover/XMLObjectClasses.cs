/*
 * Defines the XML shapes of autodiscover responses for mobile sync clients and desktop Outlook
 * clients, and turns them into strings. Each root type builds its own XmlSerializer and namespace
 * table, writes itself, and returns the text with a UTF-8 declaration. Nested objects start with
 * default values, so a response can be filled in field by field before it is serialized.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using ZallaLio.RemoteInterface.DataClasses;
using System.Xml.Serialization;

namespace RenbeRix.HelperClasses.AutoDiscover {
    #region XmlSchemaResponseMobile

    [XmlRoot("Autodiscover", Namespace = "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006")]
    public class AutoDiscoverMobile {
        [XmlElement("Response", Namespace = "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")]
        public ResponseMobile Response = new ResponseMobile();

        public string SerializeToXml() {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006");

            // A plain StringWriter reports UTF-16, so the XmlWriter would declare utf-16.
            // Utf8StringWriter makes the declaration say utf-8 instead.
            using (Utf8StringWriter stringWriter = new Utf8StringWriter()) {
                XmlSerializer serializer = new XmlSerializer(typeof(AutoDiscoverMobile), "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006");
                using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter)) {
                    serializer.Serialize(xmlWriter, this, namespaces);
                }
                return stringWriter.ToString();
            }
        }

        public sealed class Utf8StringWriter: StringWriter {
            public override Encoding Encoding {
                get { return Encoding.UTF8;  }
            }
        }
    }
    #endregion


    #region XmlSchemaOutlook

    [XmlRoot("Autodiscover")]
    public class AutoDiscoverDesktop {
        [XmlElement("Response", Namespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")]
        public ResponseDesktop Response = new ResponseDesktop();

        public string SerializeToXml() {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");
            namespaces.Add(string.Empty, "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006");

            StringBuilder stringBuilder = new StringBuilder();

            XmlSerializer serializer = new XmlSerializer(typeof(AutoDiscoverDesktop), "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006");
            // When writing to a StringBuilder the Encoding setting is ignored, so the declaration
            // is left out here and a utf-8 one is added on return. The output is indented with
            // tabs.
            using (XmlWriter w = XmlWriter.Create(stringBuilder, new XmlWriterSettings {
                OmitXmlDeclaration = true,
                Encoding = Encoding.UTF8,
                Indent = true,
                IndentChars = "\t"
            })) {
                serializer.Serialize(w, this, namespaces);
            }

            return @"<?xml version=""1.0"" encoding=""utf-8""?>" + stringBuilder;
        }
    }

    public class Account {
        public AccountType AccountType;
        /// <summary>
        /// Defaults to the settings action, so a new Account only needs its type and protocols
        /// filled in.
        /// </summary>
        public ActionType Action = ActionType.settings;
        /// <summary>
        /// Writes each list entry as a sibling Protocol element directly under Account, with no
        /// wrapping list element.
        /// </summary>
        [XmlElement("Protocol", typeof(Protocol))]
        public List<Protocol> protocols = new List<Protocol>();
    }

    public class Action {
        public Settings Settings = new Settings();
    }
    #endregion

    public class CultureClass {
        public string Culture = "en:en";
    }
}

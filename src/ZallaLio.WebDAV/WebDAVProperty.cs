using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZallaLio.WebDAV.Property;
using ZallaLio.WebDAV.Types;

namespace ZallaLio.WebDAV
{
    /// <summary>
    /// Property representation.  
    /// </summary>
    public class WebDAVProperty
    {
        /// <summary>
        /// Every property starts with an empty sub-collection, so SubProperties is never null.
        /// </summary>
        private WebDAVPropertyCollection _subProperties = new WebDAVPropertyCollection();

        /// <summary>
        /// Sub properties that can be attached to a property
        /// </summary>
        public WebDAVPropertyCollection SubProperties
        {
            get
            {
                return this._subProperties;
            }
        }
        /// <summary>
        /// Name of the property
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Namespace of the property
        /// </summary>
        public string Namespace { get; set; }
        /// <summary>
        /// Value of the property
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// True if the property is not intended to be set or created via protocol
        /// </summary>
        public bool Protected { get; set; }

        /// <summary>
        /// True if this property is visible as an AllProps request (if requested by the client - CalDav Clients like this)
        /// </summary>
        public bool VisibleInAllProps { get; set; }

        /// <summary>
        /// Constructor - developer must provide name, namespace and value from providers
        /// </summary>
        /// <param name="Name">Name of the property (XML element)</param>
        /// <param name="Namespace">Namespace of the element</param>
        /// <param name="Value">Value of the element</param>
        public WebDAVProperty(string Name, string Namespace, string Value)
        {
            this.Protected = false;
            this.Name = Name;
            this.Namespace = Namespace;
            // VisibleInAllProps keeps its default of false unless a provider sets it.
            this.Value = Value;
        }

        /// <summary>
        /// Collection of HTTP-Style attributes for the property.
        /// </summary>
        public Dictionary<string, string> Attributes { get {
            return _attributes; 
        } }
        /// <summary>
        /// String representation of a property, used for debugging to view properties.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}{1} = {2}", this.Namespace, this.Name, this.Value);
        }
        /// <summary>
        /// Writes the name of the element only
        /// </summary>
        public void ToXML(XmlTextWriter writer, bool nameOnly)
        {
            // This writes an empty element carrying only the name and namespace. Value, attributes
            // and sub-properties are left out.
            writer.WriteElementString(Namespaces.GetPrefix(this.Namespace), this.Name, this.Namespace, "");
        }
        /// <summary>
        /// Writes the Property out as valid xml, including name, namespace, value and attributes
        /// </summary>
        public void ToXML(XmlTextWriter writer)
        {
            // The prefix comes from Namespaces.GetPrefix, so a namespace it does not know is
            // written with an empty prefix.
            writer.WriteStartElement(Namespaces.GetPrefix(this.Namespace), this.Name, this.Namespace);
            // Attributes must be written straight after the start element. The writer rejects them
            // once text or child elements have been written.
            foreach (string attr in this.Attributes.Keys)
            {
                writer.WriteAttributeString(attr, this.Attributes[attr]);
            }
            // A null or empty value writes no text. With no sub-properties either, the element
            // stays empty.
            if (this.Value.HasValue())
                writer.WriteString(this.Value);
            // Sub-properties nest recursively as child elements after any text.
            foreach (WebDAVProperty prop in this.SubProperties)
                prop.ToXML(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Dirty clone method.  Doesn't implement a clone interface or complex graph manager.
        /// </summary>
        public WebDAVProperty Clone()
        {
            // MemberwiseClone copies the strings and flags. The two collections are then replaced,
            // so the clone shares neither sub-properties nor the attribute dictionary with the
            // original.
            WebDAVProperty prop = (WebDAVProperty)this.MemberwiseClone();
            prop._subProperties = this.SubProperties.Clone();
            prop._attributes = new Dictionary<string, string>(this.Attributes);
            return prop;
        }
        /// <summary>
        /// Dictionary holding the attribute keys and values
        /// </summary>
        public Dictionary<string, string> _attributes = new Dictionary<string, string>();
    }
}

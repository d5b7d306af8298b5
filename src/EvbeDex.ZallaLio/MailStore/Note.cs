using System;
using System.Collections;
using System.Xml;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Represents a note object
	/// </summary>
	public class Note
	{
		/// <summary>
		/// The 'guid' of the note. Also known as its 'uid'. This value should be unique for every note.
		/// </summary>
		public string guid = "";
        /// <summary>
        /// Gets or sets the hashcode of the Note contents used to detect changes
        /// </summary>
        public int DataHash = 0;
        /// <summary>
        /// Gets or sets the version number of the data which increments when changes occur
        /// </summary>
        public int DataVersion = 0;
		/// <summary>
		/// Gets or sets the color for the note
		/// </summary>
		public string color 
		{
			get { return _color; }
			set
			{
				// Changed gets the new color together with the current text, so the hash covers
				// the pair the note will hold after this set.
				Changed(text, value);
				_color = value; 
			}
		}
		private string _color = "";
		/// <summary>
		/// Gets or sets the text of the note
		/// </summary>
		public string text
		{
			get { return _text; }
			set
			{
				// This is the same as for color: the hash is taken from the new text together with
				// the current color.
				Changed(value, color);
				_text = value;
			}
		}
		private string _text = "";
        /// <summary>
        /// The last modified UTC of the Note
        /// </summary>
        public DateTime LastModifiedUTC = DateTime.UtcNow;
		/// <summary>
		/// The date the note was created
		/// </summary>
		public DateTime dateCreated = DateTime.Now;
        /// <summary>
        /// Gets or sets the type of the note (the type of message it was created from)
        /// </summary>
        public NoteType type = NoteType.Text;
        /// <summary>
        /// Gets or sets the categories of the note
        /// </summary>
        public string[] Categories = new string[0];

        private void Changed(string text, string color)
        {
            int currentHash = TextHelper.HashString(text + color);
            // A DataHash of 0 means no hash has been taken yet. The first set only records a hash
            // and does not bump DataVersion or the modified time.
            if (DataHash != 0 && currentHash != DataHash)
            {
                DataVersion++;
                LastModifiedUTC = DateTime.UtcNow;
            }
            DataHash = currentHash;
        }

		/// <summary>
		/// Gets the key used to uniquely identify this note in a list
		/// </summary>
        public string GetHashKey()
        {
            return guid.Trim().ToLowerInvariant();
        }

		/// <summary>
		/// Saves an note using XML
		/// </summary>
		/// <param name="xmlWriter">The XML stream to save on</param>
		public void SaveToXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("Note");
			// The guid is written in the same trimmed, lower case form that GetHashKey returns.
			xmlWriter.WriteElementString("guid", guid.Trim().ToLowerInvariant());
			xmlWriter.WriteElementString("type", type.ToString());
			xmlWriter.WriteElementString("text", text);
            // dateCreated is stored as a UTC file time, and LoadFromXml reads it back with
            // FromFileTimeUtc.
            xmlWriter.WriteElementString("dateCreated", dateCreated.ToFileTimeUtc().ToString());
			xmlWriter.WriteElementString("color", color);
			foreach(string category in Categories)
			{
				xmlWriter.WriteElementString("category", category);
			}
            // DataVersion and LastModifiedUTC are written after text and color. When loading, they
            // come later and overwrite the version bump and time that setting text and color
            // causes.
            xmlWriter.WriteElementString("DataVersion", DataVersion.ToString());
            xmlWriter.WriteElementString("LastModifiedUTC", LastModifiedUTC.Ticks.ToString());
            xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Loads an note using XML
		/// </summary>
		/// <param name="xmlReader">The XML stream to read from</param>
		public static Note LoadFromXml(XmlTextReader xmlReader)
		{
			Note n = new Note();
			string elementName = "";
			ArrayList categories = new ArrayList();

			while(xmlReader.Read())
			{
				if(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "note")
					break;

				// Values are taken only from Text nodes under the last element seen. An empty
				// element has no Text node, so its field keeps the default.
				if(xmlReader.NodeType == XmlNodeType.Element)
					elementName = xmlReader.Name;
				else if(xmlReader.NodeType == XmlNodeType.Text)
				{
					switch(elementName.ToLowerInvariant())
					{
						case "guid":
							n.guid = xmlReader.Value.Trim().ToLowerInvariant();
							break;
						case "type":
							// The type name is matched ignoring case. A name that is not a
							// NoteType throws.
							n.type = (NoteType)(Enum.Parse(typeof(NoteType), xmlReader.Value, true));
							break;
						case "text":
							// Setting text and then color runs Changed twice. The second call
							// bumps DataVersion if the pair changed, until a stored dataversion
							// replaces it.
							n.text = xmlReader.Value;
							break;
                        case "datecreated":
                            n.dateCreated = DateTime.FromFileTimeUtc(long.Parse(xmlReader.Value));
							break;
						case "color":
							n.color = xmlReader.Value;
							break;
						case "category":
							categories.Add(xmlReader.Value);
							break;
                        case "dataversion":
                            n.DataVersion = int.Parse(xmlReader.Value);
                            break;
                        case "lastmodifiedutc":
                            n.LastModifiedUTC = DateTime.FromBinary(long.Parse(xmlReader.Value));
                            break;
					}
				}
			}

			n.Categories = (string[])categories.ToArray(typeof(string));

			return n;
		}
	}
}

/*
 * Holds one content filter action, made of an action type and a string argument, and round-trips
 * it through XML. SaveToXml writes a wrapper element with a type child and, when set, an argument
 * child. LoadFromXml reads those children back and builds the action through the string
 * constructor. The type name is parsed ignoring case, and a name that matches no enum member makes
 * the load throw instead of returning null.
 */
using System;
using System.Xml;

namespace ZallaLio.Config.ContentFilters
{
	[Serializable]
	public class ContentFilterAction2
	{
        public ContentFilterActionType2 type;
        public bool isDefaultAction = false;

        /// <summary>
        /// Arguments. For a copy action the argument is the folder path, for example
        /// "Inbox", "Inbox/SubInbox" or "user@example.com".
        /// For a forward action the argument is the email address, for example
        /// "user@example.com".
        /// </summary>
        public string argument = "";

        public ContentFilterAction2(bool bypassInbox, String type, String argument)
		{
			this.type = GetContentFilterActionType(type);
			this.argument = argument;
		}
        public ContentFilterAction2(bool bypassInbox, ContentFilterActionType2 type, String argument)
		{
			this.type = type;
			this.argument = argument;
		}
        public ContentFilterAction2(ContentFilterActionType2 type, String argument)
		{
			this.type = type;
			this.argument = argument;
		}
        public ContentFilterAction2(String type, String argument)
        {
            this.type = GetContentFilterActionType(type);
            this.argument = argument;
        }

		/// <summary>
		/// Gives only the type name, such as PrefixSubject, and leaves out the argument.
		/// </summary>
		public override string ToString()
		{
			return type.ToString();
		}

		/// <summary>
		/// Converts a string value to its ContentFilterActionType equivalent.
		/// </summary>
		/// <param name="typeStr">typeStr</param>
		/// <returns>ContentFilterActionType2</returns>
		public static ContentFilterActionType2 GetContentFilterActionType(string typeStr)
		{
            // The final true makes the match ignore case, so "prefixsubject" and "PrefixSubject"
            // give the same value. Enum.Parse throws ArgumentException for a name that is not a
            // member, and it also accepts a numeric string.
            return (ContentFilterActionType2)Enum.Parse(typeof(ContentFilterActionType2), typeStr, true);
		}

        /// <summary>
        /// Expects the reader to sit on the opening tagName element. It reads forward to the
        /// matching end tag, compared ignoring case, and stops there.
        /// </summary>
        public static ContentFilterAction2 LoadFromXml(XmlTextReader reader, string tagName)
        {
            string type = "";
            string arg = "";

            string innerTag = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == tagName.ToLowerInvariant())
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    innerTag = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // Only text directly inside a type or argument element is kept. An element
                    // with empty content produces no text node, so its value stays empty, and a
                    // repeated element overwrites the earlier one.
                    switch (innerTag.ToLowerInvariant())
                    {
                        case "type":
                            type = reader.Value;
                            break;
                        case "argument":
                            arg = reader.Value;
                            break;
                    }
                }
            }

            // Without a type element there is nothing to build, so the caller gets null instead of
            // an action.
            if (type != "")
                return new ContentFilterAction2(false, type, arg);

            return null;
        }

        public void SaveToXml(XmlTextWriter writer, string tagName)
        {
            writer.WriteStartElement(tagName);
            writer.WriteElementString("type", type.ToString());
            // An empty argument is left out of the XML. LoadFromXml then keeps its default empty
            // string, so the round trip still returns an empty argument.
            if (argument != "")
                writer.WriteElementString("argument", argument);
            writer.WriteEndElement();
        }

		public ContentFilterActionType2 ActionType { get { return type; } set { type = value; } }
		public string Argument { get { return argument; } set { argument = value; } }
	}
}

using System;
using System.Collections;
using System.Xml;

namespace ZallaLio.Config.ContentFilters
{
	/// <summary>
	/// A ContentFilterGroup
	/// </summary>
	[Serializable]
	public class ContentFilterGroup
	{
		/// <summary>
		/// The id of the group
		/// </summary>
		public int id;
		
		/// <summary>
		/// The title of the group
		/// </summary>
		public string title;
		
		/// <summary>
		/// The match type of the group
		/// </summary>
		public ContentFilterGroupMatchType matchType;
		
		/// <summary>
		/// An array of ContentFilterAction2's
		/// </summary>
		public ContentFilterAction2[] actions = new ContentFilterAction2[0];
		
		/// <summary>
		/// An array of ContentFilter2's
		/// </summary>
		public ContentFilter2[] filters = new ContentFilter2[0];

		/// <summary>
		/// Creates a new ContentFilterGroup
		/// </summary>
		/// <param name="id">The id of the group</param>
		/// <param name="title">The title of the group</param>
		public ContentFilterGroup(int id, string title)
		{
			this.id = id;
			this.title = title;
		}
		
		/// <summary>
		/// Creates a new ContentFilterGroup
		/// </summary>
		/// <param name="id">The id of the group</param>
		/// <param name="title">The title of the group</param>
		/// <param name="matchType">The match type of the group</param>
		public ContentFilterGroup(int id, string title, ContentFilterGroupMatchType matchType)
		{
			this.id = id;
			this.title = title;
			this.matchType = matchType;
		}
		
		/// <summary>
		/// Loads an array of ContentFilterGroup's from an XmlTextReader
		/// </summary>
		/// <param name="reader">The XmlTextReader</param>
		/// <returns>An array of ContentFilterGroup's</returns>
		public static ContentFilterGroup[] LoadGroupsFromXml(XmlTextReader reader) 
		{
			ArrayList groupList = new ArrayList();

			// The reader must already sit on the ContentFilterGroups start element; loading begins
			// from the current position rather than searching for it.
			if (reader.Name.ToLowerInvariant() != "contentfiltergroups")
				throw new Exception("Tag name must match current xml reader position: ContentFilterGroups");
				
			while(reader.Read()) {
                // exit function when the groups end node is encountered
                if(reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "contentfiltergroups")
                    break;

                // Empty group elements are skipped, so a self-closing ContentFilterGroup never
                // produces a group.
                if(reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement && reader.Name.ToLowerInvariant() == "contentfiltergroup") {
					LoadSection_ContentFilterGroups_Group(reader, groupList);
				}
				
			}

			return (ContentFilterGroup[])groupList.ToArray(typeof(ContentFilterGroup));
		}
		
		/// <summary>
		/// Reads a group from an XmlTextReader into an arraylist
		/// </summary>
		/// <param name="reader">The xmltextreader</param>
		/// <param name="al">The arraylist</param>
		private static void LoadSection_ContentFilterGroups_Group(XmlTextReader reader, ArrayList al) 
		{
			// Defaults apply when a child element is absent: id 0, empty title and "and" matching.
			int id = 0;
			string title = "";
			ArrayList filters = new ArrayList();
			ArrayList actions = new ArrayList();
			string matchType = "and";
			string internalType = "None";
			
			string tmpName = "";
			
			while(reader.Read()) {
                // exit function when the group end node is encountered
                if(reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "contentfiltergroup")
                    break;

                // tmpName remembers the last opened element so that the following text node can be
                // routed to the field it belongs to.
                if(reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
					tmpName = reader.Name;
					
					if (tmpName.ToLowerInvariant() == "filter") {
						// Filter and action readers consume up to their own end tags, so this loop
						// resumes after them and their children are never taken as group fields.
						LoadSection_ContentFilterGroups_Group_Filter(reader, filters);
					} else if (tmpName.ToLowerInvariant() == "action") {
						LoadSection_ContentFilterGroups_Group_Action(reader, actions);
					}
					
                } else if(reader.NodeType == XmlNodeType.Text) {
					switch (tmpName.ToLowerInvariant()) {
						case "id":
							// A non-numeric id throws FormatException and aborts the whole load.
							id = Convert.ToInt32(reader.Value);
							break;
						case "title":
							title = reader.Value;
							break;
						case "matchtype":
							matchType = reader.Value.ToLowerInvariant();
							break;
						case "internaltype":
							internalType = reader.Value;
							break;
					}

                }
			}
			
			// A group without a title is dropped silently, along with its filters and actions.
			if (title.Length > 0) {
				ContentFilterGroup cfg = new ContentFilterGroup(id, title);
				cfg.filters = (ContentFilter2[])filters.ToArray(typeof(ContentFilter2));
				cfg.actions = (ContentFilterAction2[])actions.ToArray(typeof(ContentFilterAction2));
				// Any match type other than "or", compared case-insensitively, falls back to And.
				cfg.matchType = matchType == "or" ? ContentFilterGroupMatchType.Or : ContentFilterGroupMatchType.And;
				cfg.InternalType = (ContentFilterInternalType)Enum.Parse(typeof(ContentFilterInternalType), internalType, true);
				al.Add(cfg);
			}
			
		}
		
		/// <summary>
		/// Reads a filter from an XmlTextReader into an arraylist
		/// </summary>
		/// <param name="reader">The xmltextreader</param>
		/// <param name="al">The arraylist</param>
		private static void LoadSection_ContentFilterGroups_Group_Filter(XmlTextReader reader, ArrayList al) 
		{
			string field = "";
			// When no type element is given the filter defaults to "Contains", mirroring the save
			// side, which omits the type for Contains.
			string type = "Contains";
			bool wildCard = false;
			bool applyLogicalNot = false;
			ArrayList searchArguments = new ArrayList();
            string tmpName = "";

			while (reader.Read()) {
                // exit function when the filter end node is encountered
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "filter")
                    break;

                // Every element, empty ones included, updates tmpName; an empty element has no
                // text node, so the value stays at its default.
                if (reader.NodeType == XmlNodeType.Element) {
                    tmpName = reader.Name;
                }	else if (reader.NodeType == XmlNodeType.Text) {
					switch (tmpName.ToLowerInvariant()) {
						case "field":
							field = reader.Value;
							break;
						case "type":
							type = reader.Value;
							break;
						case "search":
							// Search elements accumulate, so a filter may carry several search
							// arguments in document order.
							searchArguments.Add(reader.Value);
							break;
						case "wildcard":
							// Boolean.Parse accepts only "true" or "false" in any case and throws
							// on anything else.
							wildCard = Boolean.Parse(reader.Value);
							break;
						case "applylogicalnot":
							applyLogicalNot = Boolean.Parse(reader.Value);
							break;
					}

				}
			}
			
			ContentFilter2 cf = new ContentFilter2((string[])searchArguments.ToArray(typeof(String)), field, type);
			cf.wildCard = wildCard;
            cf.ApplyLogicalNot = applyLogicalNot;
			
			al.Add(cf);
		}
		
		/// <summary>
		/// Reads an action from an XmlTextReader into an arraylist
		/// </summary>
		/// <param name="reader">The xmltextreader</param>
		/// <param name="al">The arraylist</param>
		private static void LoadSection_ContentFilterGroups_Group_Action(XmlTextReader reader, ArrayList al) 
		{
			ContentFilterAction2 cfa = ContentFilterAction2.LoadFromXml(reader, "action");
			if (cfa != null)
				al.Add(cfa);
		}
		
		/// <summary>
		/// Saves an array of ContentFilterGroup's to an XmlTextWriter
		/// </summary>
		/// <param name="writer">The XmlTextWriter</param>
		/// <param name="groups">An array of ContentFilterGroup's</param>
		public static void SaveGroupsToXml(XmlTextWriter writer, ContentFilterGroup[] groups) 
		{

			// An empty array writes nothing at all, not even an empty ContentFilterGroups element.
			if (groups.Length < 1)
				return;

			writer.WriteStartElement("ContentFilterGroups");
			foreach (ContentFilterGroup group in groups) {
				group.SaveToXml(writer);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Saves a ContentFilterGroup to an XmlTextWriter
		/// </summary>
		/// <param name="writer">The XmlTextWriter</param>
		private void SaveToXml(XmlTextWriter writer) 
		{
			writer.WriteStartElement("ContentFilterGroup");
			writer.WriteElementString("id", id.ToString());
			writer.WriteElementString("title", title);
			// The enum name is written ("And" or "Or"), which the loader lowercases before
			// comparing.
			writer.WriteElementString("matchtype", matchType.ToString());
			if (InternalType != ContentFilterInternalType.None)
				writer.WriteElementString("internaltype", InternalType.ToString());
			
			foreach (ContentFilter2 cf in filters) {
				writer.WriteStartElement("Filter");
				
				writer.WriteElementString("field", cf.field.ToString());
				
				if (cf.type != ContentFilterType2.Contains)
					writer.WriteElementString("type", cf.type.ToString());
				
				foreach (string s in cf.searchArguments) {
					// Empty search strings are not written, so they do not survive a save and
					// reload.
					if (s.Length > 0)
						writer.WriteElementString("search", s);
				}
				
				// The wildcard element is written only when true; the loader defaults it to false.
				if (cf.wildCard)
					writer.WriteElementString("wildcard", cf.wildCard.ToString());

                // The element name is mixed case here; the loader matches it case-insensitively.
                writer.WriteElementString("ApplyLogicalNot", cf.ApplyLogicalNot.ToString());				
				
				writer.WriteEndElement();
			}
			
			foreach (ContentFilterAction2 cfa in actions) {
				cfa.SaveToXml(writer, "Action");
			}
			
			writer.WriteEndElement();
		}

		public int ID { get { return id; } set { id = value; } }
		public ContentFilter2[] Filters { get { return filters; } set { filters = value; } }
		public ContentFilterAction2[] Actions { get { return actions; } set { actions = value; } }
		public ContentFilterInternalType InternalType { get; set; }
	}
}

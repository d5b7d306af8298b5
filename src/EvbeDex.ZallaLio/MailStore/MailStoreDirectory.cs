/*
 * Holds mail-store configuration records and reads and writes them as XML: an auto-clean folder
 * setting, content filter groups with their filters and actions, and a domain forwarding table.
 * Each loader reads forward from a start element, remembers the last element name it saw, puts the
 * next text node into a local, and stops at its own end tag, so the caller's reader ends up just
 * past that section. Group loading hands the reader to per-filter and per-action loaders. The
 * savers write element names that the loaders match case-insensitively. DomainForwarding replaces
 * its block array as a whole on each add or delete.
 */
using System;
using System.Xml;
using System.Net.Mail;
using System.Collections;
using EvbeDex.Common;
using EvbeDex.AntiSpam;
using EvbeDex.ZallaLio.SPF;

namespace EvbeDex.ZallaLio.MailStore
{
	#region various structures
	/// <summary>
	/// A folder's auto-clean limits in megabytes, with the byte values worked out on first read and
	/// cached.
	/// </summary>
	public class AutoCleanSetting
	{
		public string FolderName = "";
		public bool Enabled = false;
		/// <summary>
		/// Setting the megabyte value resets the cached byte count to -1, so the next
		/// ProcessThresholdBytes read recomputes it instead of returning a stale value.
		/// </summary>
		public int ProcessThresholdMB { get { return processThresholdMB; } set { processThresholdMB = value; processThresholdBytes = -1; } }
		public int ProcessGoalMB { get { return processGoalMB; } set { processGoalMB = value; processGoalBytes = -1; } }
		public int ProcessGoalBytes
		{
			get
			{
				// The -1 sentinel means not yet computed. For example, the default goal of 5 MB
				// becomes 5 * 1024 * 1024 = 5242880 bytes and is stored for later reads.
				if (processGoalBytes == -1) processGoalBytes = (processGoalMB * 1024 * 1024);
				return processGoalBytes;
			}
		}
		public int ProcessThresholdBytes
		{
			get
			{
				if (processThresholdBytes == -1) processThresholdBytes = (processThresholdMB * 1024 * 1024);
				return processThresholdBytes;
			}
		}
		/// <summary>
		/// These defaults of 10 and 5 are the same as the fallbacks LoadFromXml uses when an
		/// element is absent.
		/// </summary>
		private int processThresholdMB = 10;
		private int processGoalMB = 5;
		private int processGoalBytes = -1;
		private int processThresholdBytes = -1;

		public AutoCleanSetting(string _folderName, bool _enabled, int _processThresholdMB, int _processGoalMB)
		{
			this.FolderName = _folderName;
			this.Enabled = _enabled;
			this.ProcessThresholdMB = _processThresholdMB;
			this.ProcessGoalMB = _processGoalMB;
		}

		public void SaveToXml(XmlTextWriter writer, string tagName)
		{
			writer.WriteStartElement(tagName);
			writer.WriteElementString("Folder", this.FolderName.ToString());
			writer.WriteElementString("Enabled", this.Enabled.ToString());
			writer.WriteElementString("ProcessThresholdMB", this.ProcessThresholdMB.ToString());
			writer.WriteElementString("ProcessGoalMB", this.ProcessGoalMB.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Expects the reader to be on the start tag, and reads through the matching end tag.
		/// Returns null when no Folder text was found. Enabled and the MB values go through
		/// bool.Parse and int.Parse, which throw on text they cannot parse.
		/// </summary>
		public static AutoCleanSetting LoadFromXml(XmlTextReader reader, string tagName)
		{
			string folder = "";
			bool enabled = false;
			int threshold = 10;
			int goal = 5;
			string currentNode = "";
			
			while (reader.Read())
			{
				// The tag comparison ignores case, so the saved "Folder" matches the "folder" case
				// below.
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == tagName.ToLower()) break;
				if (reader.NodeType == XmlNodeType.Element) currentNode = reader.Name;
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (currentNode.ToLower())
					{
						case "folder":
							folder = reader.Value;
							break;
						case "enabled":
							enabled = bool.Parse(reader.Value);
							break;
						case "processthresholdmb":
							threshold = int.Parse(reader.Value);
							break;
						case "processgoalmb":
							goal = int.Parse(reader.Value);
							break;
					}
				}
			}

			if (folder != "") return new AutoCleanSetting(folder, enabled, threshold, goal);
			return null;
		}
	}

	public class ContentFilterGroup
	{
		public int id;
		public string title;
		public ContentFilterAction2[] actions;
		public ContentFilter2[] filters;
		/// <summary>
		/// Any loaded value other than "or" leaves the group as And.
		/// </summary>
		public ContentFilterGroupMatchType matchType = ContentFilterGroupMatchType.And;

		public ContentFilterGroup(int id, string title)
		{
			this.id = id;
			this.title = title;
		}

		/// <summary>
		/// Collects every non-empty ContentFilterGroup element found before the closing
		/// ContentFilterGroups tag.
		/// </summary>
		public static ContentFilterGroup[] LoadGroupsFromXml(XmlTextReader reader)
		{
			ArrayList groups = new ArrayList();
			// The caller must already have the reader on the ContentFilterGroups start tag,
			// otherwise this throws before reading anything.
			if (reader.Name.ToLower() != "contentfiltergroups") throw new Exception("Tag name must match current xml reader position: ContentFilterGroups");
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "contentfiltergroups") break;
				// Self-closing group elements are skipped because they have no end tag for the
				// group loader to stop at.
				if (reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement == false && reader.Name.ToLower() == "contentfiltergroup")
				{
					LoadSection_ContentFilterGroups_Group(reader, groups);
				}
			}
			return (ContentFilterGroup[])groups.ToArray(typeof(ContentFilterGroup));
		}

		/// <summary>
		/// Builds one group from the reader and adds it to groups only if a non-empty title was
		/// read. A missing id stays 0.
		/// </summary>
		private static void LoadSection_ContentFilterGroups_Group(XmlTextReader reader, ArrayList groups)
		{
			int id = 0;
			string title = "";
			ArrayList filters = new ArrayList();
			ArrayList actions = new ArrayList();
			string matchType = "and";
			string currentNode = "";
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "contentfiltergroup") break;
				if (reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement == false)
				{
					// Filter and Action elements hand the reader to sub-loaders, which read
					// through their own end tags. Because currentNode then still says filter or
					// action, stray text after them is ignored rather than taken as id or title.
					currentNode = reader.Name;
					if (currentNode.ToLower() == "filter")
						LoadSection_ContentFilterGroups_Group_Filter(reader, filters);
					else if (currentNode.ToLower() == "action")
						LoadSection_ContentFilterGroups_Group_Action(reader, actions);
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (currentNode.ToLower())
					{
						case "id":
							id = Convert.ToInt32(reader.Value);
							break;
						case "title":
							title = reader.Value;
							break;
						case "matchtype":
							matchType = reader.Value.ToLower();
							break;
					}
				}
			}
			if (title.Length > 0)
			{
				ContentFilterGroup cf = new ContentFilterGroup(id, title);
				cf.filters = (ContentFilter2[])filters.ToArray(typeof(ContentFilter2));
				cf.actions = (ContentFilterAction2[])actions.ToArray(typeof(ContentFilterAction2));
				// For example, "OR" was lowercased to "or" and gives Or, while "and" or any other
				// text gives And.
				cf.matchType = (matchType == "or" ? ContentFilterGroupMatchType.Or : ContentFilterGroupMatchType.And);
				groups.Add(cf);
			}
		}

		/// <summary>
		/// Every search element's text is added to the list in document order. Type defaults to
		/// Contains, because the saver omits Contains.
		/// </summary>
		private static void LoadSection_ContentFilterGroups_Group_Filter(XmlTextReader reader, ArrayList al)
		{
			string filter = "";
			string type = "Contains";
			bool wildCard = false;
			bool ApplyLogicalNot = false;
			ArrayList arguments = new ArrayList();
			string currentNode = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "filter") break;
				if (reader.NodeType == XmlNodeType.Element) currentNode = reader.Name;
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (currentNode.ToLower())
					{
						case "field":
							filter = reader.Value;
							break;
						case "type":
							type = reader.Value;
							break;
						case "search":
							arguments.Add(reader.Value);
							break;
						case "wildcard":
							wildCard = bool.Parse(reader.Value);
							break;
						case "applylogicalnot":
							ApplyLogicalNot = bool.Parse(reader.Value);
							break;
					}
				}
			}
			// The field and type strings go through case-insensitive Enum.Parse. An absent field
			// element leaves an empty string, which makes this constructor throw.
			ContentFilter2 cf = new ContentFilter2((string[])arguments.ToArray(typeof(string)), filter, type);
			cf.wildCard = wildCard;
			cf.ApplyLogicalNot = ApplyLogicalNot;
			al.Add(cf);
		}
		/// <summary>
		/// Actions with no type element come back as null and are dropped.
		/// </summary>
		private static void LoadSection_ContentFilterGroups_Group_Action(XmlTextReader reader, ArrayList al)
		{
			ContentFilterAction2 actionx = ContentFilterAction2.LoadFromXml(reader, "action");
			if (actionx != null) al.Add(actionx);
		}

		public static void SaveGroupsToXml(XmlTextWriter writer, ContentFilterGroup[] groups)
		{
			// An empty array writes no ContentFilterGroups element at all, so loading then finds
			// no groups.
			if (groups.Length > 0)
			{
				writer.WriteStartElement("ContentFilterGroups");
				foreach (ContentFilterGroup group in groups)
					group.SaveToXml(writer);
				writer.WriteEndElement();
			}
		}
		private void SaveToXml(XmlTextWriter writer)
		{
			writer.WriteStartElement("ContentFilterGroup");
			writer.WriteElementString("id", id.ToString());
			writer.WriteElementString("title", title);
			writer.WriteElementString("matchtype", matchType.ToString());

			foreach (ContentFilter2 filter in filters)
			{
				writer.WriteStartElement("Filter");
				writer.WriteElementString("field", filter.field.ToString());
				// Contains is left out because the loader defaults to it. Empty search strings are
				// skipped, and wildcard is written only when true, since false is its loaded
				// default.
				if (filter.type != ContentFilterType2.Contains) writer.WriteElementString("type", filter.type.ToString());
				foreach (string search in filter.searchArguments)
					if (search.Length > 0) writer.WriteElementString("search", search);
				if (filter.wildCard) writer.WriteElementString("wildcard", filter.wildCard.ToString());
				writer.WriteElementString("ApplyLogicalNot", filter.ApplyLogicalNot.ToString());
				writer.WriteEndElement();
			}
			foreach (ContentFilterAction2 action in actions)
				action.SaveToXml(writer, "Action");
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Content filter action whose type is parsed from its name. The saver writes only type and
	/// argument, so bypassInbox is always false after a reload.
	/// </summary>
	public class ContentFilterAction2
	{
		public bool bypassInbox = false;
		public ContentFilterActionType2 type = ContentFilterActionType2.None;
		public string argument = "";
		public bool isCompleted = false;

		public ContentFilterAction2(bool bypassInbox, string type, string argument)
		{
			this.bypassInbox = bypassInbox;
			this.type = GetContentFilterActionType(type);
			this.argument = argument;
		}
		public ContentFilterAction2(bool bypassInbox, ContentFilterActionType2 type, string argument)
		{
			this.bypassInbox = bypassInbox;
			this.type = type;
			this.argument = argument;
		}
		public override string ToString()
		{
			return type.ToString();
		}

		/// <summary>
		/// Case-insensitive enum name lookup. An unknown name throws instead of returning None.
		/// </summary>
		public static ContentFilterActionType2 GetContentFilterActionType(string typeStr)
		{
			return (ContentFilterActionType2)Enum.Parse(typeof(ContentFilterActionType2), typeStr, true);
		}

		public static ContentFilterAction2 LoadFromXml(XmlTextReader reader, string tagName)
		{
			string type = "";
			string arg = "";
			string currentNode = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == tagName.ToLower()) break;
				if (reader.NodeType == XmlNodeType.Element) currentNode = reader.Name;
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (currentNode.ToLower())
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

			// A missing type element yields null, which the group's action loader discards.
			if (type != "") return new ContentFilterAction2(false, type, arg);
			return null;
		}

		public void SaveToXml(XmlTextWriter writer, string tagName)
		{
			writer.WriteStartElement(tagName);
			writer.WriteElementString("type", this.type.ToString());
			// The argument is left out when empty, and the loader then falls back to "".
			if (argument != "") writer.WriteElementString("argument", this.argument);
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Describes a single filter test: which field, which comparison, its search strings, and the
	/// wildcard and negation flags.
	/// </summary>
	public class ContentFilter2
	{
		public ContentFilterType2 type;
		public ContentFilterFieldType2 field;
		public string[] searchArguments;
		public bool wildCard = false;
		public bool ApplyLogicalNot = false;

		public ContentFilter2(string field, string type)
		{
			this.field = GetField(field);
			this.type = GetContentType(type);
			// An empty array rather than null, so the saver's foreach over searchArguments works
			// for filters built this way.
			this.searchArguments = new string[] { };
		}
		public ContentFilter2(string[] searchArgs, string field, string type)
		{
			this.searchArguments = searchArgs;
			this.field = GetField(field);
			this.type = GetContentType(type);
		}
		public ContentFilter2(string[] searchArgs, ContentFilterFieldType2 field, ContentFilterType2 type)
		{
			this.searchArguments = searchArgs;
			this.field = field;
			this.type = type;
		}

		private ContentFilterFieldType2 GetField(string field)
		{
			return (ContentFilterFieldType2)Enum.Parse(typeof(ContentFilterFieldType2), field, true);
		}
		private ContentFilterType2 GetContentType(string type)
		{
			return (ContentFilterType2)Enum.Parse(typeof(ContentFilterType2), type, true);
		}
	}

	public class ContentFilterAction
	{
		public bool bypassInbox = false;
		public ContentFilterActionType type = ContentFilterActionType.None;
		public string target = "";

		public ContentFilterAction(bool bypassInbox, ContentFilterActionType type)
		{
			this.bypassInbox = bypassInbox;
			this.type = type;
		}
		public ContentFilterAction(bool bypassInbox, ContentFilterActionType type, string target)
		{
			this.bypassInbox = bypassInbox;
			this.type = type;
			this.target = target;
		}
		public override string ToString()
		{
			return type.ToString();
		}
	}

	public class CustomVariable
	{
		public string name = "";
		public string val = "";

		public CustomVariable(string name, string val)
		{
			this.name = name;
			this.val = val;
		}
	}

	/// <summary>
	/// Forwarding table mapping domains to a target address through numbered blocks.
	/// </summary>
	public class DomainForwarding
	{
		/// <summary>
		/// The id given to the next block created from an address and domains. It increases by one
		/// per add and is moved past the highest id by AddBlock(DomainForwardingBlock).
		/// </summary>
		public int nextBlockID = 0;
		public DomainForwardingBlock[] blocks = new DomainForwardingBlock[]{};
		private readonly object blocksLock = new object();
		
		public DomainForwarding()
		{
		}

		public void AddBlock(string targetAddress, string[] domains)
		{
			// The new array is sized inside the lock, so no other add runs between sizing and
			// copying.
			DomainForwardingBlock[] newBlocks;
			DomainForwardingBlock newBlock;
			lock (this.blocksLock)
			{
				newBlocks = new DomainForwardingBlock[this.blocks.Length + 1];
				newBlock = new DomainForwardingBlock(nextBlockID++, targetAddress, domains);
				for (int k = 0; k < blocks.Length; k++)
					newBlocks[k] = blocks[k];
				newBlocks[newBlocks.Length - 1] = newBlock;
				this.blocks = newBlocks;
			}
		}

		/// <summary>
		/// Same copy-and-append as the string[] overload, with the domains given as an ArrayList.
		/// </summary>
		public void AddBlock(string targetAddress, ArrayList domainList)
		{
			DomainForwardingBlock[] newBlocks;
			DomainForwardingBlock newBlock;
			lock (this.blocksLock)
			{
				newBlocks = new DomainForwardingBlock[this.blocks.Length + 1];
				newBlock = new DomainForwardingBlock(nextBlockID++, targetAddress, domainList);
				for (int k = 0; k < blocks.Length; k++)
					newBlocks[k] = blocks[k];
				newBlocks[newBlocks.Length - 1] = newBlock;
				this.blocks = newBlocks;
			}
		}
		/// <summary>
		/// Keeps the block's own id. nextBlockID becomes one more than the largest id among the
		/// existing blocks and the new one, so for existing ids 0 and 3, adding id 1 sets it to 4.
		/// Duplicate ids are not checked.
		/// </summary>
		public void AddBlock(DomainForwardingBlock block)
		{
			DomainForwardingBlock[] newBlocks;
			int nextID = block.id;
			lock (this.blocksLock)
			{
				newBlocks = new DomainForwardingBlock[this.blocks.Length + 1];
				for (int k = 0; k < blocks.Length; k++)
				{
					newBlocks[k] = blocks[k];
					nextID = (blocks[k].id > nextID ? blocks[k].id : nextID);
				}
				nextBlockID = nextID + 1;
				newBlocks[newBlocks.Length - 1] = block;
				this.blocks = newBlocks;
			}
		}

		private void LoadBlock(int blockID)
		{
		}

		/// <summary>
		/// Finds the first block with the given id and throws if there is none. The block is
		/// changed in place after the search, so any holder of the current array sees the new
		/// address and domains.
		/// </summary>
		public  void UpdateBlock(int blockID, string targetAddress, string[] domains)
		{
			DomainForwardingBlock updateBlock = null;
			lock (this.blocks.SyncRoot)
			{
				for (int k = 0; k < this.blocks.Length; k++)
				{
					if (this.blocks[k].id == blockID)
					{
						updateBlock = (DomainForwardingBlock)this.blocks[k];
						break;
					}
				}
			}
			if (updateBlock == null) throw new Exception(string.Format("Update failed.  Store and forward object with id '{0}' does not exist", blockID));
			updateBlock.targetAddress = targetAddress;
			updateBlock.SetDomains(domains);
		}
		/// <summary>
		/// Rebuilds the array without any block having that id. An unknown id keeps the same
		/// contents, though the array is still replaced.
		/// </summary>
		public  void DeleteBlock(int blockID)
		{
			ArrayList blockList = new ArrayList();
			lock (this.blocksLock)
			{
				for (int k = 0; k < this.blocks.Length; k++)
				{
					if (this.blocks[k].id != blockID) blockList.Add(this.blocks[k]);
				}
				this.blocks = (DomainForwardingBlock[])blockList.ToArray(typeof(DomainForwardingBlock));
			}
		}

		/// <summary>
		/// Trims and lowercases the domain before asking each block whether it contains it. The
		/// first matching block in array order supplies the address. Returns false with an empty
		/// target when nothing matches.
		/// </summary>
		public  bool GetTargetAddress(string domainName, out string targetAddress)
		{
			targetAddress = "";
			domainName = domainName.Trim().ToLower();
			lock (this.blocks.SyncRoot)
			{
				for (int k = 0; k < this.blocks.Length; k++)
				{
					if (this.blocks[k].Contains(domainName))
					{
						targetAddress = ((DomainForwardingBlock)this.blocks[k]).targetAddress;
						return true;
					}
				}
			}
			return false;
		}
	}
	#endregion various structures
}

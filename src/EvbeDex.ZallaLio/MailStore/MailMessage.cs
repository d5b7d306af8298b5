using System;
using EvbeDex.ZallaLio.GroupFileAccess;
using RFC2822Header = EvbeDex.ZallaLio.Mime.RFC2822Header;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A message record of a folder: its UID, size, internal date and flags as kept in mailbox.cfg,
	/// with the message text read from the day's group file.
	/// </summary>
	public class MailMessage : MimeReader
	{
		/// <summary>
		/// The message flags. A field, so callers can set single flags of the struct in place.
		/// </summary>
		public MessageFlags Flags;

		private GroupFile groupFile;
		private readonly uint uid;
		private readonly DateTime internalDate;
		private readonly int size;

		public MailMessage(GroupFile groupFile, uint uid, DateTime internalDate, int size, MessageFlags flags)
		{
			this.groupFile = groupFile;
			this.uid = uid;
			this.internalDate = internalDate;
			this.size = size;
			this.Flags = flags;
		}

		public uint Uid
		{
			get { return uid; }
		}

		public DateTime InternalDate
		{
			get { return internalDate; }
		}

		public int Size
		{
			get { return size; }
		}

		/// <summary>
		/// The group file that holds the message text.
		/// </summary>
		public GroupFile GroupFile
		{
			get { return groupFile; }
		}

		protected override RFC2822Header LoadHeader()
		{
			return groupFile.LoadHeader(Item);
		}

		protected override MimePart LoadParts()
		{
			return groupFile.GetParts(Item);
		}

		private GroupFileItem Item
		{
			get
			{
				GroupFileItem item = groupFile.GetHeaderItem(uid);
				if (item == null)
					throw new GroupFileCorruptException(groupFile.GetHashKey());
				return item;
			}
		}

		/// <summary>
		/// Moves the record to another group file, after the group file was rewritten.
		/// </summary>
		public void SetGroupFile(GroupFile file)
		{
			groupFile = file;
			FreeMemory();
		}

		/// <summary>
		/// The key of the record in its folder's message table.
		/// </summary>
		public uint GetHashKey()
		{
			return uid;
		}

		/// <summary>
		/// The bare addresses of a To or Cc header value ("Name &lt;a@b&gt;, c@d"), lower-cased.
		/// </summary>
		public static string[] GetRecipients(string headerValue)
		{
			string[] addresses = EvbeDex.Common.Text.EmailParser.GetEmailAddresses(headerValue);
			for (int i = 0; i < addresses.Length; i++)
				addresses[i] = addresses[i].ToLowerInvariant();
			return addresses;
		}

		/// <summary>
		/// True if a text part of the message contains matchStr, ignoring case.
		/// </summary>
		public bool Contains(string matchStr)
		{
			return groupFile.Contains(MainPart, matchStr);
		}

		/// <summary>
		/// Feeds the whole message as blocks of bytes.
		/// </summary>
		public void FeedMessage(MessageByteFeederDelegate messageFeeder)
		{
			GroupFileItem item = Item;
			groupFile.FeedMessage(item.startOffset, item.endOffset, messageFeeder);
		}

		/// <summary>
		/// Feeds the whole message line by line.
		/// </summary>
		public void FeedMessage(MessageLineFeederDelegate messageFeeder)
		{
			GroupFileItem item = Item;
			groupFile.FeedMessage(item.startOffset, item.endOffset, messageFeeder);
		}

		/// <summary>
		/// Feeds readCount bytes from startByte, counted from the start of the message.
		/// </summary>
		public override void FeedMessagePart(MessageByteFeederDelegate partFeeder, int startByte, int readCount)
		{
			groupFile.FeedMessagePart(partFeeder, (int)Item.startOffset + startByte, readCount);
		}

		public override void FeedMessagePart(MessageLineFeederDelegate partFeeder, MimePart messagePart)
		{
			groupFile.FeedMessagePart(partFeeder, messagePart);
		}

		public override string ExtractPart(MimePart messagePart)
		{
			return groupFile.ExtractPart(messagePart);
		}

		/// <summary>
		/// Feeds the header and the first bodyLinesRequested lines of the body.
		/// </summary>
		public void FeedMessageHeaderAndLines(int bodyLinesRequested, MessageLineFeederDelegate messageFeeder)
		{
			groupFile.FeedMessageHeaderAndLines(Item, bodyLinesRequested, messageFeeder);
		}
	}
}

using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	///  Base class for IMAP search keys.
	/// </summary>
	public abstract class SearchKey
	{
		/// <summary>
		/// Returns true when the message meets this criterion.
		/// </summary>
		public abstract bool			Match(MailMessage message);
	}

	/// <summary>
	///  Search key that combines two search keys.
	/// </summary>
	public class OrKey : SearchKey
	{
		private SearchKey				searchKey1;						// Search Key 1
		private SearchKey				searchKey2;						// Search Key 2

		public OrKey(SearchKey searchKey1, SearchKey searchKey2)
		{
			this.searchKey1 = searchKey1;
			this.searchKey2 = searchKey2;
		}

		public override bool Match(MailMessage message)
		{
			return false;
		}
	}

	/// <summary>
	///  Search key that wraps another search key.
	/// </summary>
	public class NotKey : SearchKey
	{
		private SearchKey				searchKey;						// The wrapped search key

		public NotKey(SearchKey searchKey)
		{
			this.searchKey = searchKey;
		}
		
		public override bool Match(MailMessage message)
		{
			return false;
		}
	}

	/// <summary>
	///  Messages that contain a specific header
	/// </summary>
	public class HeaderKey : SearchKey
	{
		private string					searchStr = "";					// String to search for in the header
		private string					headerField = "";				// Header field to search in

		public HeaderKey(string headerField, string searchStr)
		{
			this.headerField = headerField;
			// Upper-cased once here, because Match compares against the upper-cased header.
			this.searchStr = searchStr.ToUpperInvariant();
		}

		public override bool Match(MailMessage message)
		{
			// Search in the header field
			string strHeader = message.Header[headerField] ?? "";
			// Encoded words in the header are decoded before matching, so text in an encoded
			// subject can be found. A missing header becomes empty and matches only an empty
			// search string.
			strHeader = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(strHeader).ToUpperInvariant();
			// A plain substring test without culture rules, on text that has been upper-cased on
			// both sides.
			if (strHeader.IndexOf(searchStr) != -1)
				return true;

			return false;
		}
	}

	/// <summary>
	///  Messages that contain the specified string in the body of the message.
	/// </summary>
	public class BodyKey : SearchKey
	{
		private string					searchStr = "";

		public BodyKey(string searchStr)
		{
			// Stored upper-cased. Match passes it to message.Contains as it is.
			this.searchStr = searchStr.ToUpperInvariant();
		}

		public override bool Match(MailMessage message)
		{
			// Search in the message body
			if (message.Contains(searchStr))
				return true;

			return false;
		}
	}

	/// <summary>
	///  All messages in the mailbox; the default initial key for ANDing.
	/// </summary>
	public class AllKey : SearchKey
	{
		public override bool Match(MailMessage message)
		{
			return true;
		}
	}

	/// <summary>
	///  Messages that are larger or smaller than the specified byte size.
	/// </summary>
	public class SizeKey : SearchKey
	{
		private int						size;							// size to use in the test
		private bool					lessThan;						// True to test for a smaller size than the specified size, false to search for larger than the specified size

		/// <summary>
		/// Both tests include the bound itself, so a message of exactly this size matches whether
		/// lessThan is true or false.
		/// </summary>
		public SizeKey(int size, bool lessThan)
		{
			this.size = size;
			this.lessThan = lessThan;
		}

		public override bool Match(MailMessage message)
		{
			if (lessThan && message.Size <= size)
				return true;
			if (!lessThan && message.Size >= size)
				return true;

			return false;
		}
	}

	/// <summary>
	///  Messages whose internal date is before, on or after the specified date.
	/// </summary>
	public class InternalDateKey : SearchKey
	{
		private bool					before;							// True to check for before
		private bool					on;								// True to check for on
		private bool					after;							// True to check for after
		private DateTime				date = DateTime.MinValue;		// The date to use in the test

		/// <summary>
		/// The three flags are ORed together, so one key can stand for a range such as "on or
		/// before".
		/// </summary>
		public InternalDateKey(DateTime date, bool before, bool on, bool after)
		{
			this.before = before;
			this.on = on;
			this.after = after;
			this.date = date;
		}

		public override bool Match(MailMessage message)
		{
			if (before && message.InternalDate < date)
				return true;
			// "On" compares calendar dates only, while "before" and "after" compare the full time.
			// A message from later on the same day therefore counts as both on and after.
			if (on && message.InternalDate.Date == date.Date)
				return true;
			if (after && message.InternalDate > date)
				return true;

			return false;
		}
	}

	/// <summary>
	///  Messages whose [RFC-2822] Date: header
	///  is before, on or after the specified date.
	/// </summary>
	public class RFC822DateKey : SearchKey
	{
		private bool					before;							// True to check for before
		private bool					on;								// True to check for on
		private bool					after;							// True to check for after
		private DateTime				date = DateTime.MinValue;		// The date to use in the test

		public RFC822DateKey(DateTime date, bool before, bool on, bool after)
		{
			this.before = before;
			this.on = on;
			this.after = after;
			this.date = date;
		}

		public override bool Match(MailMessage message)
		{
			DateTime headerDate;

			try
			{
				// Parsing uses the current culture. A missing or unparsable Date header makes
				// Parse throw, and the catch below turns that into no match.
				headerDate = DateTime.Parse(message.Header["date"]);
				if (before && headerDate < date)
					return true;
				if (on && headerDate.Date == date.Date)
					return true;
				if (after && headerDate > date)
					return true;
			}
			catch { }
			return false;
		}
	}

	/// <summary>
	///  Messages that contain the specified string in the
	///  header or body of the message.
	/// </summary>
	public class TextKey : SearchKey
	{
		private string					searchStr = "";					// The string to search for

		public TextKey(string searchStr)
		{
			this.searchStr = searchStr.ToUpperInvariant();
		}

		public override bool Match(MailMessage message)
		{
			// Search in the header
			if (message.Header.ToString().ToUpperInvariant().IndexOf(searchStr) != -1)
				return true;

			// Search in the message body
			if (message.Contains(searchStr))
				return true;

			return false;
		}
	}

	/// <summary>
	///  A search key given in parenthesis.
	/// </summary>
	public class ParenthesizedKey : SearchKey
	{
		private ArrayList				searchKeyList = new ArrayList();	// Collection of search keys
		
		public ParenthesizedKey(ref int index, ref string[] arguments)
		{
		}

		public override bool Match(MailMessage message)
		{
			return false;
		}
	}

	/// <summary>
	///  Messages with the specified flag (ANSWERED, DELETED,
	///  DRAFT, FLAGGED, RECENT, SEEN, FORWARDED, REPLIED).
	/// </summary>
	public class FlagKey : SearchKey
	{
		private bool					not;							// True to test for NOT, false to check for normal
		private string					flag = "";						// The flag to check for

		public FlagKey(string flag, bool not)
		{
			this.flag = flag;
			this.not = not;
		}

		public override bool Match(MailMessage message)
		{
			// Backslashes are removed and case is ignored, so "\Seen" and "seen" both map to SEEN.
			switch (flag.Replace("\\", "").ToUpperInvariant())
			{
				case "ANSWERED":
					// When not is true, the key matches messages that do not have the flag.
					if (not)
					{
						if (!message.Flags.isAnswered)
							return true;
					}
					else
					{
						if (message.Flags.isAnswered)
							return true;
					}
					break;
				case "DELETED":
					if (not)
					{
						if (!message.Flags.isDeleted)
							return true;
					}
					else
					{
						if (message.Flags.isDeleted)
							return true;
					}
					break;
				case "DRAFT":
					if (not)
					{
						if (!message.Flags.isDraft)
							return true;
					}
					else
					{
						if (message.Flags.isDraft)
							return true;
					}
					break;
				case "FLAGGED":
					if (not)
					{
						if (!message.Flags.isFlagged)
							return true;
					}
					else
					{
						if (message.Flags.isFlagged)
							return true;
					}
					break;
				case "RECENT":
					if (not)
					{
						if (!message.Flags.isRecent)
							return true;
					}
					else
					{
						if (message.Flags.isRecent)
							return true;
					}
					break;
				case "SEEN":
					if (not)
					{
						if (!message.Flags.isSeen)
							return true;
					}
					else
					{
						if (message.Flags.isSeen)
							return true;
					}
					break;
				case "FORWARDED":
					if (not)
					{
						if (!message.Flags.isForwarded)
							return true;
					}
					else
					{
						if (message.Flags.isForwarded)
							return true;
					}
					break;
				case "REPLIED":
					if (not)
					{
						if (!message.Flags.isReplied)
							return true;
					}
					else
					{
						if (message.Flags.isReplied)
							return true;
					}
					break;
				// An unknown flag never matches, even when not is true.
				default:
					return false;
			}
			return false;
		}
	}
}

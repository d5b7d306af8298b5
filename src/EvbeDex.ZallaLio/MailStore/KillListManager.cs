using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The kill list: senders whose mail is refused. An entry matches a sender address that equals,
	/// begins with or ends with its text, ignoring case.
	/// </summary>
	public class KillListManager
	{
		private readonly List<KillListItem> items = new List<KillListItem>();

		public KillListItem[] KillList
		{
			get
			{
				lock (items)
					return items.ToArray();
			}
		}

		public void Add(KillListItem item)
		{
			lock (items)
				items.Add(item);
		}

		/// <summary>
		/// True if an entry matches the sender address.
		/// </summary>
		public bool IsBlocked(string fromAddress)
		{
			if (fromAddress == null)
				return false;

			string address = fromAddress.Trim().ToLowerInvariant();
			foreach (KillListItem item in KillList)
			{
				string compare = (item.CompareStr ?? "").Trim().ToLowerInvariant();
				if (compare.Length == 0)
					continue;

				switch (item.ComparisonType)
				{
					case KillListComparisonType.BeginsWith:
						if (address.StartsWith(compare)) return true;
						break;
					case KillListComparisonType.EndsWith:
						if (address.EndsWith(compare)) return true;
						break;
					default:
						if (address == compare) return true;
						break;
				}
			}
			return false;
		}
	}
}

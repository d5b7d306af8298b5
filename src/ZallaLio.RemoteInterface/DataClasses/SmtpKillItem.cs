using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// One entry of the SMTP kill list: a search string and how it is compared.
	/// </summary>
	[Serializable]
	public class SmtpKillItem
	{
		public string searchString = "";
		public KillListCompareType compareType = KillListCompareType.Equals;

		public SmtpKillItem()
		{
		}

		public SmtpKillItem(string searchString, KillListCompareType compareType)
		{
			this.searchString = searchString;
			this.compareType = compareType;
		}

		/// <summary>
		/// The item as one string ("type:search string") that FromHash turns back into the item.
		/// </summary>
		public string CreateHash()
		{
			return ((int)compareType).ToString() + ":" + searchString;
		}

		public static SmtpKillItem FromHash(string hash)
		{
			int colon = hash.IndexOf(':');
			return new SmtpKillItem(hash.Substring(colon + 1), (KillListCompareType)int.Parse(hash.Substring(0, colon)));
		}

		public override string ToString()
		{
			return compareType.ToString() + ": " + searchString;
		}
	}
}

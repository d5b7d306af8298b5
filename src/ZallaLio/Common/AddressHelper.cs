namespace ZallaLio.Common
{
	/// <summary>
	/// One address as written in a recipient list: "Name &lt;user@example.com&gt;" or the bare address.
	/// </summary>
	public class AddressHelper
	{
		public AddressHelper(string address)
		{
			address = (address ?? "").Trim();
			int open = address.IndexOf('<');
			int close = address.LastIndexOf('>');
			Email = open >= 0 && close > open ? address.Substring(open + 1, close - open - 1).Trim() : address;
		}

		/// <summary>
		/// The bare address.
		/// </summary>
		public string Email { get; private set; }
	}
}

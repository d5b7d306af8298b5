using System;

namespace ZallaLio.Config
{
	/// <summary>
	/// An address of the known-addresses list with where it came from (a source code such as
	/// "gal" or "global address list").
	/// </summary>
	[Serializable]
	public class BasicUserEmailDataWithSource : BasicUserEmailData
	{
		public string Source { get; set; } = string.Empty;
	}
}

using System;

namespace ZallaLio.Config
{
	/// <summary>
	/// An address offered by the compose page's auto-complete.
	/// </summary>
	[Serializable]
	public class BasicUserEmailData
	{
		public string EmailAddress { get; set; }
		public string DisplayAs { get; set; }
		public string ID { get; set; }
	}
}

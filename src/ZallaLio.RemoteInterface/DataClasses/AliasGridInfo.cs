using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// One alias as the domain's aliases grid lists it: its name, targets and flags.
	/// </summary>
	[Serializable]
	public class AliasGridInfo
	{
		public string Name { get; set; }
		public string[] Targets { get; set; }
		public bool ShowInGal { get; set; }
		public bool ShowInXmpp { get; set; }
		public bool InternalOnly { get; set; }
		public bool IncludeAllDomainUsers { get; set; }
		public bool IsDisposable { get; set; }
	}
}

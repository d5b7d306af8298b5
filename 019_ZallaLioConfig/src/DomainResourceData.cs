using System;

namespace ZallaLio.Config
{
	/// <summary>
	/// A calendar or task list the domain owns (a room or equipment), shared with its users.
	/// </summary>
	[Serializable]
	public class DomainResourceData
	{
		public string name = "";
	}
}

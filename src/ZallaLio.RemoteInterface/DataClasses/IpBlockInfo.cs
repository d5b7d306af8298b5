using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// An IP address the server currently blocks, and why.
	/// </summary>
	[Serializable]
	public class IpBlockInfo
	{
		public enum BlockTypes
		{
			PasswordBruteForceIP,
			DenialOfService,
			Harvesting,
			BouncedSpammer,
			InternalSpammer
		}

		public string IP = "";
		public BlockTypes BlockType;
		public string RuleDescription = "";
		/// <summary>The service whose list holds the block.</summary>
		public ServerType Protocol;
		/// <summary>Connections from the address within the rule's watch period that led to its block.</summary>
		public int Count;
	}
}

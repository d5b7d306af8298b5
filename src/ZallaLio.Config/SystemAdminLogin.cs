using System;

namespace ZallaLio.Config
{
	/// <summary>
	/// A login that may administer the whole server; the primary one is the settings' system admin.
	/// </summary>
	[Serializable]
	public class SystemAdminLogin
	{
		public string ID { get; set; }
		public string Username { get; set; }
		public string Description { get; set; }
		public DateTime DateCreated { get; set; }
		public string UserPasswordHash { get; set; }
		public bool EnableIpAccessRestriction { get; set; }
		public System.Collections.Generic.List<IpAccess> IpAccessRestrictions { get; set; } = new System.Collections.Generic.List<IpAccess>();
		public bool IsPrimaryAdmin { get; set; }
		public bool AllowPasswordsInAPI { get; set; }
		public bool AllowImpersonation { get; set; }
	}
}

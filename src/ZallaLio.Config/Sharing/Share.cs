using System;

namespace ZallaLio.Config.Sharing
{
	/// <summary>
	/// Summary description for Share.
	/// </summary>
	[Serializable]
	public class Share
	{
		/// <summary>
		/// The fields are read-only after construction, so changing a share means creating a new
		/// Share.
		/// </summary>
		private bool m_isGroup;
		private string m_id;
		private SharingPermission m_permission;

		/// <summary>
		/// Constructs the share entry
		/// </summary>
		/// <param name="id"></param>
		/// <param name="isGroup"></param>
		/// <param name="permission"></param>
		public Share(string id, bool isGroup, SharingPermission permission)
		{
			m_id = id;
			m_permission = permission;
			m_isGroup = isGroup;
		}

		/// <summary>
		/// The ID of the entry being shared (could be a username or a user group)
		/// </summary>
		public string ID
		{
			get { return m_id; }
		}

		/// <summary>
		/// The permission level the share entry has
		/// </summary>
		public SharingPermission Permission
		{
			get { return m_permission; }
		}

		/// <summary>
		/// Whether the share ID is a user group
		/// </summary>
		public bool IsShareuserUserGroup
		{
			get { return m_isGroup; }
		}
	}
}

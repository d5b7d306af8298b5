/*
 * Wraps a folder in a tree of SFolder nodes that know their parent and their children, copying the
 * folder's state and sharing switches. The constructor builds the whole subtree recursively.
 * AddSubfolder and RemoveSubfolder keep each child's parent link in step with the parent's list.
 * Contains and GetFolder walk this tree depth-first. The sharing members return None, null or
 * false, or simply return, when sharing is disabled.
 */
using System;
using System.Collections;
using System.Globalization;

using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Sharing
{
	[Serializable()]
	public class SFolder : Folder, IShareable
	{
		/// <summary>
		/// Shared placeholder with no parent and no path, built from Folder.Empty; its subfolders
		/// come from Folder.Empty's own list.
		/// </summary>
		public static SFolder Empty = new SFolder(Folder.Empty, null, null);

		private SFolder       m_parent;
		private ArrayList     m_subfolders;

		/// <summary>
		/// Each subfolder of the source becomes a new SFolder whose parent is this instance and
		/// whose path is that subfolder's own Path, so the copy reaches every level.
		/// </summary>
		public SFolder(Folder folder, SFolder parent, string path) : base(folder.Name, folder.UidValidityValue, folder.Size, path)
		{
			IsMarked = folder.IsMarked;
			IsSubscribed = folder.IsSubscribed;
			Name = folder.Name;
			NoSelect = folder.NoSelect;
			Recent = folder.Recent;
			TotalMessages = folder.TotalMessages;
			UnRead = folder.UnRead;
		    SetSwitches(folder.RenamingEnabled, folder.DeletingEnabled, folder.SharingEnabled);

			m_parent = parent;
			m_subfolders = new ArrayList();
			foreach(Folder subfolder in folder.SubFolders)
				m_subfolders.Add(new SFolder(subfolder, this, subfolder.Path));
		}

		public SharingPermission GetSharingPermission(UserGroup group)
		{
			if(!SharingEnabled)
				return SharingPermission.None;

			// Groups are matched by guid here, and users below by user name, both ignoring case;
			// the first matching entry's permission wins.
			string groupid = group.guid.ToLowerInvariant();
			foreach(SharedWith people in GetPeopleSharedWith()) 
			{
				if(people.Group != null && people.Group.guid.ToLowerInvariant() == groupid)
					return people.Permission;
			}

			return SharingPermission.None;
		}

		public SharingPermission GetSharingPermission(UserData user)
		{
			if(!SharingEnabled)
				return SharingPermission.None;

			string userid = user.userName.ToLowerInvariant();
			foreach(SharedWith people in GetPeopleSharedWith()) 
			{
				if(people.User != (UserData)null && people.User.userName.ToLowerInvariant() == userid)
					return people.Permission;
			}
			return SharingPermission.None;
		}

		public UserData GetOwner()
		{
			if(!SharingEnabled)
				return null;

			return null;
		}

		public UserData GetCreator()
		{
			if(!SharingEnabled)
				return null;

			return null;
		}

		public bool Share(UserGroup group, SharingPermission type)
		{
			if(!SharingEnabled)
				return false;

			return false;
		}

		public bool Share(UserData user, SharingPermission type)
		{
			if(!SharingEnabled)
				return false;

			return false;
		}

		public bool Shared
		{
			get
			{
				if(!SharingEnabled)
					return false;

				bool shared = false;
				foreach(SharedWith account in GetPeopleSharedWith())
				{
					if(account.Permission != SharingPermission.None)
					{
						shared = true;
						break;
					}
				}
				return shared;
			}
		}

		public SharedWith[] GetPeopleSharedWith()
		{
			if(!SharingEnabled)
				return null;

			return new SharedWith[0];
		}

		public void RemoveShare(SharedWith share)
		{
			if(!SharingEnabled)
				return;
		}

		public SFolder[] SubFolders
		{
			// Builds a fresh array on each call, so changing the returned array does not change
			// the tree.
			get { return m_subfolders.ToArray(typeof(SFolder)) as SFolder[]; }
		}

		public SFolder Parent
		{
			get { return m_parent; }
		}

		public void AddSubfolder(SFolder folder)
		{
			folder.m_parent = this;
			m_subfolders.Add(folder);
		}

		public void RemoveSubfolder(SFolder folder)
		{
			folder.m_parent = null;
			m_subfolders.Remove(folder);
		}

		public override string ToString()
		{
			return base.ToString ();
		}

		/// <summary>
		/// Determines whether the specified folder is a descendant of this one
		/// </summary>
		/// <param name="folder">The folder to check</param>
		/// <returns>True when descendant, otherwise false</returns>
		public bool Contains(SFolder folder)
		{
			bool contains = false;
			// Depth-first: each child is compared with == and then searched recursively, stopping
			// at the first hit. A folder does not count as containing itself.
			foreach(SFolder subfolder in SubFolders)
			{
				if(subfolder == folder)
					contains = true;
				else
					contains = subfolder.Contains(folder);

				if(contains)
					break;
			}

			return contains;
		}

		/// <summary>
		/// Given a path and this folder, find the folder 
		/// </summary>
		/// <param name="path">The path to search for (i.e. "inbox\list name 1")</param>
		/// <returns>The SFolder object represented by the path</returns>
		public SFolder GetFolder(string path)
		{
			// Slashes become backslashes and outer separators are trimmed, so "/inbox/" and
			// "\inbox" both become "inbox". Names are compared ignoring case, under the invariant
			// culture.
			path = path.Replace('/', '\\').Trim(new char[] { '\\' });

			SFolder found = null;
			if(String.Compare(Name, path, true, CultureInfo.InvariantCulture) == 0)
				found = this;

			if(found == (SFolder)null)
			{
				// Children are tried in order, and the first non-null result is returned; if none
				// matches, the result is null.
				foreach(SFolder subfolder in SubFolders)
				{
					int index = path.IndexOf('\\');
					//breaks down path into child folders of inbox (if applicable) and searches them
					if(index > 0)
					{
						found = subfolder.GetFolder(path.Substring(index + 1));
					}
					else if(String.Compare(subfolder.Name, path, true, CultureInfo.InvariantCulture) == 0)
						found = subfolder;

					if(found != (SFolder)null)
						break;
				}
			}

			return found;
		}
	}
}

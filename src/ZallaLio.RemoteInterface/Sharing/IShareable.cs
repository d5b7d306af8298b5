using System;
using ZallaLio.RemoteInterface;
using ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.RemoteInterface.Sharing
{
	/// <summary>
	/// Sharing contract for an item; owner and creator are reported separately.
	/// </summary>
	public interface IShareable
	{
		UserData GetOwner();
		UserData GetCreator();
		/// <summary>
		/// Sharing can target one user or a group, each with its own permission.
		/// </summary>
		bool Share(UserData user, SharingPermission type);
		bool Share(UserGroup group, SharingPermission type);
		SharingPermission GetSharingPermission(UserData user);
		SharingPermission GetSharingPermission(UserGroup group);
		SharedWith[] GetPeopleSharedWith();
		bool Shared
		{
			get;
		}
		/// <summary>
		/// Removes one entry as returned by GetPeopleSharedWith.
		/// </summary>
		void RemoveShare(SharedWith share);
	}
	
	/// <summary>
	/// Values step by powers of two, from None zero up to Full eight, with one left unused.
	/// </summary>
	[Serializable]
	public enum ShareAccess
    {
		None = 0,
        Availability = 2,
		Read = 4,
		Full = 8,
		/// <summary>The item's owner (above Full); the store's sharing grants up to Full.</summary>
		Owner = 16,
		/// <summary>Per-item permissions set by hand; ranks below every plain grant.</summary>
		Customized = 1,
		/// <summary>May add to a shared distribution list only (the web's sharing check honours it for that type alone); the store grants none.</summary>
		Create = 32,
		/// <summary>The web's calendar edit lets a share's default flag change only with this access; the store grants none.</summary>
		AdminViewOnly = 64,
		/// <summary>
		/// The shared folder's name is listed, its messages are not (ranks between Availability and Read).
		/// </summary>
		List = 3,
    }
}

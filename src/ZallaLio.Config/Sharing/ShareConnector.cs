using System;

namespace ZallaLio.Config.Sharing
{
	/// <summary>
	/// Summary description for ShareConnector.
	/// </summary>
	public class ShareConnector
	{
		/// <summary>
		/// The owner username of the share
		/// </summary>
		public string OwnerUsername;

		/// <summary>
		/// The friendly name of the share
		/// </summary>
		public string ItemFriendlyName;

		/// <summary>
		/// The original name of the shared item
		/// </summary>
		public string ItemOriginalName;

		/// <summary>
		/// What type of connection this shared item connector represents
		/// </summary>
		public ShareType Type;

		/// <summary>
		/// Determines if the user wants this shared item subscribed in Web Access
		/// </summary>
		public bool Subscribed = true;

		/// <summary>
		/// Constructs an empty ShareConnector object
		/// </summary>
		public ShareConnector()
		{

		}

		/// <summary>
		/// Returns an identifier string that uniquely identifies this object
		/// </summary>
		public string Key
		{
			get { return BuildKey(OwnerUsername, ItemOriginalName); }
		}

		/// <summary>
		/// Given an user name and the original name of the folder, return an identifier string that
		/// uniquely identifies this object
		/// </summary>
		/// <param name="ownerUsername"></param>
		/// <param name="itemName"></param>
		/// <returns></returns>
		public static string BuildKey(string ownerUsername, string itemName)
		{
			// Keys are lowercased, so "Bob" and "bob" with the same item give the same key,
			// "bob\item". A backslash inside either part can make two different pairs collide.
			return String.Format("{0}\\{1}", ownerUsername, itemName).ToLowerInvariant();
		}
	}
}

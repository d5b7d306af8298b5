using System;
using EvbeDex.Common;
using EvbeDex.ZallaLio;

namespace ZallaLio.RemoteInterface.Sharing
{
    [Serializable]
    public class ShareConnectorData: IComparable
    {
        #region Fields
        public SharingItem ShareType;
        public string ItemID;
        public ShareAccess Access;
        public string OwnerUsername;
        public string FriendlyName;
        public bool Mapped;
        /// <summary>A domain resource's (room's) share; the store keeps no domain resources.</summary>
        public bool IsDomainResource;
        /// <summary>How the web shows the share (its colour, the views it appears in, the default to receive new items); the pages set them from the user's view settings.</summary>
        public string CalendarColor;
        public bool ShowInCalendar;
        public bool ShowInTasks;
        public bool ShowInContacts;
        public bool ShowInNotes;
        public bool IsDefault2;
        /// <summary>Whether the shared calendar is its owner's default one (the web then asks for "default", not the ID); the store marks none.</summary>
        public bool IsDefault;
        #endregion
        #region Object Methods

        public override int GetHashCode()
        {
            // Built from the share type, item and owner, and not from FriendlyName or Access. Two
            // shares of the same item by the same owner hash alike.
            return TextHelper.HashString(ShareType.ToString() + ItemID + OwnerUsername);
        }
        #endregion
        #region IComparable Members

        public int CompareTo(object obj)
        {
            ShareConnectorData compare = (ShareConnectorData)obj;
            // Sorts by FriendlyName only. A null FriendlyName on this side throws, and obj must be
            // a ShareConnectorData or the cast throws.
            return this.FriendlyName.CompareTo(compare.FriendlyName);
        }

        #endregion
    }
}

/*
 * Address book that implements the sharing interface, with every member first checking the
 * inherited SharingEnabled flag. When the flag is false, queries return None, null or false. When
 * it is true, permissions and owner still come back as None or null, Share reports true, and the
 * share list is empty, so Shared reads false either way.
 */
using System;
using ZallaLio.Config.Sharing;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Sharing
{
    [Serializable]
    public class SAddressBook : Contacts.AddressBook, IShareable
    {
        /// <summary>
        /// Only owner reaches the base constructor; ownerIsUser is not stored.
        /// </summary>
        public SAddressBook(string owner, bool ownerIsUser) : base(owner)
        {
        }

        public SharingPermission GetSharingPermission(UserGroup group)
        {
            if(!SharingEnabled)
                return SharingPermission.None;
            return SharingPermission.None;
        }

        /// <summary>
        /// Explicit interface implementation, so it is reachable only through an IShareable
        /// reference.
        /// </summary>
        SharingPermission IShareable.GetSharingPermission(UserData user)
        {
            if(!SharingEnabled)
                return SharingPermission.None;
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

        public bool Share(ZallaLio.RemoteInterface.DataClasses.UserGroup group, SharingPermission type)
        {
            if(!SharingEnabled)
                return false;
            return true;
        }

        public bool Share(UserData user, SharingPermission type)
        {
            if(!SharingEnabled)
                return false;
            return true;
        }

        public bool Shared
        {
            get
            {
                // GetPeopleSharedWith returns null when sharing is disabled, so without this check
                // the foreach would throw on null.
                if(!SharingEnabled)
                    return false;
                var shared = false;
                foreach(var s in GetPeopleSharedWith())
                {
                    if(s.Permission != SharingPermission.None)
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
            // Callers must tell null (disabled) apart from an empty array (enabled, shared with
            // nobody).
            if(!SharingEnabled)
                return null;
            return new SharedWith[0];
        }

        public void RemoveShare(SharedWith share)
        {
        }
    }
}

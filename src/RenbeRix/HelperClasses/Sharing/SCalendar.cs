/*
 * Gives CalendarData the IShareable members, and each one first checks the inherited
 * SharingEnabled flag. With the flag off, permissions are None, owner, creator and the share list
 * are null, and Share and Shared give false. With it on, permissions stay None, owner and creator
 * stay null, Share gives true and the share list is empty.
 */
using System;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.Config.Calendaring;
using ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Sharing
{
    [Serializable()]
    public class SCalendar : CalendarData, IShareable
    {
        public SCalendar(bool sharingEnabled)
        {
        }

        /// <summary>
        /// Returns None whether sharing is on or off.
        /// </summary>
        public SharingPermission GetSharingPermission(UserGroup group)
        {
            if (!SharingEnabled)
                return SharingPermission.None;
            return SharingPermission.None;
        }

        /// <summary>
        /// Because this is an explicit interface implementation, callers reach this overload only
        /// through an IShareable reference.
        /// </summary>
        SharingPermission IShareable.GetSharingPermission(UserData user)
        {
            if (!SharingEnabled)
                return SharingPermission.None;
            return SharingPermission.None;
        }

        public UserData GetOwner()
        {
            if (!SharingEnabled) { return null; }
            return null;
        }

        public UserData GetCreator()
        {
            if (!SharingEnabled) { return null; }
            return null;
        }

        /// <summary>
        /// Neither argument is read or stored, so the result depends on SharingEnabled alone.
        /// </summary>
        public bool Share(UserGroup group, SharingPermission type)
        {
            if (!SharingEnabled)
                return false;
            return true;
        }

        public bool Share(UserData user, SharingPermission type)
        {
            if (!SharingEnabled)
                return false;
            return true;
        }

        public bool Shared
        {
            get
            {
                // This early return is needed because GetPeopleSharedWith gives null when sharing
                // is off, and a foreach over null would throw NullReferenceException.
                if (!SharingEnabled)
                    return false;

                bool Shared = false;
                // The loop stops at the first entry whose permission is not None. With the empty
                // array that GetPeopleSharedWith returns, the loop body never runs and the result
                // is false.
                foreach (SharedWith sharedWith in GetPeopleSharedWith())
                {
                    if (sharedWith.Permission != SharingPermission.None)
                    {
                        Shared = true;
                        break;
                    }
                }

                return Shared;
            }
        }
        public SharedWith[] GetPeopleSharedWith()
        {
            if (!SharingEnabled) { return null; }
            return new SharedWith[0];
        }

        public void RemoveShare(SharedWith share)
        {

        }
    }
}

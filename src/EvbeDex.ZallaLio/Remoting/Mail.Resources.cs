using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.Sharing;
using global::ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using DomainResourceData = global::ZallaLio.Config.DomainResourceData;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members for a domain's resources (rooms, equipment): the domain keeps them in its
    /// DomainResources, each with a calendar that holds its bookings and its shares. A resource is
    /// shared like a user's item (a user share's ID is the address, a group share's the group's
    /// guid); users see a shared room with the domain as its owner.
    /// </summary>
    public partial class Mail
    {
        #region Domain Resources

        public DomainResourceData[] GetDomainResources(UserData usr, string domain)
        {
            CheckSession(usr.sessionStr);
            List<DomainResourceData> list = new List<DomainResourceData>();
            foreach (DomainResource resource in GetDomain(domain).DomainResources.Resources)
                list.Add(ResourcesToData(resource));
            return list.ToArray();
        }

        /// <summary>
        /// The resource, or null when the domain has none with that id.
        /// </summary>
        public DomainResourceData GetDomainResource(UserData usr, string domain, string id)
        {
            CheckSession(usr.sessionStr);
            DomainResource resource = GetDomain(domain).DomainResources.Get(id);
            return resource == null ? null : ResourcesToData(resource);
        }

        /// <summary>
        /// Adds a resource to the user's domain under a new id, with an empty calendar.
        /// </summary>
        public void CreateDomainResource(UserData usr, SharingItem item, string name, bool isCalendarRoom, out string itemID)
        {
            CheckSession(usr.sessionStr);
            DomainResourceCollection resources = GetDomain(usr.domain).DomainResources;
            DomainResource resource = new DomainResource();
            resource.ID = Guid.NewGuid().ToString("N");
            resource.Name = name.Trim();
            resource.Type = item.ToString().ToLowerInvariant();
            resource.IsRoom = isCalendarRoom;
            resource.GetCalendar(resources.Directory).Save();
            resources.Add(resource);
            resources.Save();
            itemID = resource.ID;
        }

        public void RenameDomainResource(UserData usr, string id, string name)
        {
            CheckSession(usr.sessionStr);
            DomainResourceCollection resources = GetDomain(usr.domain).DomainResources;
            DomainResource resource = ResourcesGet(resources, id);
            resource.Name = name.Trim();
            resources.Save();
        }

        /// <summary>
        /// Removes the resource with its calendar and shares.
        /// </summary>
        public void DeleteDomainResource(UserData usr, string domain, string id)
        {
            CheckSession(usr.sessionStr);
            DomainResourceCollection resources = GetDomain(domain).DomainResources;
            DomainResource resource = ResourcesGet(resources, id);
            resources.Remove(id);
            resources.Save();
            resource.DeleteCalendar(resources.Directory);
        }

        public ShareUser[] GetDomainResourceShares(UserData usr, string domain, string shareID)
        {
            CheckSession(usr.sessionStr);
            return SharingShareUsers(SharingCalendarTarget(ResourcesCalendar(domain, shareID)));
        }

        /// <summary>
        /// Gives each of the users and groups its access to the resource of the user's domain; one
        /// already given access gets the new access.
        /// </summary>
        public void ShareDomainResource(UserData usr, SharingItem sharingItem, string shareID, ShareUser[] shareusers)
        {
            CheckSession(usr.sessionStr);
            SharingAddShareUsers(SharingCalendarTarget(ResourcesCalendar(usr.domain, shareID)), usr.domain, shareusers);
        }

        public void RemoveDomainResourceShareUser(UserData usr, string domain, string shareID, bool shareuserIsUserGroup, string shareuserID)
        {
            CheckSession(usr.sessionStr);
            SharingRemoveShareUser(SharingCalendarTarget(ResourcesCalendar(domain, shareID)), domain, shareuserIsUserGroup, shareuserID);
        }

        /// <summary>
        /// The access the resource's shares give the user (also through the groups the user is in)
        /// or the group; Access None when they give none.
        /// </summary>
        public ShareUser GetDomainResourceShareUser(UserData usr, string domain, string shareID, string shareUserID, bool shareUserIsGroup)
        {
            CheckSession(usr.sessionStr);
            return SharingShareUser(ResourcesCalendar(domain, shareID).Shares, domain, shareUserID, shareUserIsGroup);
        }

        /// <summary>
        /// The bookings of a resource of the user's domain.
        /// </summary>
        public global::ZallaLio.Config.Calendaring.CalendarData GetDomainResourceCalendarData(UserData usr, string id)
        {
            CheckSession(usr.sessionStr);
            return ListsCalendarToData(ResourcesCalendar(usr.domain, id));
        }

        /// <summary>
        /// The rooms of the domain shared with the user (or a group the user is in), each with the
        /// access it gives; the domain is the owner.
        /// </summary>
        public ShareConnectorData[] GetRoomsAvailableToUser(UserData usr, string domain)
        {
            CheckSession(usr.sessionStr);
            Domain dom = GetDomain(domain);
            User me = GetUser(usr.EmailAddress);
            List<ShareConnectorData> list = new List<ShareConnectorData>();
            foreach (DomainResource resource in dom.DomainResources.Resources)
            {
                if (!resource.IsRoom)
                    continue;
                SharingPermission permission = SharingPermissionFor(resource.GetCalendar(dom.Path).Shares, dom, me);
                if (permission == SharingPermission.None)
                    continue;
                ShareConnectorData data = SharingConnectorData(SharingItem.Calendar, resource.ID, dom.name, permission, null);
                data.FriendlyName = resource.Name;
                data.IsDomainResource = true;
                list.Add(data);
            }
            list.Sort();
            return list.ToArray();
        }

        #endregion

        private static DomainResource ResourcesGet(DomainResourceCollection resources, string id)
        {
            DomainResource resource = resources.Get(id);
            if (resource == null)
                throw new ArgumentException("Domain resource not found: " + id);
            return resource;
        }

        private static MailStore.Calendaring.CalendarData ResourcesCalendar(string domainName, string id)
        {
            DomainResourceCollection resources = GetDomain(domainName).DomainResources;
            return ResourcesGet(resources, id).GetCalendar(resources.Directory);
        }

        private static DomainResourceData ResourcesToData(DomainResource resource)
        {
            DomainResourceData data = new DomainResourceData();
            data.id = resource.ID;
            data.name = resource.Name;
            data.type = resource.Type;
            data.isRoom = resource.IsRoom;
            return data;
        }
    }
}

using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The LDAP address book's groups, default group and anonymous access (ldapConfig.xml of the
    /// mail root, which the LDAP listener reads), and the users of an Active Directory.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// The groups that hold the domain.
        /// </summary>
        public LDAP_Group[] LDAP_GetGroups(string domain)
        {
            return LdapGroups(domain, true);
        }

        /// <summary>
        /// The groups that do not hold the domain.
        /// </summary>
        public LDAP_Group[] LDAP_GetOtherGroups(string domain)
        {
            return LdapGroups(domain, false);
        }

        public LDAP_Group LDAP_GetGroup(string groupID)
        {
            foreach (LdapConfig.LdapGroupEntry entry in mailman.LDAP_Config.Groups)
            {
                if (entry.UniqueID == groupID)
                    return LdapConvert(entry);
            }
            return null;
        }

        /// <summary>
        /// Adds the group; a group of the same unique id is replaced. A group without one gets a
        /// new id.
        /// </summary>
        public void LDAP_AddGroup(LDAP_Group group)
        {
            LdapConfig.LdapGroupEntry entry = new LdapConfig.LdapGroupEntry();
            entry.UniqueID = string.IsNullOrEmpty(group.UniqueID) ? Guid.NewGuid().ToString() : group.UniqueID;
            entry.Name = group.Name ?? "";
            entry.Password = group.Password ?? "";
            entry.Comment = group.Comment ?? "";
            entry.Domains = new List<string>(group.Domains ?? new string[0]);
            mailman.LDAP_Config.SetGroup(entry);
        }

        public void LDAP_DeleteGroup(string groupID)
        {
            mailman.LDAP_Config.RemoveGroup(groupID);
        }

        /// <summary>
        /// Whether a group has that name, in any case.
        /// </summary>
        public bool LDAP_DoesGroupExist(string name)
        {
            foreach (LdapConfig.LdapGroupEntry entry in mailman.LDAP_Config.Groups)
            {
                if (string.Equals(entry.Name, name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        public string[] LDAP_GetDefaultGroupDomains()
        {
            return mailman.LDAP_Config.DefaultGroupDomains;
        }

        public void LDAP_UpdateDefaultGroupDomains(string[] domains)
        {
            mailman.LDAP_Config.DefaultGroupDomains = domains;
        }

        public bool LDAP_IsAnonymousAccessEnabled()
        {
            return mailman.LDAP_Config.AnonymousAccess;
        }

        public void LDAP_SetAnonymousAccess(bool enabled)
        {
            mailman.LDAP_Config.AnonymousAccess = enabled;
        }

        /// <summary>
        /// The people of the directory at fqdn (an LDAP:// path or a host); with handleErrors a
        /// failed query gives none instead of the error.
        /// </summary>
        public ContactData[] GetActiveDirectoryUsers(string fqdn, bool handleErrors)
        {
            List<ContactData> list = new List<ContactData>();
            foreach (ContactInfo info in new UserDirectory().GetUsers(fqdn, handleErrors))
                list.Add(ContactsConvert(info));
            return list.ToArray();
        }

        private static LDAP_Group[] LdapGroups(string domain, bool holding)
        {
            List<LDAP_Group> list = new List<LDAP_Group>();
            foreach (LdapConfig.LdapGroupEntry entry in mailman.LDAP_Config.Groups)
            {
                bool holds = entry.Domains.Exists(d => string.Equals(d, domain, StringComparison.OrdinalIgnoreCase));
                if (holds == holding)
                    list.Add(LdapConvert(entry));
            }
            return list.ToArray();
        }

        private static LDAP_Group LdapConvert(LdapConfig.LdapGroupEntry entry)
        {
            return new LDAP_Group(entry.UniqueID, entry.Name, entry.Password, entry.Domains.ToArray(), entry.Comment);
        }
    }
}

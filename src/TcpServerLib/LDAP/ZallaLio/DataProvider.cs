using System;
using System.Collections.Generic;

using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib.LDAP.ZallaLio
{
    /// <summary>
    /// Provides interface between LDAP module and elements of ZallaLio that we need to query.
    /// </summary>
    class DataProvider
    {
        #region singleton...
            private DataProvider()
            {
            }
        #endregion
 
        /// <summary>
        /// Authenticates a ZallaLio user.
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <returns>True if valid username/password, false otherwise.</returns>
        public static bool AuthenticateUser( string username, string password )
        {
            // Returns the mail store's own login result; no checks are added here.
            return Mailman.Get().Login( username, password );
        }

        /// <summary>
        /// Gets all the domains on the ZallaLio hosting server.
        /// </summary>
        /// <returns>List of domains on the ZallaLio hosting server.</returns>
        public static Domain[] GetServerDomains()
        {
            return Mailman.Get().DomainsArr.ToArray();
        }

        /// <summary>
        /// Gets a ZallaLio domain based upon a username.
        /// </summary>
        /// <param name="username">User's email address</param>
        /// <returns>Domain that user belongs to</returns>
        public static Domain GetUserDomain( string username )
        {
            // Expects exactly one '@'; "a@b@c" or a bare name gives a null domain.
            string[] emailParts = username.Split( '@' );
            if( emailParts.Length != 2 )
                return null;

            Mailman m = Mailman.Get();
            Domain domain;
            if( !m.GetDomain( emailParts[1], out domain ) )
                return null;

            return domain;
        }

        /// <summary>
        /// Gets the LDAP grouping named.
        /// </summary>
        /// <param name="groupName">Group name</param>
        /// <returns></returns>
        public static LdapGroup GetLdapGroup( string groupName )
        {
            return Mailman.Get().LDAP_Config.GetGroupByName( groupName );
        }

        /// <summary>
        /// Gets the users that belong to a particular ZallaLio domain.
        /// </summary>
        /// <param name="domain">Domain</param>
        /// <returns>Array of users</returns>
        public static User[] GetDomainUsers( Domain domain )
        {
            return domain.UsersArr;
        }

        /// <summary>
        /// Gets the ZallaLio domain based upon username and domain.
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="domainName">Domain name</param>
        /// <returns>Domain belonging to username</returns>
        public static Domain GetDomain( string username, string domainName )
        {
            Mailman m = Mailman.Get();
            Domain d;
            User u;

            bool foundDomain = m.GetDomain( domainName, out d );
            // The user is looked up only when the domain exists and is not null, so u is never
            // read unassigned.
            bool foundUser = foundDomain && d != null && d.GetUser( username, out u );

            if( foundDomain && foundUser )
                return d;

            return null;
        }

        /// <summary>
        /// Gets the ZallaLio domain based upon domain.
        /// </summary>
        /// <param name="domainName">Domain name</param>
        /// <returns>Domain belonging to username</returns>
        public static Domain GetDomain( string domainName )
        {
            Domain d;
            // The found flag is ignored, so an unknown domain returns whatever the out value
            // holds.
            Mailman.Get().GetDomain( domainName, out d );
            return d;
        }

        /// <summary>
        /// Gets the default group domains.
        /// </summary>
        /// <returns>Array of Domains belonging to the default groups</returns>
        public static Domain[] GetDefaultGroupDomains()
        {
            System.Collections.ArrayList l = new System.Collections.ArrayList();

            string[] domainStrings = Mailman.Get().LDAP_Config.DefaultGroupDomains;

            // Domains that fail to resolve still add their out value, so the result can hold nulls
            // and has one entry per configured name.
            foreach( string domainString in domainStrings )
            {
                Domain d;
                Mailman.Get().GetDomain( domainString, out d );

                l.Add( d );
            }

            return l.ToArray( typeof( Domain ) ) as Domain[];
        }

        /// <summary>
        /// Gets an address book.
        /// </summary>
        /// <param name="email">Users email</param>
        /// <param name="addressBookName">Name of address book</param>
        /// <returns>List of contacts in the address book</returns>
        public static ContactInfo[] GetAddressBook( string email, string addressBookName )
        {
            User user = null;
            Domain domain = null;

            // The domain is taken from the email text, while the user lookup below uses the whole
            // address.
            string domainName = Parser.StripDomain( email );
            Mailman m = Mailman.Get();
            if( !m.GetUser( email, out user ) )
                return new ContactInfo[0];

            // Global address book...
            if( addressBookName.Length == 0 )
            {
                if( m.GetDomain( domainName, out domain ) )
                {
                    return DataProvider.GetGlobalAddressBook( domain );
                }

            } // "My Contacts"...
            else
            {
                // Compared case-insensitively, so "My Contacts" and "MY CONTACTS" both return the
                // user's own book.
                if( addressBookName.ToLowerInvariant() == "my contacts" )
                    return user.AddressBook.GetContacts();
                
                ContactInfo[] shareContacts = null;
                if( GetSharedAddressBook( email, addressBookName, out shareContacts ) )
                    return shareContacts;

                // An unknown book name falls back to the domain-wide list rather than returning
                // nothing.
                if( m.GetDomain( domainName, out domain ) )
                    return GetGlobalAddressBook( domain );
            }

            // Reached when the user or domain cannot be found; callers always get an array, never
            // null.
            return new ContactInfo[0];
        }

        /// <summary>
        /// Gets the global address book.
        /// </summary>
        /// <param name="domain">Domain</param>
        /// <returns>List of contacts in the global address book</returns>
        public static ContactInfo[] GetGlobalAddressBook( Domain domain )
        {
            GALCache gal = domain.GetGAL();
            System.Collections.ArrayList list = new System.Collections.ArrayList();

            // Hidden users are skipped; display name and full name fill in for each other, so one
            // set value fills both.
            foreach( GALUser u in gal.UserList )
            {
                bool hidden = u.HideFromLdap;
                if( hidden == false )
                {
                    ContactInfo c = new ContactInfo();

                    // Setup name info...
                    string displayAs = u.DisplayAs;
                    string name = u.FullName;
                    if( displayAs != null )
                        c.Name.DisplayAs = displayAs;
                    else
                        if( name != null )
                            c.Name.DisplayAs = name;

                    if( name != null )
                        c.Name.FullName = name;
                    else
                        if( displayAs != null )
                            c.Name.FullName = displayAs;

                    string email = u.email;
                    if( email != null )
                        c.EmailAddress = email;

                    string id = u.guid;
                    if( id != null )
                        c.ID = id;
                     
                    list.Add( c );
                }
            }

            // Add aliases and lists to the list if configured to do so...
            if( ((global::ZallaLio.Config.GlobalMailSettingsData)Mailman.Get().settings).LDAPSettings.showAliasAndListInLDAP )
            {
                foreach( Alias a in domain.AliasArr )
                {
                    ContactInfo c = new ContactInfo();
                    c.Name.DisplayAs = a.Name;
                    c.Name.FullName = a.Name;
                    c.EmailAddress = a.Name + '@' + domain.name;
                    c.ID = a.Name + '@' + domain.name;
                    list.Add( c );
                }

                foreach( KeyValuePair<string, EvbeDex.ZallaLio.MailStore.MailingLists.MailingListManager> kvp in domain.ListDict )
                {
                    ContactInfo c = new ContactInfo();
                    c.Name.DisplayAs = kvp.Value.List.ListAddress;
                    c.Name.FullName = kvp.Value.List.ListAddress;
                    c.EmailAddress = kvp.Value.List.ListAddress + '@' + domain.name;
                    c.ID = kvp.Value.List.ListAddress + '@' + domain.name;
                    list.Add( c );
                }
            }

            return (ContactInfo[])list.ToArray( typeof( ContactInfo ) );
        }

        /// <summary>
        /// Gets a shared address book.
        /// </summary>
        /// <param name="email">Users email</param>
        /// <param name="addressBookName">Address book name</param>
        /// <param name="contacts">Contacts in address book</param>
        /// <returns>Bool; true of success, false otherwise</returns>
        static bool GetSharedAddressBook( string email, string addressBookName, out ContactInfo[] contacts )
        {
            string idomain = Parser.StripDomain( email );
            string abookName = addressBookName.ToLowerInvariant();
            contacts = new ContactInfo[0];

            Mailman m = Mailman.Get();
            User user = null;
            User otherUser = null;

            if( !m.GetUser( email, out user ) )
                return false;

            // Search for the address book...
            foreach( global::ZallaLio.Config.Sharing.ShareConnector sc in user.ShareConnectors )
            {
                // Only the first address book share whose trimmed, lowercased name matches is
                // used.
                if( sc.Type == global::ZallaLio.Config.Sharing.ShareType.AddressBook &&
                    sc.ItemFriendlyName.Trim().ToLowerInvariant() == abookName )
                {
                    // Look up the sharing user...
                    string eml = string.Format( "{0}@{1}", sc.OwnerUsername, idomain );
                    // A missing owner ends the search with false instead of trying later shares.
                    if( !m.GetUser( eml, out otherUser ) )
                        return false;

                    // Get contacts from the shared address book...
                    contacts = otherUser.AddressBook.GetContacts();
                    return true;
                }
            }

            return false;
        }
    }
}

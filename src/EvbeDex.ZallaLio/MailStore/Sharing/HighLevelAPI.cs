namespace EvbeDex.ZallaLio.MailStore.Sharing
{
    /// <summary>
    /// The specific types of sharing options available
    /// </summary>
    public enum ShareType
    {
        ///<summary>Share type has not been specified</summary>
        Undefined = 0,
        ///<summary>Permissions for an addressbook to be shared</summary>
        AddressBook = 1,
        ///<summary>Permissions for a calendar folder</summary>
        Calendar = 2,
        ///<summary>Permissions for a mail folder</summary>
        Folder = 3,
        ///<summary>Permissions for a tasks folder</summary>
        Tasks = 4,
        ///<summary>Permissions for a notes folder</summary>
        Notes = 5
    }
    
    /// <summary>
    /// Defines an enumeration containing various permissions
    /// </summary>
    public enum SharingPermission
    {
        /// <summary>No permissions</summary>
        None = 0,
        /// <summary>Can only see availability information (Busy/Free)</summary>
        Availability = 2,
        /// <summary>Can read and display existing objects</summary>
        Read = 4,
        ///<summary>Can change or modify existing objects</summary>
        Full = 8
    }
}

using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// The kind of a contact's telephone number, as ContactData.GetPhoneNumber/SetPhoneNumber take it.
    /// </summary>
    [Serializable]
    public enum PhoneNumberType
    {
        Home,
        Business,
        Mobile,
        Pager,
        HomeFax,
        BusinessFax
    }
}

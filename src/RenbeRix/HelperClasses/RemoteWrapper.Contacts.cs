using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// Adds contacts to an address book (the quick add's checked addresses), one by one as the service adds a contact.
        /// </summary>
        public static void AddContacts(UserData usr, string email, ContactData[] contacts)
        {
            foreach (ContactData contact in contacts)
                AddContactToAddressBook(usr, email, contact);
        }
    }
}

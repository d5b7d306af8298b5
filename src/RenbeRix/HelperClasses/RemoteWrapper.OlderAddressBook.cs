using System.Linq;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// Sets the contacts of an address book as the older address-book pages hand them (the whole
        /// book); its groups stay, and its favorites become the contacts rated above 0.
        /// </summary>
        public static void SetAddressBook(UserData usr, string email, ContactData[] addressBook)
        {
            GetAddressBook(usr, email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites);
            favorites.ContactIDs = addressBook.Where(cd => cd.favoriteRating > 0).Select(cd => cd.guid).ToArray();
            SetAddressBook(usr, email, addressBook, groups, favorites);
        }
    }
}

/*
 * Logs in as the exporting user with a password decoded from the lookup data and checks share
 * access when another owner's book is asked for. It then loads either that address book or the
 * domain-wide one and appends each contact to gen under a running counter. A failure adds a single
 * error entry to gen instead of any contacts.
 */
using System;
using System.Linq;
using System.Web;
using ZallaLio.Config.Calendaring;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.Common.Utilities;
using EvbeDex.ZallaLio;

namespace RenbeRix.Services
{
    public class ContactHandler
    {
        /// <summary>
        /// Adds the contacts of a user's (or shared, or domain) address book to the given list response
        /// </summary>
        /// <param name="cld">contacts listings</param>
        /// <param name="gen">list response that receives the contacts</param>
        /// <param name="Global">is this looking for global contacts</param>
        public static void Handle(CalendarLookupData cld, WssListResponse gen, bool Global)
        {
            // The key is built from cld.UserName plus a fixed suffix, so it changes whenever the
            // user name changes.
            CryptographyHelper ch = new CryptographyHelper();
            ch.SetKey(cld.UserName + "CONTACT_EXPORT_KEY_PLACEHOLDER");
            string password = ch.DecodeFromBase64(cld.Password);

            UserData user = RemoteWrapper.Login(cld.UserName, password);
            // A failed login comes back as UserData.Empty. The caller then gets one error entry
            // running from seven days ago to seven days ahead, and cld.LastCounter still advances
            // by one.
            if (user == UserData.Empty)
            {
                gen.AddEvent(++cld.LastCounter, "ZallaLio Contacts Error",
                    "Your password has been changed since you exported this Contact list. You will need to re-export each time you change your password", "Error", "Error", DateTime.Now.AddDays(-7),
                    DateTime.Now.AddDays(7));
                return;
            }
            ZallaLio.RemoteInterface.Sharing.ShareAccess share = WebHelper.GetAccessToShareWS(user,
                                                                                                 cld.ShareOwner,
                                                                                                 ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook,
                                                                                                 cld.CalendarName);
            // Access is checked only when a share owner is named; with no owner, the user's own
            // book is read without this check.
            if (cld.ShareOwner != "" && share == ZallaLio.RemoteInterface.Sharing.ShareAccess.None)
            {
                gen.AddEvent(++cld.LastCounter, "ZallaLio Contacts Error",
                    "You do not have access to this share.", "Error", "Error", DateTime.Now.AddDays(-7),
                    DateTime.Now.AddDays(7));
                return;
            }

            // The book to read is the owner's name at the user's domain, or cld.UserName itself
            // when no owner is given.
            var email = cld.ShareOwner + "@" + user.Domain;
            if (cld.ShareOwner == string.Empty)
            {
                email = cld.UserName;
            }
            cld.LastSyncTimeUtc = DateTime.Now;
            ContactData[] conts;
            ContactGroupData[] cgs;
            ContactGroupData defaultCGroup;
            if (!Global)
                RemoteWrapper.GetAddressBook(user, email, out conts, out cgs, out defaultCGroup);
            else
                RemoteWrapper.GetDomainAddressBook(user, user.Domain, out conts, out cgs);
            // Each contact takes the next counter value, so numbering continues from whatever
            // cld.LastCounter held on entry.
            foreach (ContactData cont in conts)
            {
                // For the domain book, each contact's username at the user's domain is added to
                // its address list unless it is already there.
                if (Global)
                {
                    email = cont.Username + "@" + user.Domain;
                    if (!cont.EmailAddressList.Contains(email))
                    {
                        cont.EmailAddressList.Add(email);
                    }
                }
                gen.AddContacts(++cld.LastCounter, cont);
            }
        }
    }
}

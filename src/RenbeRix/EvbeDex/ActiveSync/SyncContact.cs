/*
 * Moves a user's address book between the remote store and sync application data. The contacts are
 * loaded once per instance into a cache keyed by `guid`. Add, update and delete change only that
 * cache and `MappedItems`; the store sees the changes when `SaveItems` writes the whole cache
 * back, together with the group list and default group captured at load time.
 * `FillApplicationData` turns a contact into protocol fields, a body and categories.
 * `GetContactData` does the reverse and reports failure by setting the caller's contact reference
 * to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace EvbeDex.ActiveSync
{
    public class SyncContact : SyncBase
    {
        /// <summary>
        /// Stays null until `Contacts` is first read, then holds every loaded contact keyed by its
        /// `guid`.
        /// </summary>
        private Dictionary<string, ContactData> _cdCache;
        /// <summary>
        /// Replaced only when the address book is loaded from the root folder; otherwise
        /// `SaveItems` sends this empty array.
        /// </summary>
        private ContactGroupData[] _groups = new ContactGroupData[0];
        private ContactGroupData _defGroup = new ContactGroupData();

        public SyncContact(ActiveSyncFolder folder)
            : base(folder)
        {
        }

        /// <summary>
        /// Builds the cache on first access and reuses it for the life of the instance, so later
        /// remote changes are not seen.
        /// </summary>
        private Dictionary<string, ContactData> Contacts
        {
            get
            {
                if (_cdCache == null)
                {
                    ContactData[] cds = new ContactData[0];
                    // Only the root folder path loads contacts; for any other folder the cache
                    // stays empty.
                    if (this.Folder.Path == "\\")
                    {
                        ContactGroupData[] groups;
                        ContactGroupData defGroup;
                        RenbeRix.HelperClasses.RemoteWrapper.GetAddressBook(Handler.User, Handler.User.EmailAddress, out cds, out groups, out defGroup);
                        _groups = groups;
                        _defGroup = defGroup;
                    }

                    _cdCache = new Dictionary<string, ContactData>();
                    foreach (ContactData cd in cds)
                    {
                        // Assigning through the indexer lets a repeated guid replace the earlier
                        // contact instead of throwing.
                        _cdCache[cd.guid] = cd;
                    }
                }

                return _cdCache;
            }
        }

        /// <summary>
        /// Builds one meta item per cached contact. The key and `serverId` come from `guid`,
        /// `itemGuid` comes from `Guid`, and the timestamp is the `ToBinary` encoding of
        /// `LastModifiedUTC`.
        /// </summary>
        protected override Dictionary<string, SyncMetaItem> GetSMSyncItems()
        {
            Dictionary<string, SyncMetaItem> items = new Dictionary<string, SyncMetaItem>();
            foreach (ContactData cd in Contacts.Values)
            {
                items[cd.guid] = new SyncMetaItem { itemGuid = cd.Guid, serverId = cd.guid, lastUpdateUtc = cd.LastModifiedUTC.ToBinary(), collectionId = this.Folder.ServerId};
            }

            return items;
        }

        /// <summary>
        /// Returns null for a guid not in the cache, which callers turn into a not-found result.
        /// </summary>
        private ContactData GetContact(string guid)
        {
            if (Contacts.ContainsKey(guid))
            {
                return Contacts[guid];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// `isUpdate` and `isFetch` do not change the output; a contact missing from the cache
        /// yields null.
        /// </summary>
        public override SyncApplicationData GetApplicationData(SyncMetaItem item, bool isUpdate, bool isFetch)
        {
            SyncApplicationData ad = new SyncApplicationData();
            ContactData cd = GetContact(item.itemGuid);
            if (cd == null)
            {
                return null;
            }

            FillApplicationData(cd, ref ad, this.Handler, this.Options);

            return ad;
        }

        public static void FillApplicationData(ContactData cd, ref SyncApplicationData ad, VersionHandlerBase Handler, SyncOptions Options)
        {
            ad.PrimaryNamespace = "Contacts";
            // Parses with the current culture first, then with the invariant culture. If both
            // fail, `birthDay` stays `MinValue` and no Birthday field is sent.
            DateTime birthDay = DateTime.MinValue;
            if (!DateTime.TryParse(cd.birthDate, out birthDay))
            {
                DateTime.TryParse(cd.birthDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out birthDay);
            }

            if (birthDay != DateTime.MinValue)
            {
                // Drops the time of day and then subtracts the user's time zone bias, so local
                // midnight becomes a UTC instant. For example, with a two-hour bias, 1990-05-10
                // 00:00 becomes 1990-05-09 22:00.
                birthDay = birthDay.Date;
                birthDay = birthDay.Subtract(RenbeRix.HelperClasses.UserInformation.GetUserTimeZoneBias(Handler.User, birthDay));
                AddField("Birthday", birthDay.ToXmlDateTime(), ref ad);
            }

            AddField("BusinessAddressCity", cd.busCity, ref ad);
            AddField("BusinessAddressCountry", cd.busCountry, ref ad);
            AddField("PagerNumber", cd.BusinessPager, ref ad);
            AddField("BusinessTelephoneNumber", cd.busPhone, ref ad);
            AddField("BusinessAddressState", cd.busState, ref ad);
            AddField("BusinessAddressStreet", cd.busStreet, ref ad);
            AddField("BusinessAddressPostalCode", cd.busZip, ref ad);
            AddField("CompanyName", cd.company, ref ad);
            AddField("Department", cd.CompanyDepartment, ref ad);
            AddField("BusinessFaxNumber", cd.CompanyFax, ref ad);
            AddField("OfficeLocation", cd.CompanyOffice, ref ad);
            AddField("FileAs", cd.DisplayAs, ref ad);
            AddField("Email1Address", cd.email, ref ad);
            if (!string.IsNullOrWhiteSpace(cd.email2))
            {
                AddField("Email2Address", cd.email2, ref ad);
            }

            if (!string.IsNullOrWhiteSpace(cd.email3))
            {
                AddField("Email3Address", cd.email3, ref ad);
            }

            AddField("FirstName", cd.FirstName, ref ad);
            AddField("HomeAddressCity", cd.homeCity, ref ad);
            AddField("HomeAddressCountry", cd.homeCountry, ref ad);
            AddField("HomeTelephoneNumber", cd.homePhone, ref ad);
            AddField("HomeAddressState", cd.homeState, ref ad);
            AddField("HomeAddressStreet", cd.homeStreet, ref ad);
            AddField("HomeAddressPostalCode", cd.homeZip, ref ad);
            AddField("JobTitle", cd.jobTitle, ref ad);
            AddField("LastName", cd.LastName, ref ad);
            AddField("MiddleName", cd.MiddleName, ref ad);
            AddField("MobileTelephoneNumber", cd.mobilePhone, ref ad);
            AddField("HomeFaxNumber", cd.PersonalFax, ref ad);
            AddField("Suffix", cd.Suffix, ref ad);
            AddField("Title", cd.Title, ref ad);
            AddField("Webpage", cd.webPage, ref ad);
            // Sends the picture only when it is 1 to 49151 bytes, because `48 * 1024` is 49152 and
            // the upper bound is exclusive.
            if (cd.Picture != null && cd.Picture.Count > 0 && cd.Picture.Count < 48 * 1024)
            {
                AddField("Picture", Convert.ToBase64String(cd.Picture.ToArray()), ref ad);
            }

            // Reading `Length` requires `categories` to be non-null.
            if (cd.categories.Length > 0 && SyncBase.IsSupported("Categories"))
            {
                ad.Categories = cd.categories;
            }

            if (!string.IsNullOrWhiteSpace(cd.AdditionalInfo) && SyncBase.IsSupported("Body"))
            {
                ad.Body = new SyncBody();
                // Normalises line endings by removing every CR and then turning each LF into CRLF.
                // "a\r\nb" becomes "a\r\nb", and a lone CR disappears.
                ad.Body.Data = cd.AdditionalInfo.Replace("\r", "").Replace("\n", "\r\n");
                // The size is the character count of the whole body and is set before any
                // truncation.
                ad.Body.EstimatedDataSize = (uint)ad.Body.Data.Length;
                ad.Body.Truncated = false;
                ad.Body.Type = BodyType.PlainText;
                ad.Body.NativeBodyType = BodyType.PlainText;

                // Body truncation may occur
                if (Options.BodyPreferences.ContainsKey(BodyType.PlainText))
                {
                    BodyPreference bp = Options.BodyPreferences[BodyType.PlainText];
                    // A truncation size of 0 means no limit. Otherwise the body is cut to that
                    // many characters; for example, 600 characters with a size of 512 keep 512 and
                    // mark the body truncated.
                    if (bp.TruncationSize > 0
                        && ad.Body.Data.Length > bp.TruncationSize)
                    {
                        ad.Body.Data = ad.Body.Data.Substring(0, bp.TruncationSize);
                        ad.Body.Truncated = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only fields present in `ad` overwrite the contact, so absent fields keep their current
        /// values. Some fields are written straight to backing fields, others through property
        /// setters via `tmp`, which is assigned only when `GetField` finds the key. Any exception
        /// sets `cd` to null.
        /// </summary>
        public void GetContactData(SyncApplicationData ad, ref ContactData cd)
        {
            try
            {
                string tmp = "";

                GetField("Birthday", ref cd._birthDate, ref ad);
                GetField("BusinessAddressCity", ref cd._busCity, ref ad);
                GetField("BusinessAddressCountry", ref cd._busCountry, ref ad);
                GetField("PagerNumber", ref cd._BusinessPager, ref ad);
                if (GetField("BusinessTelephoneNumber", ref tmp, ref ad))
                    cd.busPhone = tmp;
                GetField("BusinessAddressState", ref cd._busState, ref ad);
                GetField("BusinessAddressStreet", ref cd._busStreet, ref ad);
                GetField("BusinessAddressPostalCode", ref cd._busZip, ref ad);
                if (GetField("CompanyName", ref tmp, ref ad))
                    cd.company = tmp;
                GetField("Department", ref cd._CompanyDepartment, ref ad);
                GetField("BusinessFaxNumber", ref cd._CompanyFax, ref ad);
                GetField("OfficeLocation", ref cd._CompanyOffice, ref ad);
                if (GetField("FileAs", ref tmp, ref ad))
                    cd.DisplayAs = tmp;
                if (GetField("Email1Address", ref tmp, ref ad))
                    cd.email = tmp;
                if (GetField("Email2Address", ref tmp, ref ad))
                    cd.email2 = tmp;
                if (GetField("Email3Address", ref tmp, ref ad))
                    cd.email3 = tmp;
                GetField("FirstName", ref cd._FirstName, ref ad);
                GetField("HomeAddressCity", ref cd._homeCity, ref ad);
                GetField("HomeAddressCountry", ref cd._homeCountry, ref ad);
                GetField("HomeTelephoneNumber", ref cd._homePhone, ref ad);
                GetField("HomeAddressState", ref cd._homeState, ref ad);
                GetField("HomeAddressStreet", ref cd._homeStreet, ref ad);
                GetField("HomeAddressPostalCode", ref cd._homeZip, ref ad);
                GetField("IMAddress", ref cd._im, ref ad);
                GetField("JobTitle", ref cd._jobTitle, ref ad);
                GetField("LastName", ref cd._LastName, ref ad);
                GetField("MiddleName", ref cd._MiddleName, ref ad);
                if (GetField("MobileTelephoneNumber", ref tmp, ref ad)) 
                    cd.mobilePhone = tmp;
                GetField("HomeFaxNumber", ref cd._PersonalFax, ref ad);
                GetField("Suffix", ref cd._Suffix, ref ad);
                GetField("Title", ref cd._Title, ref ad);
                GetField("Webpage", ref cd._webPage, ref ad);
                if (GetField("Picture", ref tmp, ref ad))
                {
                    try
                    {
                        // Invalid base64 is swallowed and leaves `Picture` as it was.
                        cd.Picture = new List<byte>(Convert.FromBase64String(tmp));
                    }
                    catch (Exception)
                    {
                    }

                    // Pictures up to exactly 49152 bytes are accepted here. A larger one nulls the
                    // caller's reference, but when updating a cached contact that object keeps the
                    // fields already copied above.
                    if (cd.Picture.Count > 48 * 1024)
                    {
                        cd = null;
                        return; // cannot sync picture because it is too large
                    }
                }

                // A body takes precedence over a CompressedRTF field. An RTF body is base64
                // compressed RTF that is decompressed and converted to plain text, HTML is
                // converted to plain text, and any other type is stored as received.
                if (ad.Body != null && ad.Body.Data.HasValue())
                {
                    if (ad.Body.Type == BodyType.RTF)
                        cd.AdditionalInfo = RenbeRix.HelperClasses.Utility.ConvertRTFtoPlainText(Converters.CompressedRTFConverter.DecompressRTFB64(ad.Body.Data));
                    else if (ad.Body.Type == BodyType.HTML)
                        cd.AdditionalInfo = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(ad.Body.Data);
                    else
                        cd.AdditionalInfo = ad.Body.Data;
                }
                else
                {
                    if (GetField("CompressedRTF", ref tmp, ref ad))
                        cd.AdditionalInfo = RenbeRix.HelperClasses.Utility.ConvertRTFtoPlainText(Converters.CompressedRTFConverter.DecompressRTFB64(tmp));
                }


                // An empty or missing category list leaves the existing categories unchanged
                // rather than clearing them.
                if (ad.Categories != null && ad.Categories.Length > 0)
                {
                    cd.categories = ad.Categories;
                }
            }
            catch
            {
                // Through `ref`, the caller sees null, and `AddItem` and `UpdateItem` turn that
                // into `MalformedMessage`.
                cd = null;
            }
        }

        /// <summary>
        /// Copies the value and returns true when the key exists; otherwise leaves `contactField`
        /// untouched and returns false.
        /// </summary>
        public bool GetField(string fieldName, ref string contactField, ref SyncApplicationData appData)
        {
            if (appData.keyVals.ContainsKey(fieldName))
            {
                contactField = appData.keyVals[fieldName];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Skips values without content and fields that `SyncBase.IsSupported` rejects; a repeated
        /// name overwrites the earlier value.
        /// </summary>
        private static void AddField(string fieldName, string fieldValue, ref SyncApplicationData ad)
        {
            if (fieldValue.HasValue() && SyncBase.IsSupported(fieldName))
            {
                ad.keyVals[fieldName] = fieldValue;
            }
        }

        /// <summary>
        /// Resolves the server id to a meta item and then to a cached contact, and removes both.
        /// The removal reaches the store only when `SaveItems` runs.
        /// </summary>
        protected override SyncStatus DeleteItem(string serverId)
        {
            if (!MappedItems.ContainsKey(serverId))
            {
                return SyncStatus.ObjectNotFound;
            }

            SyncMetaItem smi = MappedItems[serverId];
            ContactData cd = GetContact(smi.itemGuid);
            if (cd == null)
            {
                return SyncStatus.ObjectNotFound;
            }

            Contacts.Remove(cd.guid);
            MappedItems.Remove(serverId);
            return SyncStatus.Success;
        }

        protected override void SaveItems()
        {
            // The whole cached contact list is written back in one call, with the group list and
            // default group that were loaded with the address book.
            RenbeRix.HelperClasses.RemoteWrapper.SetAddressBook(Handler.User, Handler.User.EmailAddress, Contacts.Values.ToArray(), _groups, _defGroup);
        }

        /// <summary>
        /// The contact is cached under `cd.guid` before the server id is chosen, so if `guid` is
        /// empty the cache key is empty while the server id is a new 32-digit hex GUID.
        /// </summary>
        protected override SyncStatus AddItem(SyncChange command)
        {
            ContactData cd = new ContactData();
            GetContactData(command.ApplicationData, ref cd);
            if (cd == null)
            {
                return SyncStatus.MalformedMessage;
            }

            Contacts[cd.guid] = cd;
            command.ServerId = cd.guid.HasValue() ? cd.guid : Guid.NewGuid().ToString("n");

            // The collection id here comes from `Collection.CollectionId`, whereas
            // `GetSMSyncItems` uses `Folder.ServerId`.
            MappedItems[command.ServerId] = new SyncMetaItem { collectionId = this.Collection.CollectionId, itemGuid = cd.guid, serverId = command.ServerId, lastUpdateUtc = cd.LastModifiedUTC.ToBinary() };
            return SyncStatus.Success;
        }

        /// <summary>
        /// Reads the meta item by indexer, so `command.ServerId` must already be mapped. The cached
        /// contact object is edited in place.
        /// </summary>
        protected override SyncStatus UpdateItem(SyncChange command)
        {
            SyncMetaItem smi = MappedItems[command.ServerId];
            if (Contacts.ContainsKey(smi.itemGuid))
            {

                ContactData cd = Contacts[smi.itemGuid];
                GetContactData(command.ApplicationData, ref cd);
                if (cd == null)
                {
                    return SyncStatus.MalformedMessage;
                }

                // The timestamp is set to the current time and copied into the meta item, so both
                // carry the same value.
                cd.LastModifiedUTC = DateTime.UtcNow;
                smi.lastUpdateUtc = cd.LastModifiedUTC.ToBinary();
                return SyncStatus.Success;
            }
            else
            {
                return SyncStatus.ObjectNotFound;
            }
        }
    }
}

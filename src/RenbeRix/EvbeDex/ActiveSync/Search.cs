/*
 * Implements the ActiveSync Search command over two kinds of store: the domain's global address
 * list and the user's mailbox. FromXml and its Load helpers build SearchStore objects from the
 * request, each with a query tree, options and a store type taken from its Name. Execute sends GAL
 * stores to a prefix match over the domain address book and every other store to a remote mailbox
 * search across the requested folders. Each search fills its store's Results, Range, Total and
 * Status. ToXml then writes one Store element per store under the command-level Status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZallaLio.Config;
using EvbeDex.ZallaLio.Remoting;
using System.Xml;
using System.Web.Script.Serialization;
using System.Text;
using ZallaLio.Config.Searching;
using RenbeRix.HelperClasses;
using EvbeDex.ZallaLio;
using ZallaLio.RemoteInterface.DataClasses;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace EvbeDex.ActiveSync
{
    public class Search : CommandBase
    {
        /// <summary>
        /// Filled by FromXml with one entry per Store element, and processed by Execute in that
        /// order.
        /// </summary>
        public List<SearchStore> Stores = new List<SearchStore>();

        /// <summary>
        /// Execute always sets this to Success. The outcome for each store is kept in that store's
        /// own Status.
        /// </summary>
        public SearchStatus Status;

        public override void Execute()
        {
            foreach (SearchStore store in Stores)
            {
                if (store.Type == SearchStoreType.GAL)
                    store.Status = ProcessGALSearch(store);
                else
                    store.Status = ProcessMailboxSearch(store);
            }
            Status = SearchStatus.Success;
        }

        private SearchStatus ProcessMailboxSearch(SearchStore store)
        {
            EmailSearchQuery q = new EmailSearchQuery(Handler.User.EmailAddress);
            // Only one query shape is accepted: a single And holding the conditions, with no Or
            // and no nested And. Anything else returns BadRequest before any remote call.
            if (store.Query == null || store.Query.And == null || store.Query.Or != null || store.Query.And.And != null)
                return SearchStatus.BadRequest;
            // A date equal to DateTime.MinValue is treated as not given, so that bound is left off
            // the query.
            if (store.Query.And.GreaterThan != DateTime.MinValue)
                q.MessagesSince = store.Query.And.GreaterThan;
            if (store.Query.And.LessThan != DateTime.MinValue)
                q.MessagesBefore = store.Query.And.LessThan;
            // The free text is assigned through the SearchQueryBase type, so it is the base type's
            // Query member that receives it.
            if (store.Query.And.FreeText.HasValue())
                ((SearchQueryBase)q).Query = store.Query.And.FreeText;

            // Without a usable Range, startId and endId stay -1 and rtnAll stays true, so the
            // result set is not trimmed below.
            int startId = -1;
            int endId = -1;
            bool rtnAll = true;

            if (store.Options.Range.HasValue())
            {
                // Range text such as "0-9" splits into 0 and 9. Text that does not split into
                // exactly two parts leaves the search unranged, and non-numeric parts make
                // int.Parse throw.
                string[] values = store.Options.Range.Split('-');
                if (values.Length == 2)
                {
                    startId = int.Parse(values[0]);
                    endId = int.Parse(values[1]);
                    rtnAll = false;
                }
            }


            // only search selected folders
            List<MessageInfo> results = new List<MessageInfo>();
            // Folders are searched in the order of the CollectionId elements. An id that matches
            // no device folder ends the search with Error, and any results gathered so far are
            // discarded.
            foreach (string id in store.Query.And.CollectionIds)
            {
                
                ActiveSyncFolder folder = CommonOperations.GetFolder(id, Handler.Device.Folders);
                if (folder == null)
                    return SearchStatus.Error;
                // Every folder's remote search gets the same start and end ids. Total adds up each
                // folder's reported total, not the number of results kept.
                MessageInfoContainer mic = RemoteWrapper.ActiveSyncSearch(Handler.User, Handler.User.EmailAddress, folder.Path.Trim('\\'), q, startId, endId);
                store.Total += mic.totalCount;
                foreach (MessageInfo mi in mic.contents)
                {
                    // Tagging each message with its collection id lets the loop below find its
                    // folder and build ParentId and LongId.
                    mi.ActiveSyncCollectionId = id;
                    results.Add(mi);
                }
            }

            // Each folder's search returns only the requested slice, so the results are already
            // the range; with several folders they are cut to its length. With 25 results and range
            // "20-29", items 20 to 24 come back, reported as "20-24".
            if (!rtnAll && results.Count > 0)
            {
                // For example, with startId 0, endId 9 and 14 combined results, the first 10 are
                // kept and the range is reported as "0-9".
                results = results.GetRange(0, Math.Min(results.Count, endId - startId + 1));
                store.Range = startId + "-" + (startId + results.Count - 1);
            }
            else if (results.Count == 0)
            {
                store.Range = "";
            }
            else
            {
                // Without a requested range every result is returned, so 3 results are reported as
                // "0-2".
                store.Range = "0-" + (results.Count - 1).ToString();
            }

            // Only the body preferences and MIME support from the search options are carried into
            // the email rendering.
            SyncOptions opt = new SyncOptions();
            opt.BodyPreferences = store.Options.BodyPreferences;
            opt.MIMESupport = store.Options.MIMESupport;

            foreach (MessageInfo mi in results)
            {
                SyncApplicationData ad = new SyncApplicationData();
                ActiveSyncFolder af = CommonOperations.GetFolder(mi.ActiveSyncCollectionId, Handler.Device.Folders);
                // Renders each message into ad from its Uid text, using the search's body options
                // and the folder the message came from.
                SyncEmail.FillApplicationData(mi.Uid.ToString(), ref ad, false, false, Handler, opt, af);
                // LongId is the Base64 of the UTF-8 text collectionId*uid. For example, collection
                // "5" and uid 12 give the Base64 of "5*12".
                store.Results.Add(new SearchResult { Class = "Email", ParentId = mi.ActiveSyncCollectionId, LongId = Convert.ToBase64String(Encoding.UTF8.GetBytes(mi.ActiveSyncCollectionId + "*" + mi.Uid)), Properties = ad });
            }
            return SearchStatus.Success;
        }


        private SearchStatus ProcessGALSearch(SearchStore store)
        {
            // When the domain does not share its global address list, the store reports Success
            // with no results, and Total and Range are not set.
            DomainSettingsData dsd = RenbeRix.HelperClasses.RemoteWrapper.GetDomainSettings(Handler.User, Handler.User.domain);
            if (!dsd.sharedGlobalAddressList)
                return SearchStatus.Success;


            // Get the the domain contacts list only without any group affiliations.
            ContactData[] cdAll;
            ContactGroupData[] cgdAll;
            RenbeRix.HelperClasses.RemoteWrapper.GetDomainAddressBook(Handler.User, Handler.User.domain, out cdAll, out cgdAll);

            bool dosearch;

            // Every domain contact is tested. The groups returned in cgdAll are not searched.
            foreach (ContactData cd in cdAll)
            {
                dosearch = MatchQueryWithContact(cd, store.Query);
                if (dosearch)
                {
                    SyncApplicationData ad = new SyncApplicationData();
                    // This item is from the domain address book, the only one being searched.
                    FillGALApplicationData(cd, ref ad);
                    store.Results.Add(new SearchResult { Properties = ad });
                }
            }
            // Total is the number of matching contacts, and Range covers all of them, so 4 matches
            // give "0-3". With no matches, Range is not assigned here.
            store.Total = store.Results.Count;
            if (store.Total > 0)
            {
                store.Range = "0-" + (store.Total - 1).ToString();
            }
            
            return SearchStatus.Success;
        }

        /// <summary>
        /// Values for which HasValue is false are skipped, so a GAL result carries only the fields
        /// the contact has. Writing the same field name twice overwrites the earlier value.
        /// </summary>
        private static void AddField(string fieldName, string fieldValue, ref SyncApplicationData ad)
        {
            if (fieldValue.HasValue())
                ad.keyVals[fieldName] = fieldValue;
        }

        /// <summary>
        /// Maps contact properties to GAL field names. EmailAddress is always built by joining
        /// Username and the user's domain with '@', so it is never skipped by AddField.
        /// </summary>
        public void FillGALApplicationData(ContactData cd, ref SyncApplicationData ad)
        {
            ad.PrimaryNamespace = "GAL";

            AddField("DisplayName", cd.DisplayAs, ref ad);

            AddField("Phone", cd.busPhone, ref ad);

            AddField("Office", cd.CompanyOffice, ref ad);

            AddField("Title", cd.jobTitle, ref ad);

            AddField("Company", cd.company, ref ad);

            AddField("FirstName", cd.FirstName, ref ad);

            AddField("LastName", cd.LastName, ref ad);

            AddField("HomePhone", cd.homePhone, ref ad);

            AddField("MobilePhone", cd.mobilePhone, ref ad);

            AddField("EmailAddress", cd.Username + "@" + Handler.User.domain, ref ad);

        }
        /// <summary>
        /// A contact matches when any of the listed fields starts with the query's Text, compared
        /// with StartsWithInvariant. A query without Text matches no contact, and the GAL store
        /// then returns nothing.
        /// </summary>
        private bool MatchQueryWithContact(ContactData cd, SearchQuery searchQuery)
        {
            //match all search text queries with the properties, and add any that are positive matches.
            if (searchQuery.Text.HasValue())
            {
                if (cd.DisplayAs.StartsWithInvariant(searchQuery.Text))
                    return true;
                if (cd.homePhone.StartsWithInvariant(searchQuery.Text))
                    return true;
                if (cd.busPhone.StartsWithInvariant(searchQuery.Text))
                    return true;
                if (cd.CompanyOffice.StartsWithInvariant(searchQuery.Text))
                    return true;
                if (cd.jobTitle.StartsWithInvariant(searchQuery.Text))
                    return true;
                if (cd.company.StartsWithInvariant(searchQuery.Text))
                    return true;
                if (cd.FirstName.StartsWithInvariant(searchQuery.Text))
                    return true;
                if (cd.LastName.StartsWithInvariant(searchQuery.Text))
                    return true;
                if (cd.mobilePhone.StartsWithInvariant(searchQuery.Text))
                    return true;
                if (cd.email.StartsWithInvariant(searchQuery.Text))
                    return true;
                return false;
                
            }
            return false;
        }

        /// <summary>
        /// Search never sets IsAsync, so there is no waiting request for an asynchronous ping
        /// response to complete.
        /// </summary>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each store gets its Status, then either a single empty Result element when it has no
        /// results or one full Result per hit, followed by Range and Total. Class and CollectionId
        /// are written in the AirSync namespace and the other elements in Search.
        /// </summary>
        public override void ToXml(XmlTextWriter writer)
        {
            // <Search>
            writer.WriteStartElement("Search", "Search");
            // <Status>
            writer.WriteElementString("Status", "Search", ((int)Status).ToString());

            // <Response>
            writer.WriteStartElement("Response", "Search");
            foreach (SearchStore store in Stores)
            {
                // <Store>
                writer.WriteStartElement("Store", "Search");
                // <Status>
                writer.WriteElementString("Status", "Search", ((int)store.Status).ToString());
                if (store.Results.Count == 0)
                {
                    writer.WriteElementString("Result", "Search", "");
                }
                else
                {
                    foreach (SearchResult result in store.Results)
                    {
                        writer.WriteStartElement("Result", "Search");
                        if (result.Class.HasValue())
                            writer.WriteElementString("Class", "AirSync", result.Class);
                        if (result.LongId.HasValue())
                            writer.WriteElementString("LongId", "Search", result.LongId);
                        if (result.ParentId.HasValue())
                            writer.WriteElementString("CollectionId", "AirSync", result.ParentId);
                        writer.WriteStartElement("Properties", "Search");
                        // The result's application data is written inside Properties by the same
                        // routine that Sync uses.
                        Sync.WriteApplicationData(writer, result.Properties, Handler, false);
                        writer.WriteEndElement(); // </Properties>
                        writer.WriteEndElement(); // </Result>
                    }
                }
                writer.WriteElementString("Range", "Search", store.Range);
                writer.WriteElementString("Total", "Search", store.Total.ToString());
                writer.WriteEndElement(); // </Store>
            }
            writer.WriteEndElement(); // </Response>
            writer.WriteEndElement(); // </Search>
        }

        /// <summary>
        /// Reads until the closing tag named elementName, passing each Store element to LoadStore,
        /// which consumes the reader through the closing Store tag.
        /// </summary>
        public static Search FromXml(XmlTextReader reader, string elementName)
        {
            Search search = new Search();

            string curElName = string.Empty;

            while (reader.Read())
            {
                // check for end element and break out before the next read
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    curElName = reader.Name;
                    switch (curElName.ToLowerInvariant())
                    {
                        case ("store"):
                            search.Stores.Add(LoadStore(reader));
                            break;
                        default:
                            break;
                    }
                }
            }
            return search;
        }

        /// <summary>
        /// Query and Options are parsed by helpers that each consume the reader up to their own
        /// closing tag, so this loop continues after them.
        /// </summary>
        private static SearchStore LoadStore(XmlTextReader reader)
        {
            string curElName = string.Empty;
            SearchStore store = new SearchStore();

            while (reader.Read())
            {
                // check for end element and break out before the next read
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("store"))
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    curElName = reader.Name;
                    switch (curElName.ToLowerInvariant())
                    {
                        case ("query"):
                            store.Query = LoadQuery(reader, "query");
                            break;
                        case ("options"):
                            store.Options = LoadOptions(reader);
                            break;
                        default:
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (curElName.ToLowerInvariant())
                        {
                            case ("name"):
                                // The Name is compared with EqualsInvariant; GAL selects the
                                // address-book search and any other name selects a mailbox search.
                                store.Type = reader.Value.EqualsInvariant("GAL") ? SearchStoreType.GAL : SearchStoreType.Mailbox;
                                break;
                            default:
                                break;
                        }
                    }
                    catch
                    {
                        
                    }
                }
            }
            return store;
        }

        /// <summary>
        /// Parses one query level up to endTag. And and Or recurse with their own end tag, so
        /// nested conditions form a tree, and LessThan and GreaterThan are read by LoadDate. Each
        /// text node fills the field named by the last opened element, and each CollectionId text
        /// adds another entry, so several collections accumulate.
        /// </summary>
        private static SearchQuery LoadQuery(XmlTextReader reader, string endTag)
        {
            string curElName = string.Empty;
            SearchQuery q = new SearchQuery();

            while (reader.Read())
            {
                // check for end element and break out before the next read
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(endTag))
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    curElName = reader.Name;
                    switch (curElName.ToLowerInvariant())
                    {
                        case ("and"):
                            q.And = LoadQuery(reader, "and");
                            break;
                        case ("or"):
                            q.Or = LoadQuery(reader, "or");
                            break;
                        case ("lessthan"):
                            q.LessThan = LoadDate(reader, "lessthan");
                            break;
                        case ("greaterthan"):
                            q.GreaterThan = LoadDate(reader, "greaterthan");
                            break;
                        default:
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (curElName.ToLowerInvariant())
                        {
                            case ("freetext"):
                                q.FreeText = reader.Value;
                                break;
                            case (""):
                                q.Text = reader.Value;
                                break;
                            case ("collectionid"):
                                q.CollectionIds.Add(reader.Value);
                                break;
                            case ("class"):
                                q.Class = reader.Value;
                                break;
                            default:
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return q;
        }

        /// <summary>
        /// Starts from the current UTC time and replaces it with the parsed Value text. If there is
        /// no Value element, or parsing it throws, the current time is returned.
        /// </summary>
        private static DateTime LoadDate(XmlTextReader reader, string endTag)
        {
            string curElName = string.Empty;
            // must be utc
            DateTime d = DateTime.UtcNow;

            while (reader.Read())
            {
                // check for end element and break out before the next read
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(endTag))
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    curElName = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (curElName.ToLowerInvariant())
                        {
                            case ("value"):
                                d = d.SetTimeFromXmlDateTime(reader.Value);
                                break;
                            default:
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return d;
        }

        /// <summary>
        /// DeepTraversal and RebuildResults are set as soon as their element opens, whether it is
        /// empty or holds text. MIMESupport text goes through int.Parse before the cast, and a
        /// failed parse is swallowed, leaving the default.
        /// </summary>
        private static SearchOptions LoadOptions(XmlTextReader reader)
        {
            string curElName = string.Empty;
            SearchOptions opt = new SearchOptions();

            while (reader.Read())
            {
                // check for end element and break out before the next read
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("options"))
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    curElName = reader.Name;
                    switch (curElName.ToLowerInvariant())
                    {
                        case ("bodypreference"):
                            BodyPreference bp = LoadBodyPreference(reader);
                            // Preferences are keyed by body type, so a later BodyPreference with
                            // the same Type replaces an earlier one.
                            opt.BodyPreferences[bp.Type] = bp;
                            break;
                        case ("deeptraversal"):
                            opt.DeepTraversal = true;
                            break;
                        case ("rebuildresults"):
                            opt.RebuildResults = true;
                            break;
                        default:
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (curElName.ToLowerInvariant())
                        {
                            case ("mimesupport"):
                                opt.MIMESupport = (MIMESupport)int.Parse(reader.Value);
                                break;
                            case ("range"):
                                opt.Range = reader.Value;
                                break;
                            case ("deeptraversal"):
                                opt.DeepTraversal = true;
                                break;
                            case ("rebuildresults"):
                                opt.RebuildResults = true;
                                break;
                            default:
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return opt;
        }

        /// <summary>
        /// AllOrNone uses bool.Parse, so only "true" or "false" (in any case) is accepted, and text
        /// like "1" is dropped by the catch. A preference without a Type keeps that field's default
        /// value.
        /// </summary>
        private static BodyPreference LoadBodyPreference(XmlTextReader reader)
        {
            string curElName = string.Empty;
            BodyPreference bp = new BodyPreference();

            while (reader.Read())
            {
                // check for end element and break out before the next read
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("bodypreference"))
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    curElName = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (curElName.ToLowerInvariant())
                        {
                            case ("allornone"):
                                bp.AllOrNone = bool.Parse(reader.Value);
                                break;
                            case ("truncationsize"):
                                bp.TruncationSize = int.Parse(reader.Value);
                                break;
                            case ("type"):
                                bp.Type = (BodyType)int.Parse(reader.Value);
                                break;
                            default:
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return bp;
        }

    }
}

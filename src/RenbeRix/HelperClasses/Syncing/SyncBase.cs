using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZallaLio.RemoteInterface.DataClasses;
using System.Globalization;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using EvbeDex.Common.Text;

namespace RenbeRix.HelperClasses.Syncing
{
    [System.Serializable]
    public abstract class SyncBase
    {
        /// <summary>
        /// Controls how outgoing items are encoded. The check only looks for the text "b64" inside
        /// the value, so a combined format such as "des;b64" also counts.
        /// </summary>
        public string format = "b64";
        protected readonly string sourceUri;
        protected SyncBase(SyncML syncML, XmlDocument xmlRequest, string sourceUri)
		{
            this.syncML = syncML;
            this.xmlRequest = xmlRequest;
            this.sourceUri = sourceUri;
		}
        protected SyncSession UserSession
        {
            get
            {
                return syncML.UserSession;
            }
        }
        protected xmlHeader Header
        {
            get
            {
                return syncML.Header;
            }
        }
        protected UserData MemberData
        {
            get
            {
                return syncML.MemberData;
            }
        }
        protected SyncML syncML;
        protected XmlDocument xmlRequest;
        
        /// <summary>
        /// Instantiates app specific sync classes.
        /// </summary>
        /// <returns></returns>
        public static SyncBase ClassFactory(string target, SyncML syncML, XmlDocument xmlRequest, string sourceUri)
        {
            // Matching ignores case and trims dots and slashes from both ends, so "./Contact/" and
            // "contact" pick the same class. An unknown target returns null, which callers must
            // check.
            switch (target.ToLowerInvariant().Trim(new char[]{'.', '/'}))
            {
                case "event":
                case "events":
                case "scal":
                case "cal":
                case "calendar":
                case "appointment":
                    return new SyncCalendar(syncML, xmlRequest, sourceUri);

                case "scard":
                case "card":
                case "contact":
                    return new SyncContact(syncML, xmlRequest, sourceUri);

                case "stask":
                case "task":
                    return new SyncTask(syncML, xmlRequest, sourceUri);

                case "snote":
                case "note":
                    return new SyncNote(syncML, xmlRequest, sourceUri);

                default:
                    return null;
            }
        }

        public abstract bool CommitChanges();

        /// <summary>
        /// Converts textual representation of the item into the platform specific object.
        /// </summary>
        /// <param name="itemData"></param>
        /// <param name="type"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public abstract object ParseItem(string itemData, string type, string guid);

        /// <summary>
        /// Returns whether or not an item with a specified ID already exists.
        /// </summary>
        /// <returns></returns>
        public abstract bool ItemExists(string SMGuid);

        /// <summary>
        /// Adds an item to the database
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public abstract bool AddItem(object item);

        /// <summary>
        /// Deletes an item from the database
        /// </summary>
        /// <param name="SMGuid"></param>
        /// <returns></returns>
        public abstract bool DeleteItem(string SMGuid);

        #region Sync Info
        /// <summary>
        /// Returns the content type for this particular syncable.
        /// </summary>
        /// <returns></returns>
        public abstract string ContentType();

        /// <summary>
        /// Returns the guid type for this syncable.
        /// </summary>
        /// <returns></returns>
        public abstract EvbeDex.Common.GuidType SyncType();

        /// <summary>
        /// Returns if an item already exists in application. If so, the match is produced.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public abstract bool AlreadyExists(object item, out object[] match);

        /// <summary>
        /// Returns the GUID associated with an item in the database.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public abstract string GetGuid(object item);

        /// <summary>
        /// Returns whether or not the specified GUID has changed since the last sync.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public abstract bool ItemHasChanged(string guid);

        /// <summary>
        /// Converts an item object to text format.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public abstract string ConvertItemToXml(object item);

        /// <summary>
        /// Retrieve a list of item guids along with the date they were last updated.
        /// </summary>
        /// <returns></returns>
        public abstract Dictionary<object, DateTime> GetListOfItems();

        /// <summary>
        /// Returns the current sync time.
        /// </summary>
        /// <returns></returns>
        public abstract DateTime CurrentSyncTime();

        /// <summary>
        /// Returns the last sync time
        /// </summary>
        /// <returns></returns>
        public abstract DateTime LastSyncTime();

        /// <summary>
        /// Updates the last sync time to now.
        /// </summary>
        public abstract void UpdateLastSyncTime();
        #endregion

        /// <summary>
        /// Copies fields that are not synced from an existing item to the given item.
        /// </summary>
        public virtual void CopyNonSyncFields(string sourceItemId, object destItem)
        {

        }

        /// <summary>
        /// Merges two items from two different sources.
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        /// <returns></returns>
        public virtual object Merge(object item1, object item2)
        {
            // By default no merge is done, and the first item wins unchanged.
            return item1;
        }

        /// <summary>
        /// Returns whether conflicts are resolved in favor of the server.
        /// </summary>
        /// <returns></returns>
        public virtual bool ConflictFavorsServer()
        {
            // This is a per-device setting, so two devices of the same user can resolve conflicts
            // differently.
            return UserSession.DeviceSettings.ConflictFavorsServer;
        }

        /// <summary>
        /// Retrieve all items that need to be updated on the sync server.
        /// </summary>
        /// <param name="sourceURI"></param>
        /// <param name="lastCmdID"></param>
        /// <param name="slowSync"></param>
        /// <param name="targetURI"></param>
        /// <returns></returns>
        public virtual List<SyncItem> GetSyncItems(bool slowSync, bool oneWay, ref int lastCmdID, string targetURI, string sourceURI)
        {
            int numChanges = 0;
            List<SyncItem> outList = new List<SyncItem>();

            bool b64 = format.ContainsInvariant("b64");
            Dictionary<object, DateTime> objects = GetListOfItems();
            // Starts as every guid mapped for this type. Each guid still present on the server is
            // removed in the loop below, so what is left are items deleted on the server since
            // they were mapped.
            List<string> deletedObjectGuids = UserSession.DeviceSettings.ListGuidsByType(SyncType());
                        
            foreach (object key in objects.Keys)
            {
                // Get mapped guid
                string guid = GetGuid(key);
                DateTime lastUpdate = objects[key];
                // Any guid still present on the server is taken out of the deletion candidates.
                if (deletedObjectGuids.Contains(guid)) deletedObjectGuids.Remove(guid);

                string xml = ConvertItemToXml(key);
                if (!b64)
                    xml = CommonTextConverter.XmlEncode(xml);

                // An empty result means this device has never received the item.
                string devGuid = UserSession.DeviceSettings.GetDeviceGuid(guid);
                // If this item is not in this table yet, add it to device.
                if (string.IsNullOrEmpty(devGuid))
                {
                    // Every command takes the next id from the shared counter. The ref parameter
                    // keeps ids unique across all the commands in one response.
                    outList.Add(new SyncItem(
                        SyncMlXml.GetAddItemXml(
                        lastCmdID++,
                        format,
                        ContentType(),
                        guid,
                        xml),
                        sourceURI,
                        targetURI));

                    numChanges++;
                    continue;
                }

                // Otherwise, find the item update timestamp in comparison to the guid mapping and
                // last sync time.  Iff it was updated since the last sync, update the device.  If
                // a slow sync is issued, always update.
                if (!(slowSync || lastUpdate > LastSyncTime()))
                    continue;

                //  This is to make sure the item modification date is less than the current sync time incase the server is writing out random
                //  things due to the sync process
                if (lastUpdate >= CurrentSyncTime())
                    continue;

                // In one-way mode, changed items are sent as Add rather than Replace, and the
                // device guid is not referenced.
                if (oneWay)
                {
                    outList.Add(new SyncItem(
                        SyncMlXml.GetAddItemXml(
                        lastCmdID++,
                        format,
                        ContentType(),
                        guid,
                        xml),
                        sourceURI,
                        targetURI));
                }
                else
                {
                    outList.Add(new SyncItem(
                        SyncMlXml.GetReplaceItemXml(
                        lastCmdID++,
                        format,
                        ContentType(),
                        guid,
                        devGuid,
                        xml),
                        sourceURI,
                        targetURI));
                }
                numChanges++;
            }

            if (deletedObjectGuids.Count > 0)
            {
                List<string> deletedDeviceGuids = new List<string>();
                // Only guids that still have a device mapping produce a delete. Their mapping is
                // dropped here, so the same delete is not sent again next time.
                foreach (string deletedGuid in deletedObjectGuids)
                {
                    string devGuid = UserSession.DeviceSettings.GetDeviceGuid(deletedGuid);
                    if (!String.IsNullOrEmpty(devGuid))
                    {
                        numChanges++;
                        deletedDeviceGuids.Add(devGuid);
                        UserSession.DeviceSettings.DeleteMappingBySMGuid(deletedGuid);
                    }
                }
                // All server-side deletions go out in one Delete command, which uses a single
                // command id.
                outList.Add(new SyncItem(SyncMlXml.GetDeleteItemXml(lastCmdID++, ContentType(), deletedDeviceGuids), sourceURI, targetURI));
            }

            // This stores the count of items added, replaced and deleted for this target, not the
            // number of commands.
            UserSession.NumberOfChanges[targetURI] = numChanges;

            // The last sync time moves forward only after the whole list is built. Moving it
            // earlier would make the timestamp comparisons above skip items.
            UpdateLastSyncTime();
            return outList;
        }
        
        public virtual string Add(XmlNode addXML, ref int lastCmdID)
        {
            string ret = "";
            // The command id is read outside the try block, so a missing or non-numeric cmdid
            // throws to the caller instead of being swallowed.
            int cmdid = Convert.ToInt32(XmlHelper.GetNodeValue("add", "cmdid", addXML));
            XmlNode current = addXML.FirstChild;
            try
            {
                XmlNode node = addXML;
                string type = XmlHelper.GetNodeValue("meta", "type", node);
                string metaFormat = XmlHelper.GetNodeValue("meta", "format", node);

                foreach (XmlNode item in node.ChildNodes)
                {
                    // Read new item from synced database.
                    if (String.Compare(item.Name, "item", true, CultureInfo.InvariantCulture) == 0)
                    {
                        current = item;
                        string itemId = XmlHelper.GetNodeValue("source", "locuri", item);
                        string itemData = XmlHelper.GetNodeValue("item", "data", item);
                        string format = XmlHelper.GetNodeValue("meta", "format", item);
                        // A per-item format or the command-level format can request decoding.
                        // Base64 is tested before DES, so an item is never decoded twice.
                        if (format == "b64" || metaFormat == "b64")
                            itemData = Encoding.UTF8.GetString(Convert.FromBase64String(itemData));
                        else if (format == "des;b64" || metaFormat == "des;b64")
                            itemData = SyncMisc.Decrypt(itemData, UserSession.Password);

                        object newItem = null;

                        // A device id with no server mapping marks a genuinely new item, which
                        // gets a fresh guid in "n" format (32 hex digits, no dashes).
                        string SMGuid = UserSession.DeviceSettings.GetZallaLioGuid(itemId);
                        if (String.IsNullOrEmpty(SMGuid))
                        {
                            SMGuid = Guid.NewGuid().ToString("n");
                            newItem = ParseItem(itemData, type, SMGuid);

                            // Check to see if the same item already exists on the server, in which case
                            // we use that matching item.  This fixes a problem with duplicated items.
                            object[] match;
                            if (AlreadyExists(newItem, out match))
                            {
                                bool foundMatch = false;
                                foreach (object i in match)
                                {
                                    string mapToGuid = GetGuid(i);
                                    // Only a match not yet mapped to any device item is reused.
                                    // Mapping it answers the Add with 201 without storing a copy.
                                    if (String.IsNullOrEmpty(UserSession.DeviceSettings.GetDeviceGuid(mapToGuid)))
                                    {
                                        UserSession.DeviceSettings.AddMapping(mapToGuid, itemId, SyncType());

                                        // Set a SYNC header response
                                        ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 201, "Add", itemId);

                                        foundMatch = true;
                                        break;
                                    }
                                }
                                if (foundMatch)
                                    continue;
                            }

                            if (AddItem(newItem))
                            {
                                // Add the new mappings
                                UserSession.DeviceSettings.AddMapping(SMGuid, itemId, SyncType());

                                // Set a SYNC header response
                                ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 201, "Add", itemId);
                            }
                            else
                            {
                                ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 500, "Add", itemId);
                            }
                        }
                        else
                        {
                            // If it's already in our database, they are most likely re-syncing and need the device reset up, because additions can't
                            // be overwritten.  We have to delete it and re-create it.

                            newItem = ParseItem(itemData, type, SMGuid);
                            if (ItemExists(SMGuid))
                            {
                                // Add the item with the new data; a failed delete or add is answered 500.
                                bool added = DeleteItem(SMGuid) && AddItem(newItem);
                                // Set a SYNC header response
                                UserSession.DeviceSettings.AddMapping(SMGuid, itemId, SyncType());

                                ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, added ? 201 : 500, "Add", itemId);
                                continue;
                            }
                            // The device id's old mapping is dropped before the mapping is written
                            // again below.
                            UserSession.DeviceSettings.DeleteMappingByDeviceGuid(itemId);

                            if (AddItem(newItem))
                            {
                                UserSession.DeviceSettings.AddMapping(SMGuid, itemId, SyncType());

                                ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 201, "Add", itemId);
                            }
                            else
                            {
                                ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 500, "Add", itemId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string sex = ex.Message;
                // The item that failed and those after it, never reached, are each answered 500.
                foreach (string failedId in ItemIdsFrom(current))
                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 500, "Add", failedId);
            }
            finally
            {
                // Runs even after an exception, so items applied before the failure are still
                // committed.
                CommitChanges();
            }
            return ret;
        }

        public virtual string Delete(XmlNode deleteXML, ref int lastCmdID)
        {
            string ret = "";

            int cmdid = Convert.ToInt32(XmlHelper.GetNodeValue("delete", "cmdid", deleteXML));
            int status = 200;// successful delete
            string itemList = string.Empty;
            XmlNode current = deleteXML.FirstChild;

            try
            {
                string type = XmlHelper.GetNodeValue("meta", "type", deleteXML);

                foreach (XmlNode item in deleteXML.ChildNodes)
                {
                    // Read delete from synced database.
                    if (String.Compare(item.Name, "item", true, CultureInfo.InvariantCulture) == 0)
                    {
                        current = item;
                        string itemId = XmlHelper.GetNodeValue("source", "locuri", item);
                        string SMGuid = UserSession.DeviceSettings.GetZallaLioGuid(itemId);

                        if (String.IsNullOrEmpty(SMGuid))
                        {
                            // The item was deleted on the server and device, so we return no error 211
                            status = 211;
                        }
                        // If the guid doesn't exist in the items list
                        // that means we've already removed it from the server.
                        else if (!ItemExists(SMGuid))
                        {
                            // The item was deleted on the server and device, so we return no error 211
                            UserSession.DeviceSettings.DeleteMappingByDeviceGuid(itemId);
                            status = 211;
                        }
                        else if (ItemHasChanged(SMGuid) && ConflictFavorsServer())
                        {
                            // The server's copy wins: the item is kept and gets its own 419 status.
                            ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 419, "Delete", itemId);
                            continue;
                        }
                        else
                        {
                            DeleteItem(SMGuid);
                            UserSession.DeviceSettings.DeleteMappingByDeviceGuid(itemId);
                            status = 200;
                        }

                        // Every other deleted device id goes into one shared status, and the status
                        // code is that of the last item processed.
                        itemList += "<Item><Source><LocURI>" + CommonTextConverter.XmlEncode(itemId) + "</LocURI></Source></Item>";
                    }
                }

                // The shared status is left out when every item had its own 419 status.
                if (itemList.Length > 0 || ret.Length == 0)
                    // The item list is inserted just before the closing Status tag, so it becomes
                    // part of the one status element.
                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, status, "Delete", "").Replace("</Status>", itemList + "</Status>");
            }
            catch (Exception ex)
            {
                string sex = ex.Message;
                // The items handled before the failure keep their shared status; the item that
                // failed and those after it are each answered 500.
                if (itemList.Length > 0)
                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, status, "Delete", "").Replace("</Status>", itemList + "</Status>");
                foreach (string failedId in ItemIdsFrom(current))
                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 500, "Delete", failedId);
            }
            finally
            {
                // Commits whatever was deleted before any exception.
                CommitChanges();
            }
            return ret;
        }

        
        /// <summary>
        /// The device ids (Source LocURI) of the given Item node and of the Item nodes after it.
        /// </summary>
        private static List<string> ItemIdsFrom(XmlNode node)
        {
            List<string> ids = new List<string>();
            for (; node != null; node = node.NextSibling)
            {
                if (String.Compare(node.Name, "item", true, CultureInfo.InvariantCulture) == 0)
                    ids.Add(XmlHelper.GetNodeValue("source", "locuri", node));
            }
            return ids;
        }

        /// <summary>
        /// Picks the first match that has no device mapping, so one server item is never tied to
        /// two device items. Returns false with an empty guid when nothing is free.
        /// </summary>
        private bool TryFindUnmappedMatch(object item, out string mapToGuid)
        {
            mapToGuid = "";
            object[] match;
            if (AlreadyExists(item, out match))
            {
                foreach (object i in match)
                {
                    string curGuid = GetGuid(i);
                    if (UserSession.DeviceSettings.GetDeviceGuid(curGuid).HasValue())
                    {
                        continue;
                    }
                    
                    mapToGuid = curGuid;
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Returns false without a parsed item while chunks are still arriving. The caller then
        /// sends no status for that item until its final chunk comes in.
        /// </summary>
        private bool TryGetItem(string itemData, string itemId, string type, string SMGuid, bool moreData, out object item)
        {
            item = null;
            // The store is shared by all users and devices, so the chunks are kept under the user,
            // the device and the device's item id.
            string chunkKey = MemberData.EmailAddress + "\n" + UserSession.DeviceName + "\n" + itemId;
            try
            {
                // A chunk flagged MoreData is stored, not parsed. The item is only complete once a
                // later chunk arrives without the flag.
                if (moreData)
                {
                    moreDataStore.SetMoreData(chunkKey, itemData);
                    return false;
                }
                else
                {
                    item = ParseItem(itemData, type, SMGuid);
                }
            }
            catch
            {
                // The final chunk alone failed to parse, so it is appended to the stored earlier
                // chunks and parsed again. With no stored data, the item is skipped without a
                // reply.
                try
                {
                    string storedData;
                    if (moreDataStore.TryGetMoreData(chunkKey, out storedData))
                    {
                        string combined = storedData + itemData;
                        item = ParseItem(combined, type, SMGuid);
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A per-item format or the command-level format triggers decoding. Plain b64 is checked
        /// first. Any other format passes the data through unchanged.
        /// </summary>
        private string DecryptData(string itemData, string format, string masterFormat)
        {
            if (format == "b64" || masterFormat == "b64")
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(itemData));
            }
            else if (format == "des;b64" || masterFormat == "des;b64")
            {
                
                return SyncMisc.Decrypt(itemData, UserSession.Password);
            }
            
            return itemData;
        }

        /// <summary>
        /// Static, so partial MoreData chunks are kept across requests and shared by every SyncBase
        /// instance. They are keyed by user, device and device item id.
        /// </summary>
        private static SyncMoreDataStore moreDataStore = new SyncMoreDataStore();

        public virtual string Replace(XmlNode replaceXML, ref int lastCmdID)
        {
            // A malformed cmdid throws here, before any item is read.
            int cmdid = Convert.ToInt32(XmlHelper.GetNodeValue("replace", "cmdid", replaceXML));
            List<ItemUpdateResultInfo> replies = new List<ItemUpdateResultInfo>();
            XmlNode current = replaceXML.FirstChild;

            try
            {
                string type = XmlHelper.GetNodeValue("meta", "type", replaceXML);
                string metaFormat = XmlHelper.GetNodeValue("meta", "format", replaceXML);

                foreach (XmlNode item in replaceXML.ChildNodes)
                {
                    // Read replace from synced database.
                    if (String.Compare(item.Name, "item", true, CultureInfo.InvariantCulture) == 0)
                    {
                        current = item;
                        string itemId = XmlHelper.GetNodeValue("source", "locuri", item);
                        string itemData = XmlHelper.GetNodeValue("item", "data", item);
                        string format = XmlHelper.GetNodeValue("meta", "format", item);
                        // The MoreData element marks this item as one chunk of a larger payload.
                        bool moreData = XmlHelper.CheckExists("MoreData", item);
                        string itemOldId = UserSession.DeviceSettings.GetZallaLioGuid(itemId);
                        // With no mapping for the device id, the Replace is handled like an Add
                        // for a new item.
                        bool isNew = !itemOldId.HasValue();
                        
                        // Decoding happens before any chunking, so each chunk is decoded on its
                        // own.
                        itemData = DecryptData(itemData, format, metaFormat);
                        


                        if (isNew)
                        {
                            string itemNewId = Guid.NewGuid().ToString("n");
                            object newItem;
                            if (TryGetItem(itemData, itemId, type, itemNewId, moreData, out newItem))
                            {
                                string mapToGuid;
                                int status = 201;
                                // Reuses an existing server item that no device item maps to yet.
                                // This stops a re-sent item from becoming a duplicate.
                                if (TryFindUnmappedMatch(newItem, out mapToGuid))
                                {
                                    UserSession.DeviceSettings.AddMapping(mapToGuid, itemId, SyncType());
                                }
                                else if (AddItem(newItem))
                                {
                                    UserSession.DeviceSettings.AddMapping(itemNewId, itemId, SyncType());
                                }
                                else
                                {
                                    status = 500;
                                }
                                 
                                // 201 is sent whether the item was newly added or mapped to an
                                // existing match; an item that could not be added gets 500.
                                replies.Add(new ItemUpdateResultInfo( lastCmdID++, Header.messageID, cmdid, status, "Replace", itemId));
                            }
                        }
                        else
                        {
                            object newItem;
                            if (TryGetItem(itemData, itemId, type, itemOldId, moreData, out newItem))
                            {
                                // Check to see if the item we need to replace exists in our db or not
                                // if not, then we just treat it as an add and add it into our db and form the mapping
                                if (!ItemExists(itemOldId))
                                {
                                    // The mapped server item is gone. When the server wins, the
                                    // device is told it has a conflict (419). Otherwise the item
                                    // is re-created under its old guid.
                                    if (ConflictFavorsServer())
                                    {
                                         replies.Add(new ItemUpdateResultInfo(lastCmdID++, Header.messageID, cmdid, 419, "Replace", itemId));
                                    }
                                    else
                                    {
                                        // if it's been deleted and we favor the client, we need to add it and create a mapping for it
                                        bool added = AddItem(newItem);
                                        UserSession.DeviceSettings.AddMapping(itemOldId, itemId, SyncType());
                                        replies.Add(new ItemUpdateResultInfo(lastCmdID++, Header.messageID, cmdid, added ? 208 : 500, "Replace", itemId));
                                    }
                                }
                                else
                                {
                                    bool smHasChanged = ItemHasChanged(itemOldId);
                                    int status = 200;
                                    // A conflict only exists when the server copy changed since
                                    // the last sync. The device's version is rejected with 419
                                    // only if the user's setting favours the server.
                                    if (smHasChanged && ConflictFavorsServer())
                                    {
                                        status = 419;
                                    }
                                    else
                                    {
                                        // The non-synced fields must be read from the stored item
                                        // before DeleteItem removes it.
                                        CopyNonSyncFields(itemOldId, newItem);
                                        // 208 means the client's version won a conflict with a
                                        // server change. 200 means there was no conflict, and 500
                                        // that the delete or the add failed.
                                        if (DeleteItem(itemOldId) && AddItem(newItem))
                                            status = smHasChanged ? 208 : 200;
                                        else
                                            status = 500;
                                    }
                                    replies.Add(new ItemUpdateResultInfo(lastCmdID++, Header.messageID, cmdid, status, "Replace", itemId));
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // The item that failed and those after it, never reached, are each answered 500.
                foreach (string failedId in ItemIdsFrom(current))
                    replies.Add(new ItemUpdateResultInfo(lastCmdID++, Header.messageID, cmdid, 500, "Replace", failedId));
            }
            finally
            {
                // Statuses are collected first so that a failed commit can turn every reply into
                // 500. If the replies were built inside the loop, the device would be told changes
                // succeeded even though nothing was saved.
                if (!CommitChanges())
                {
                    foreach (ItemUpdateResultInfo reply in replies)
                    {
                        reply.statusCode = 500;
                    }
                }
            }

            StringBuilder ret = new StringBuilder();
            foreach (ItemUpdateResultInfo reply in replies)
            {
                ret.Append(SyncMlXml.GetSyncCmdStatusXml(
                    reply.commandId,
                    reply.messageId, 
                    reply.commandRef,    
                    reply.statusCode,              
                    reply.commandName, 
                    reply.itemId));
            }
            return ret.ToString();
        }

        /// <summary>
        /// Every reply is written straight into the result here, and changes are not committed
        /// inside this method.
        /// </summary>
        public virtual string Replace_Old(XmlNode replaceXML, ref int lastCmdID)
        {
            string ret = "";
            int cmdid = Convert.ToInt32(XmlHelper.GetNodeValue("replace", "cmdid", replaceXML));

            try
            {
                string type = XmlHelper.GetNodeValue("meta", "type", replaceXML);
                string metaFormat = XmlHelper.GetNodeValue("meta", "format", replaceXML);

                foreach (XmlNode item in replaceXML.ChildNodes)
                {
                    // Read replace from synced database.
                    if (String.Compare(item.Name, "item", true, CultureInfo.InvariantCulture) == 0)
                    {
                        object newItem;

                        string itemId = XmlHelper.GetNodeValue("source", "locuri", item);
                        string itemData = XmlHelper.GetNodeValue("item", "data", item);
                        string format = XmlHelper.GetNodeValue("meta", "format", item);
                        if (format == "b64" || metaFormat == "b64")
                            itemData = Encoding.UTF8.GetString(Convert.FromBase64String(itemData));
                        else if (format == "des;b64" || metaFormat == "des;b64")
                            itemData = SyncMisc.Decrypt(itemData, UserSession.Password);

                        string SMGuid = UserSession.DeviceSettings.GetZallaLioGuid(itemId);
                        if (String.IsNullOrEmpty(SMGuid))
                        {
                            SMGuid = Guid.NewGuid().ToString("n");
                            newItem = ParseItem(itemData, type, SMGuid);

                            // Check to see if the same item already exists on the server, in which case
                            // we use that matching item.  This fixes a problem with duplicated items.
                            object[] match;
                            if (AlreadyExists(newItem, out match))
                            {
                                bool foundMatch = false;
                                foreach (object i in match)
                                {
                                    string mapToGuid = GetGuid(i);
                                    if (String.IsNullOrEmpty(UserSession.DeviceSettings.GetDeviceGuid(mapToGuid)))
                                    {
                                        UserSession.DeviceSettings.AddMapping(mapToGuid, itemId, SyncType());

                                        // Set a SYNC header response
                                        ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 201, "Replace", itemId);

                                        foundMatch = true;
                                        break;
                                    }
                                }
                                if (foundMatch)
                                    continue;
                            }

                            if (AddItem(newItem))
                            {
                                // Add the new mappings
                                UserSession.DeviceSettings.AddMapping(SMGuid, itemId, SyncType());

                                // Set a SYNC header response
                                ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 201, "Replace", itemId);
                            }
                            else
                            {
                                ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 500, "Replace", itemId);
                            }
                        }
                        else
                        {
                            newItem = ParseItem(itemData, type, SMGuid);

                            // Check to see if the item we need to replace exists in our db or not
                            // if not, then we just treat it as an add and add it into our db and form the mapping
                            if (!ItemExists(SMGuid))
                            {
                                if (ConflictFavorsServer())
                                {
                                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 419, "Replace", itemId);
                                }
                                else if(AddItem(newItem))
                                {
                                    // Since it doesn't exist it might have been deleted, but we favor the client, so 
                                    // we need to add it and reset this mapping
                                    UserSession.DeviceSettings.AddMapping(SMGuid, itemId, SyncType());

                                    // Set a SYNC header response
                                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 208, "Replace", itemId);
                                }
                                else
                                {
                                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 500, "Replace", itemId);
                                }
                            }
                            else if (ItemHasChanged(SMGuid))
                            {
                                if (ConflictFavorsServer())
                                {
                                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 419, "Replace", itemId);
                                }
                                else if (DeleteItem(SMGuid) && AddItem(newItem))
                                {
                                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 208, "Replace", itemId);
                                }
                                else
                                {
                                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 500, "Replace", itemId);
                                }
                            }
                            else
                            {
                                // Delete the item, and then add it again with the new data
                                if (DeleteItem(SMGuid) && AddItem(newItem))
                                {
                                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 200, "Replace", itemId);
                                }
                                else
                                {
                                    ret += SyncMlXml.GetSyncCmdStatusXml((lastCmdID++), Header.messageID, cmdid, 500, "Replace", itemId);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string sex = ex.Message;
            }

            return ret;
        }

        #region Date Parsing
        /// <summary>
        /// Gets a date from a string using the following format BASICDATE[T]BASICTIME[Z].
        /// </summary>
        /// <param name="dateText"></param>
        /// <returns></returns>
        public static DateTimeZone GetDate(string dateText)
        {
            // A value containing "T" is a date-time in the form yyyyMMddTHHmmss. A trailing Z
            // marks it UTC; without it the time is local. Any other value is a date only, and
            // dashes are removed, so yyyy-MM-dd is also accepted.
            if(dateText.Contains("T"))
            {
                if (dateText.EndsWith("Z", StringComparison.InvariantCultureIgnoreCase))
                    return new DateTimeZone(DateTime.ParseExact(dateText.Replace("T", " ").TrimEnd(new char[] { 'Z' }), "yyyyMMdd HHmmss", null), "UTC");
                else
                    return new DateTimeZone(DateTime.ParseExact(dateText.Replace("T", " "), "yyyyMMdd HHmmss", null), "LOCAL");
            }
           
            // A date-only value is always returned as local midnight.
            return new DateTimeZone(DateTime.ParseExact(dateText.Replace("-", ""), "yyyyMMdd", null), "LOCAL");
        }

        /// <summary>
        /// Rounds the date based on whether or not it's AM or PM.  Time doesn't always sync exactly.
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        public static DateTime RoundDate(DateTime original)
        {
            // Only an hour of 13 or later rounds up. 13:00 becomes the next day's midnight, while
            // 12:59 stays on the same day. This absorbs small time drifts for all-day values.
            if (original.TimeOfDay.Hours > 12)
                return original.AddDays(1).Date;
            else
                return original.Date;
        }
        
        /// <summary>
        /// Gets a string version of the date object.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string GetDate(object date)
        {
            if (date is DateTimeZone)
            {
                // The sortable "s" pattern with dashes and colons removed gives the basic form
                // yyyyMMddTHHmmss. Z is appended only for UTC values.
                return (date as DateTimeZone).Date.ToString("s").Replace("-", "").Replace(":", "") + ((date as DateTimeZone).TimeZone == "UTC" ? "Z" : "");
            }
            else if (date is DateTime)
            {
                // DateTime.MinValue means "no date" and gives an empty string, so nothing is
                // written for it.
                if ((DateTime)date == DateTime.MinValue)
                    return "";
                else
                {
                    DateTime tempDate = (DateTime)date;
                    // A plain DateTime is written as a date only. The time is dropped to midnight
                    // and always marked UTC with Z.
                    tempDate = tempDate.Date;
                    return tempDate.ToString("s").Replace("-", "").Replace(":", "") + "Z";
                }
            }
            else
                return "";
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.ActiveSync.Storage;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Base class for handling the "sync" command
    /// </summary>
    public abstract class SyncBase
    {
        private const int AbsoluteMaxWindowSize = 100;
        private const int AbsoluteMaxBytesToSend = 10000000;
        #region Members
        /// <summary>
        /// The options for the sync
        /// </summary>
        public SyncOptions Options;

        /// <summary>
        /// The collection we are syncing
        /// </summary>
        protected SyncCollection Collection;

        /// <summary>
        /// The supported elements for the sync
        /// </summary>
        protected SupportedElements Supported;

        /// <summary>
        /// The AS folder object
        /// </summary>
        protected ActiveSyncFolder Folder;

        /// <summary>
        /// The version handler handling this sync
        /// </summary>
        protected VersionHandlerBase Handler;

        /// <summary>
        /// The dictionary of items that have already been mapped
        /// </summary>
        protected Dictionary<string, SyncMetaItem> MappedItems;
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Gets a list of item infos that should be synced to the device
        /// </summary>
        /// <returns></returns>
        protected abstract Dictionary<string, SyncMetaItem> GetSMSyncItems();

        /// <summary>
        /// Returns the application data representation of the given message that can be embedded in the sync response
        /// </summary>
        /// <param name="element">The item element</param>
        /// <param name="isUpdate">True if this element is being updated on the device, otherwise false</param>
        /// <param name="isFetch">True if this element is being fetched by device reciepient</param>
        /// <returns></returns>
        public abstract SyncApplicationData GetApplicationData(SyncMetaItem item, bool isUpdate, bool isFetch);

        /// <summary>
        /// Deletes the given item from the source
        /// </summary>
        /// <param name="serverId">The server id of the item to delete</param>
        /// <returns>The status of the delete</returns>
        protected abstract SyncStatus DeleteItem(string serverId);

        /// <summary>
        /// Adds the item to the source
        /// </summary>
        /// <param name="command">The command to perform</param>
        /// <returns>The status of the add</returns>
        protected abstract SyncStatus AddItem(SyncChange command);

        /// <summary>
        /// Updates the item in the source
        /// </summary>
        /// <param name="command">The command to perform</param>
        /// <returns>The status of the update</returns>
        protected abstract SyncStatus UpdateItem(SyncChange command);

        /// <summary>
        /// Saves the changes made to the sources
        /// </summary>
        protected abstract void SaveItems();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes an instance of the <see cref="SyncBase" /> class
        /// </summary>
        /// <param name="folder">The folder being synced</param>
        public SyncBase(ActiveSyncFolder folder)
        {
            Folder = folder;
        }
        #endregion

        #region Properties
        /// <summary>
        /// A value indicating if changes should be sent to the device
        /// </summary>
        private bool GetChanges
        {
            get
            {
                if (Collection.GetChanges.HasValue)
                    return Collection.GetChanges.Value;
                
                if (Handler.GetVersion() == ProtocolVersion.Version12_1)
                    return true;

                return Collection.SyncKey != "0";
            }
        }
        #endregion
		
        #region Methods
        /// <summary>
        /// Gets the raw content bytes for the given item
        /// </summary>
        /// <param name="serverId">The server id of the item to get the content for</param>
        /// <returns>The raw MIME content bytes</returns>
        public virtual byte[] GetItemBytes(string serverId)
        {
            // By default we will return an empty byte array, if the source has the raw bytes of the message they can return them here
            return new byte[0];
        }

        /// <summary>
        /// Gets the item to be returned to the device from the fetch request
        /// </summary>
        /// <param name="command">The command for the fetch request</param>
        /// <param name="status">The status of the fetch</param>
        /// <returns>The application data of the item</returns>
        protected virtual SyncApplicationData FetchItem(SyncChange command, out SyncStatus status)
        {
            try
            {
                SyncApplicationData newApplicationData = null;
                if (MappedItems.ContainsKey(command.ServerId) == false)
                {
                    status = SyncStatus.ObjectNotFound;
                    return null;
                }

                SyncMetaItem info = MappedItems[command.ServerId];

                newApplicationData = GetApplicationData(info, false, true);
                status = SyncStatus.Success;

                return newApplicationData;
            }
            catch
            {
                status = SyncStatus.ObjectNotFound;
                return null;
            }
        }
        
        /// <summary>
        /// Returns the truncation size for the given truncation type
        /// </summary>
        /// <param name="tsize">The truncation type</param>
        /// <returns>The truncation size</returns>
        protected static int GetTruncationSize(TruncationSize tsize)
        {
            int size = Int32.MaxValue;
            switch (tsize)
            {
                case TruncationSize.UnTruncated:
                    size = Int32.MaxValue;
                    break;
                case TruncationSize.ALL:
                    size = 0; // Headers only truncation not supported
                    break;
                case TruncationSize.TwentyKB:
                    size = 20480;
                    break;
                case TruncationSize.FiftyKB:
                    size = 51200;
                    break;
                case TruncationSize.TenKB:
                    size = 10240;
                    break;
                case TruncationSize.FiveKB:
                    size = 5120;
                    break;
                case TruncationSize.FourKB:
                    size = 4096;
                    break;
                case TruncationSize.HundredKB:
                    size = 102400;
                    break;
                case TruncationSize.SevenKB:
                    size = 7168;
                    break;
                default:
                    break;
            }

            return size;
        }

        /// <summary>
        /// Gets the list of server ids for items that have been soft deleted
        /// This function also removed those soft deleted items from the source dictionary
        /// </summary>
        /// <param name="smSyncItems">The dictionary of items from the storage query</param>
        /// <param name="mappedItems">The dictionary of items that already exist</param>
        /// <returns>The list of items soft deleted</returns>
        protected virtual Dictionary<string, SyncMetaItem> FilterAndGetSoftDeletedItems(ref Dictionary<string, SyncMetaItem> smSyncItems, Dictionary<string, SyncMetaItem> mappedItems)
        {
            return new Dictionary<string, SyncMetaItem>();
        }
		
        /// <summary>
        /// Returns the items that are new and should be sent to the device
        /// </summary>
        /// <param name="smSyncItems">The items from storage returned in the info query</param>
        /// <param name="mappedItems">The items that have already been sent to the device</param>
        /// <returns>The items that are new</returns>
        protected virtual List<SyncMetaItem> GetAddedItems(Dictionary<string, SyncMetaItem> smSyncItems, Dictionary<string, SyncMetaItem> mappedItems)
        {
            List<SyncMetaItem> addedItems = new List<SyncMetaItem>(smSyncItems.Values);
            SyncMetaItem currItem;
            foreach (SyncMetaItem mItem in mappedItems.Values)
            {
                if (smSyncItems.ContainsKey(mItem.itemGuid))
                {
                    currItem = smSyncItems[mItem.itemGuid];
                    addedItems.Remove(currItem);
                }
            }

            // Make sure the new items have new server ids
            foreach (SyncMetaItem item in addedItems)
            {
                if(item.serverId.IsNullOrEmpty())
                    item.serverId = Guid.NewGuid().ToString("n");
            }
            
            return addedItems;
        }

        /// <summary>
        /// Returns the items that have been updated since the last sync
        /// </summary>
        /// <param name="smSyncItems">The items from storage returned in the info query</param>
        /// <param name="mappedItems">The items that have already been sent to the device</param>
        /// <returns>The items that have been updated</returns>
        protected virtual Dictionary<string, SyncMetaItem> GetUpdatedItems(Dictionary<string, SyncMetaItem> smSyncItems, Dictionary<string, SyncMetaItem> mappedItems)
        {
            Dictionary<string, SyncMetaItem> updatedItems = new Dictionary<string, SyncMetaItem>();
            SyncMetaItem currItem;
            
            // Find updated messages by comparing the last update time
            foreach (SyncMetaItem mItem in mappedItems.Values)
            {
                if (smSyncItems.ContainsKey(mItem.itemGuid))
                {
                    currItem = smSyncItems[mItem.itemGuid];
                    if (currItem.lastUpdateUtc != mItem.lastUpdateUtc)
                    {
                        currItem.serverId = mItem.serverId;
                        updatedItems[currItem.serverId] = currItem;
                    }
                }
            }

            return updatedItems;
        }

        /// <summary>
        /// Returns the items that should be deleted form the device
        /// </summary>
        /// <param name="smSyncItems">The items from storage returned in the info query</param>
        /// <param name="mappedItems">The items that have already been sent to the device</param>
        /// <param name="softDeletedItems">The items that were previously soft-deleted</param>
        /// <returns>The items that should be deleted form the device</returns>
        protected virtual Dictionary<string, SyncMetaItem> GetDeletedItems(Dictionary<string, SyncMetaItem> smSyncItems, Dictionary<string, SyncMetaItem> mappedItems, Dictionary<string, SyncMetaItem> softDeletedItems)
        {
            Dictionary<string, SyncMetaItem> deletedItems = new Dictionary<string, SyncMetaItem>(mappedItems);

            Dictionary<string, SyncMetaItem> byGuid = new Dictionary<string, SyncMetaItem>();
            foreach (SyncMetaItem item in mappedItems.Values)
            {
                byGuid[item.itemGuid] = item;
            }

            SyncMetaItem mItem;
            // Find deleted messages
            foreach (SyncMetaItem info in smSyncItems.Values)
            {
                if (byGuid.ContainsKey(info.itemGuid))
                {
                    mItem = byGuid[info.itemGuid];

                    // Make sure this wasn't just a soft delete
                    if (softDeletedItems.ContainsKey(mItem.serverId) == false)
                        deletedItems.Remove(mItem.serverId);
                }
            }

            return deletedItems;
        }

        /// <summary>
        /// Gets the total number of messages that will be returned during a sync based on the current state
        /// </summary>
        /// <returns></returns>
        public virtual int GetItemEstimate()
        {
            if (Folder.SyncKey == null || Folder.SyncKey.EqualsInvariant(Collection.SyncKey) == false)
            {
                Folder.SyncKey = Collection.SyncKey = "0";
                Collection.Status = SyncStatus.InvalidSyncKey;
                Collection.Commands.Clear();
                Collection.Responses.Clear();
                return 0;
            }

            // Get all the information about the repository
            Dictionary<string, SyncMetaItem> smSyncItems = GetSMSyncItems();

            // Find messages that were already soft-deleted, fix any that that should currently be soft-deleted
            Dictionary<string, SyncMetaItem> softDeletedItems = FilterAndGetSoftDeletedItems(ref smSyncItems, MappedItems);
            
            // Find new messages
            List<SyncMetaItem> addedItems = GetAddedItems(smSyncItems, MappedItems);

            // Find updated messages
            Dictionary<string, SyncMetaItem> updatedItems = GetUpdatedItems(smSyncItems, MappedItems);

            // Find deleted messages
            Dictionary<string, SyncMetaItem> deletedItems = GetDeletedItems(smSyncItems, MappedItems, softDeletedItems);

            return addedItems.Count + updatedItems.Count + deletedItems.Count + softDeletedItems.Count;
        }

        /// <summary>
        /// Determines if this source has changed since the last sync request
        /// </summary>
        /// <returns>True or false if data has changed in the source</returns>
        public virtual bool HasChanged()
        {
            // Get all the information about the repository
            Dictionary<string, SyncMetaItem> smSyncItems = GetSMSyncItems();

            // Find messages that were already soft-deleted, fix any that that should currently be soft-deleted
            Dictionary<string, SyncMetaItem> softDeletedItems = FilterAndGetSoftDeletedItems(ref smSyncItems, MappedItems);

            // Soft-deleted items found
            if (softDeletedItems.Count > 0)
                return true;

            // Find new messages
            List<SyncMetaItem> addedItems = GetAddedItems(smSyncItems, MappedItems);

            // New messages found
            if (addedItems.Count > 0)
                return true;

            // Find updated messages
            Dictionary<string, SyncMetaItem> updatedItems = GetUpdatedItems(smSyncItems, MappedItems);

            // Updated messages found
            if (updatedItems.Count > 0)
                return true;

            // Find deleted messages
            Dictionary<string, SyncMetaItem> deletedItems = GetDeletedItems(smSyncItems, MappedItems, softDeletedItems);

            // Deleted meessages found
            if (deletedItems.Count > 0)
                return true;

            return false;
        }
		
        /// <summary>
        /// Performs the sync
        /// </summary>
        /// <param name="allowedChanges">The number of allowed changes</param>
        /// <param name="requiresImmediateResponse">IsOut:  True or false if this sync requires an immediate response rather than the global accumulating counters</param>
        /// <param name="saveLastSyncRequest">Ref: True if the last sync request should be saved, False if not</param>
        /// <returns>The number of changes that were performed</returns>
        public virtual int PerformSync(int allowedChanges, out bool requiresImmediateResponse, ref bool saveLastSyncRequest)
        {
            int changesMade = 0;
            requiresImmediateResponse = false;

            // First sync
            if (Collection.SyncKey == "0")
            {
                Collection.IsInitialSync = true;

                // Make sure we haven't sent any items to the device
                Handler.Device.MappedSyncItems[Collection.CollectionId].Clear();

                Folder.SyncKey = Collection.SyncKey = Guid.NewGuid().ToString("n");
                Collection.Commands.Clear();
                Collection.Status = SyncStatus.Success;
                requiresImmediateResponse = true;
                saveLastSyncRequest = false;
                return 0;
            }

            // Sync key is wrong, the device is terminally confused
            if (Folder.SyncKey == null || Folder.SyncKey.EqualsInvariant(Collection.SyncKey) == false)
            {
                Folder.SyncKey = Collection.SyncKey = "0";
                Collection.Status = SyncStatus.InvalidSyncKey;
                Collection.Commands.Clear();
                Collection.Responses.Clear();
                requiresImmediateResponse = true;
                saveLastSyncRequest = false;
                return 0;
            }

            // Get all the information about the repository
            Dictionary<string, SyncMetaItem> smSyncItems = GetSMSyncItems();

            // Find messages that were already soft-deleted, fix any that that should currently be soft-deleted
            Dictionary<string, SyncMetaItem> softDeletedItems = FilterAndGetSoftDeletedItems(ref smSyncItems, MappedItems);

            // Find new messages
            List<SyncMetaItem> addedItems = GetAddedItems(smSyncItems, MappedItems);

            // Find updated messages
            Dictionary<string, SyncMetaItem> updatedItems = GetUpdatedItems(smSyncItems, MappedItems);

            // Find deleted messages
            Dictionary<string, SyncMetaItem> deletedItems = GetDeletedItems(smSyncItems, MappedItems, softDeletedItems);
            
            // Process the commands coming from the device
            ProcessCommands(ref addedItems, ref updatedItems, ref deletedItems, ref saveLastSyncRequest);
			
            if (GetChanges) // Process the changes that we will be sending 
            {
                // Process the application changes
                changesMade = ProcessChanges(allowedChanges, ref addedItems, ref updatedItems, ref deletedItems, ref softDeletedItems);

                // Generate a new synckey if there have been changes
                if (changesMade > 0)
                    Folder.SyncKey = Collection.SyncKey = Guid.NewGuid().ToString("n");
            }

            // Update the mapped items list with the new items
            Handler.Device.MappedSyncItems[Collection.CollectionId] = new List<SyncMetaItem>(MappedItems.Values);
            Collection.Status = SyncStatus.Success;
            return changesMade;
        }

        /// <summary>
        /// Processes the device commands - applying them to the data stores
        /// </summary>
        /// <param name="addedItems">The items from storage that have been added since the last request and the device didn't already have</param>
        /// <param name="updatedItems">The items from storage that have been updated since the last request</param>
        /// <param name="deletedItems">The items from storage that have been deleted since the last request</param>
        /// <param name="saveLastSyncRequest">Out: True if the last sync request should be saved, False if not</param>
        private void ProcessCommands(ref List<SyncMetaItem> addedItems, ref Dictionary<string, SyncMetaItem> updatedItems, ref Dictionary<string, SyncMetaItem> deletedItems, ref bool saveLastSyncRequest)
        {
            SyncChangeType type;
            SyncStatus status;
            bool itemUpdated;
            bool shouldRemove;

            bool shouldSaveItems = false;
            foreach (SyncChange command in Collection.Commands)
            {
                if (command.ServerId.IsNullOrEmpty())
                    command.ServerId = command.ClientId;

                if (command.ServerId.IsNullOrEmpty() == false)
                {
                    switch (command.Type)
                    {
                        case SyncChangeType.Delete:
                            // Check for conflicts
                            itemUpdated = updatedItems.ContainsKey(command.ServerId);
                            if (itemUpdated)
                            {
                                // Don't want to delete it, it's been updated since last sync
                                if (Collection.Options.Conflict && (this is SyncEmail == false))
                                {
                                    command.Status = SyncStatus.Conflict;
                                    Collection.Responses.Add(new SyncChangeResponse()
                                    {
                                        ServerId = command.ServerId,
                                        Status = command.Status,
                                        Type = SyncChangeType.Delete
                                    });
                                    continue; // DO NOT save or remove this item
                                }
                                else // Remove the item from the list because they deleted it from the device, so we don't want to add it back
                                    updatedItems.Remove(command.ServerId);
                            }

                            command.Status = DeleteItem(command.ServerId);
                            shouldSaveItems = true;
                            Collection.Responses.Add(new SyncChangeResponse()
                                {
                                    ServerId = command.ServerId,
                                    Status = command.Status,
                                    Type = SyncChangeType.Delete
                                });

                            // Don't want to save last sync request after the delete - it will alread get removed by process changes
                            // Set false even if the command doesn't succeed for some reason because this should have retained that state already
                            saveLastSyncRequest = false; 
                            break;
                        case SyncChangeType.Add:
                            command.Status = AddItem(command);
                            shouldSaveItems = true;
                            Collection.Responses.Add(new SyncChangeResponse()
                                {
                                    ServerId = command.ServerId,
                                    Status = command.Status,
                                    Type = SyncChangeType.Add,
                                    ClientId = command.ClientId
                                });

                            // Don't want to save last sync request after the add - we want to still send it again for other clients
                            // Set false even if the command doesn't succeed for some reason because this should have retained that state already
                            saveLastSyncRequest = false;
                            break;
                        case SyncChangeType.Fetch:
                            status = SyncStatus.Success;
                            SyncApplicationData newApplicationData = FetchItem(command, out status);
                            if (newApplicationData == null)
                            {
                                Collection.Responses.Add(new SyncChangeResponse()
                                    {
                                        ServerId = command.ServerId,
                                        Status = status,
                                        Type = SyncChangeType.Fetch
                                    });
                            }
                            else
                            {
                                Collection.Responses.Add(new SyncChangeResponse()
                                    {
                                        ServerId = command.ServerId,
                                        Status = status,
                                        Type = SyncChangeType.Fetch,
                                        ApplicationData = newApplicationData
                                    });
                            }
                            break;
                        case SyncChangeType.Change:
                            // Check for conflicts
                            itemUpdated = updatedItems.ContainsKey(command.ServerId);
                            shouldRemove = deletedItems.ContainsKey(command.ServerId);
                            if (shouldRemove || itemUpdated)
                            {
                                if (Collection.Options.Conflict && (this is SyncEmail == false))
                                {
                                    command.Status = SyncStatus.Conflict;
                                    Collection.Responses.Add(new SyncChangeResponse()
                                    {
                                        ServerId = command.ServerId,
                                        Status = command.Status,
                                        Type = SyncChangeType.Change
                                    });

                                    // Don't want to save last sync request after the change - we want to send the conflict response again
                                    // Set false even if the command doesn't succeed for some reason because this should have retained that state already
                                    saveLastSyncRequest = false; 
                                    continue; // DO NOT save or remove this item
                                }
                                else
                                {
                                    // The user chose to ignore the change and send their stuff, so we may as well remove the items from the remote changes
                                    if (shouldRemove)
                                        deletedItems.Remove(command.ServerId);
                                    if (itemUpdated)
                                        updatedItems.Remove(command.ServerId);
                                }
                            }

                            command.Status = UpdateItem(command);
                            shouldSaveItems = true;
                            Collection.Responses.Add(new SyncChangeResponse()
                                {
                                    ServerId = command.ServerId,
                                    Status = command.Status,
                                    Type = SyncChangeType.Change
                                });
                            
                            // Don't want to save last sync request after the change - we want to send the changes again
                            // Set false even if the command doesn't succeed for some reason because this should have retained that state already
                            saveLastSyncRequest = false; 
                            break;
                    }
                }
            }

            Collection.Commands.Clear();
            if(shouldSaveItems)
                SaveItems();
        }

        /// <summary>
        /// Applies the changes from the server to the application data (truncated to fit minimums)
        /// </summary>
        /// <param name="globalAllowedChanges">The global allowed changes left for this device</param>
        /// <param name="addedItems">The new items found from the info query</param>
        /// <param name="updatedItems">The updated items found from the info query</param>
        /// <param name="deletedItems">The items found that have been deleted from the info query</param>
        /// <param name="softDeletedItems">The items that have been soft deleted and need to be deleted from the device</param>
        /// <returns>The total modified items</returns>
        private int ProcessChanges(int globalAllowedChanges, ref List<SyncMetaItem> addedItems, ref Dictionary<string, SyncMetaItem> updatedItems, ref Dictionary<string, SyncMetaItem> deletedItems, ref Dictionary<string, SyncMetaItem> softDeletedItems)
        {
            int actualLimit = Math.Min(globalAllowedChanges, Collection.WindowSize);

            // Max window size, even if the device says it wants more
            actualLimit = Math.Min(AbsoluteMaxWindowSize, actualLimit);

            // Total body size of added and changed item (before encoding)
            long totalBodySize = 0;

            int changeCount = 0;

            if (actualLimit == 0)
                return 0;

            if (addedItems.Count + updatedItems.Count + deletedItems.Count + softDeletedItems.Count > actualLimit)
                Collection.MoreAvailable = true;

            int totalMessages = softDeletedItems.Count;
            int currMessages = 0;
            // Add soft deleted message commands
            foreach (SyncMetaItem item in softDeletedItems.Values)
            {
                // Soft-Delete message
                Collection.Commands.Add(new SyncChange()
                {
                    Type = SyncChangeType.SoftDelete,
                    ServerId = item.serverId,
                    Status = SyncStatus.Success
                });
                changeCount++;
                currMessages++;
                MappedItems.Remove(item.serverId);

                if (changeCount >= actualLimit)
                {
                    if (totalMessages > currMessages)
                        Collection.MoreAvailable = true;

                    return changeCount;
                }
            }

            totalMessages = addedItems.Count;
            currMessages = 0;
            // Add new messages
            foreach (SyncMetaItem item in addedItems)
            {
                try
                {
                    SyncApplicationData newApplicationData = GetApplicationData(item, false, false); // Get application data

                    if (newApplicationData == null)
                        continue;

                    // Add new message
                    Collection.Commands.Add(new SyncChange()
                    {
                        Type = SyncChangeType.Add,
                        ServerId = item.serverId,
                        Status = SyncStatus.Success,
                        ApplicationData = newApplicationData
                    });
                    MappedItems[item.serverId] = new SyncMetaItem()
                    {
                        collectionId = Collection.CollectionId,
                        itemGuid = item.itemGuid,
                        lastUpdateUtc = item.lastUpdateUtc,
                        serverId = item.serverId,
                    };
                    changeCount++;
                    currMessages++;

                    if (newApplicationData.Body != null && newApplicationData.Body.Data != null)
                        totalBodySize += newApplicationData.Body.Data.Length;

                    if (changeCount >= actualLimit || totalBodySize > AbsoluteMaxBytesToSend)
                    {
                        if (totalMessages > currMessages)
                            Collection.MoreAvailable = true;

                        return changeCount;
                    }
                }
                catch { } // Any error, just continue and try to add remaining mail
            }

            totalMessages = updatedItems.Count;
            currMessages = 0;
            // Update changed messages (flags)
            foreach (SyncMetaItem item in updatedItems.Values)
            {
                SyncApplicationData newApplicationData = GetApplicationData(item, true, false); // Get application update data
                if (newApplicationData != null)
                {
                    // Add change update
                    Collection.Commands.Add(new SyncChange()
                    {
                        Type = SyncChangeType.Change,
                        ServerId = item.serverId,
                        Status = SyncStatus.Success,
                        ApplicationData = newApplicationData
                    });

                    MappedItems[item.serverId].lastUpdateUtc = item.lastUpdateUtc;
                    changeCount++;
                    currMessages++;

                    if (newApplicationData.Body != null && newApplicationData.Body.Data != null)
                        totalBodySize += newApplicationData.Body.Data.Length;

                    if (changeCount >= actualLimit || totalBodySize > AbsoluteMaxBytesToSend)
                    {
                        if (totalMessages > currMessages)
                            Collection.MoreAvailable = true;

                        return changeCount;
                    }
                }
            }

            totalMessages = deletedItems.Count;
            currMessages = 0;
            // Add deleted messages
            foreach (SyncMetaItem item in deletedItems.Values)
            {
                // Delete message from device
                Collection.Commands.Add(new SyncChange()
                {
                    Type = SyncChangeType.Delete,
                    ServerId = item.serverId,
                    Status = SyncStatus.Success
                });
                changeCount++;
                currMessages++;
                MappedItems.Remove(item.serverId);

                if (changeCount >= actualLimit)
                {
                    if (totalMessages > currMessages)
                        Collection.MoreAvailable = true;

                    return changeCount;
                }
            }

            return changeCount;
        }

        #endregion

        #region SyncFactory
        /// <summary>
        /// Checks to see if a key is supported
        /// </summary>
        /// <param name="key">The key to check</param>
        /// <returns>True or false depending on if that key is supported for this type of sync</returns>
        protected static bool IsSupported(string key)
        {
            // We support all keys since we don't manipulate any data based on this 
            return true;
        }

        /// <summary>
        /// Generates an object of the proper type based on the given collection
        /// </summary>
        /// <param name="collection">The collection to generate a type for</param>
        /// <param name="handler">The version handler that requested the sync</param>
        /// <returns>A sync object</returns>
        public static SyncBase SyncFactory(SyncCollection collection, VersionHandlerBase handler)
        {
            SyncBase syncer = GenerateType(collection.CollectionId, handler.Device);
            if (syncer == null)
                return null;

            // Save the options in the device if they were specified, set the current options for this sync
            if (collection.SpecifiedOptions || handler.Device.Options.ContainsKey(collection.CollectionId) == false)
                handler.Device.Options[collection.CollectionId] = collection.Options;
            syncer.Options = handler.Device.Options[collection.CollectionId];

            if (collection.SpecifiedSupported)
                handler.Device.Supported[collection.CollectionId] = new SupportedElements() { supportedKeys = collection.Supported.supportedKeys };
            if (handler.Device.Supported.ContainsKey(collection.CollectionId))
                syncer.Supported = handler.Device.Supported[collection.CollectionId];
            else
                syncer.Supported = null;

            if (!handler.Device.MappedSyncItems.ContainsKey(collection.CollectionId))
                handler.Device.MappedSyncItems[collection.CollectionId] = new List<SyncMetaItem>();
            syncer.MappedItems = new Dictionary<string, SyncMetaItem>();
            foreach (SyncMetaItem item in handler.Device.MappedSyncItems[collection.CollectionId])
            {
                syncer.MappedItems[item.serverId] = item;
            }

            syncer.Handler = handler;
            syncer.Collection = collection;

            return syncer;
        }
        
        /// <summary>
        /// Initializes the syncer properties, such as the folder...
        /// </summary>
        /// <param name="collectionId">The current collection id</param>
        /// <param name="device">The device we are syncing as</param>
        /// <returns>The common sync object</returns>
        private static SyncBase GenerateType(string collectionId, ActiveSyncDevice device)
        {
            SyncBase retVal;

            foreach (ActiveSyncFolder folder in device.Folders)
            {
                if (folder.ServerId.EqualsInvariant(collectionId))
                {
                    switch (folder.Type)
                    {
                        case FolderType.UserCreatedMailCalendar:
                        case FolderType.UserCalendar:
                            retVal = new SyncCalendar(folder);
                            break;
                        case FolderType.UserCreatedMailContacts:
                        case FolderType.UserContact:
                            retVal = new SyncContact(folder);
                            break;
                        case FolderType.UserCreatedMailTasks:
                        case FolderType.UserTasks:
                            retVal = new SyncTasks(folder);
                            break;
                        case FolderType.UserMailDrafts:
                        case FolderType.UserMailInbox:
                        case FolderType.UserMailSent:
                        case FolderType.UserMailDelete:
                        case FolderType.UserCreatedMail:
                            retVal = new SyncEmail(folder);
                            break;
                        // These should not happen
                        case FolderType.Notes:
                        case FolderType.UserNotes:
                            continue;
                        default:
                            retVal = null;
                            break;
                    }
                    return retVal;
                }
            }

            return null;
        }
        #endregion
    }
}

/*
 * Implements the ActiveSync Ping command, which tells a device whether any of its watched folders
 * has changed. FromXml resolves each requested folder id against the device's folders, falling
 * back to a mirror device that shares the same device path, and reads the heartbeat interval.
 * Execute reuses the device's saved folder list when the request names none, saves the ids and
 * interval back to the device, and asks a SyncBase for each folder whether it has changed. If it
 * finds changes it answers at once; otherwise it sets IsAsync and the answer comes later through
 * ExecuteAsyncResponse.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using EvbeDex.ZallaLio;
using EvbeDex.ActiveSync;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config;
using EvbeDex.ActiveSync.Storage;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace EvbeDex.ActiveSync
{
    public class Ping : CommandBase
    {
        /// <summary>
        /// The folders being watched. Once changes are found, this list is replaced by just the
        /// changed folders that ToXml reports.
        /// </summary>
        public List<ActiveSyncFolder> Folders = new List<ActiveSyncFolder>();
        /// <summary>
        /// Used when the request gives no HeartbeatInterval. FromXml also resets the interval to
        /// 300 when a folder lookup fails.
        /// </summary>
        public int HeartbeatInterval = 300;

        /// <summary>
        /// Starting status. ExecuteAsyncResponse sets it again when a wait ends without a changed
        /// folder.
        /// </summary>
        public PingStatus Status = PingStatus.HeartbeatExpired;


        public override void Execute()
        {
            // FromXml sets ManagerError when a requested folder could not be resolved. In that
            // case nothing is checked and the status is returned as it is.
            if (Status == PingStatus.ManagerError)
            {
                return;
            }

           

            // A request without folders reuses the ids saved by an earlier Ping. Each saved id is
            // matched against the device's current folders, and ids with no current folder are
            // dropped.
            if (Folders.Count == 0 && Handler.Device.PingedFolderIds.Count > 0)
            {
                foreach (string id in Handler.Device.PingedFolderIds)
                {
                    foreach (ActiveSyncFolder fld in Handler.Device.Folders)
                    {
                        if (fld.ServerId.EqualsInvariant(id))
                            Folders.Add(fld);
                    }
                }
            }
            // no folders in request and none saved, req is invalid
            if (Folders.Count == 0)
            {
                Status = PingStatus.NoFolders;
                return;
            }

            // Saving the ids and the interval on the device is what lets a later Ping leave out
            // its folder list.
            List<string> fids = new List<string>();
            foreach (ActiveSyncFolder fld in Folders)
                fids.Add(fld.ServerId);
            Handler.Device.PingedFolderIds = fids;
            Handler.Device.HeartbeatInterval = HeartbeatInterval;

            List<ActiveSyncFolder> changedFolders = new List<ActiveSyncFolder>();

            foreach (ActiveSyncFolder fld in Folders)
            {
                // A collection holding the folder's id and stored SyncKey lets SyncFactory choose
                // the sync handler for that folder.
                SyncCollection sc = new SyncCollection();
                sc.CollectionId = fld.ServerId;
                sc.SyncKey = fld.SyncKey;

                SyncBase sync = SyncBase.SyncFactory(sc, Handler);
                // If no sync handler is found for a folder, the collection id is logged and the
                // whole Ping ends with ManagerError. Folders already found to have changed are not
                // reported.
                if (sync == null)
                {
                    RemoteWrapper.AddActiveSyncLog(Handler.User, Handler.User.EmailAddress, Handler.Context.GetHashCode().ToString(), string.Format("Collection not found {0}", sc.CollectionId) + "\r\n\r\n", 1000);
                    Status = PingStatus.ManagerError;
                    return;
                }
                else if (sync.HasChanged())
                    changedFolders.Add(fld);
            }
            // Changes found here are answered immediately, listing only the changed folders. If
            // there are none, IsAsync marks the command as waiting, and the result arrives through
            // ExecuteAsyncResponse.
            if (changedFolders.Count > 0)
            {
                Folders = changedFolders;
                Status = PingStatus.ChangesOccurred;
            }
            else
                IsAsync = true;
        }

        /// <summary>
        /// Completes a waiting Ping. A response with no folder means the heartbeat ran out, and a
        /// response with a folder reports that single folder as changed.
        /// </summary>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {

            Folders.Clear();
            if (pr.Folder == null)
            {
                Status = PingStatus.HeartbeatExpired;
            }
            else
            {
                Status = PingStatus.ChangesOccurred;
                Folders.Add(pr.Folder);
            }
        }

        /// <summary>
        /// Searches every device under the current device's DevicePath for a folder with this
        /// ServerId. The first match makes the current device a mirror of that device: it takes
        /// over that device's folders, mapped items and options, and stores its DeviceId in
        /// MirrorID. With no match, the device is marked as not a mirror and false is returned.
        /// </summary>
        public static bool SearchForPingMirror(string folderID, ActiveSyncDevice currentDevice)
        {
            ActiveSyncDevice[] allDevices = ActiveSyncDevice.GetAllDevices(currentDevice.DevicePath);
            foreach (ActiveSyncDevice device in allDevices)
            {
                foreach (ActiveSyncFolder folder in device.Folders)
                {
                    if (folder.ServerId == folderID)
                    {
                        currentDevice.isPingMirror = PingMirrorDevice.True;
                        currentDevice.MirrorID = device.DeviceId;
                        currentDevice.Folders = device.Folders;
                        currentDevice.MappedSyncItems = device.MappedSyncItems;
                        currentDevice.Options = device.Options;
                        return true;
                    }
                }
            }
            currentDevice.isPingMirror = PingMirrorDevice.False;
            return false;
        }

        public static Ping FromXml(XmlTextReader reader, string elementName, VersionHandlerBase handler)
        {
            Ping ping = new Ping();

            string curElName = string.Empty;

            // A device already marked as a mirror reloads its folders, items and options from the
            // mirrored device before the requested ids are matched.
            if (handler.Device.isPingMirror == PingMirrorDevice.True)
            {
                ActiveSyncDevice newDevice = new ActiveSyncDevice(handler.Device.DevicePath, handler.Device.MirrorID, false);
                handler.Device.Folders = newDevice.Folders;
                handler.Device.MappedSyncItems = newDevice.MappedSyncItems;
                handler.Device.Options = newDevice.Options;
            }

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
                        case ("folder"):
                            // LoadFolder consumes the reader through the closing Folder tag and
                            // returns the Id text, or an empty string if no Id was given.
                            string id = LoadFolder(reader);
                            bool match = false;
                            foreach (ActiveSyncFolder f in handler.Device.Folders)
                            {
                                if (f.ServerId.EqualsInvariant(id))
                                {
                                    ping.Folders.Add(f);
                                    match = true;
                                    break;
                                }
                            }
                            // An unknown id triggers a mirror search. If a mirror holds the
                            // folder, the newly copied folder list is searched again and parsing
                            // continues with the next element.
                            if (!match)
                            {
                                if (SearchForPingMirror(id, handler.Device))
                                {
                                    match = false;
                                    foreach (ActiveSyncFolder f in handler.Device.Folders)
                                    {
                                        if (f.ServerId.EqualsInvariant(id))
                                        {
                                            ping.Folders.Add(f);
                                            match = true;
                                            break;
                                        }
                                    }
                                    if (match)
                                    continue;
                                }

                                // The folder is still unresolved. The folders gathered so far are
                                // dropped, the interval is reset and ManagerError is set, and
                                // parsing stops so that Execute returns that status unchanged.
                                ping.Folders = new List<ActiveSyncFolder>();
                                ping.HeartbeatInterval = 300;
                                ping.Status = PingStatus.ManagerError;
                                return ping;
                            }
                            break;
                        default:
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (curElName.ToLowerInvariant())
                    {
                        case ("heartbeatinterval"):
                            // The interval text must be an integer, since int.Parse here is
                            // outside any try block and throws otherwise.
                            ping.HeartbeatInterval = int.Parse(reader.Value);
                            break;
                        default:
                            break;
                    }
                }
            }

            return ping;
        }

        /// <summary>
        /// Returns the text of the Id child. Other children are read past, and any error while
        /// handling a value is swallowed.
        /// </summary>
        private static string LoadFolder(XmlTextReader reader)
        {
            string curElName = string.Empty;
            string id = "";

            while (reader.Read())
            {
                // check for end element and break out before the next read
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("folder"))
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
                            case ("id"):
                                id = reader.Value;
                                break;
                            case ("class"):
                                string val = reader.Value;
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

            return id;
        }

        /// <summary>
        /// The Folders element appears only when at least one folder is listed. For example, a
        /// HeartbeatExpired reply from ExecuteAsyncResponse carries only the status.
        /// </summary>
        public override void ToXml(XmlTextWriter writer)
        {
            // <Ping>
            writer.WriteStartElement("Ping", "Ping");
            // <Status>
            writer.WriteElementString("Status", "Ping", ((int)Status).ToString());
            if (Folders.Count > 0)
            {
                // <Folders>
                writer.WriteStartElement("Folders", "Ping");
                foreach (ActiveSyncFolder fld in Folders)
                {
                    // <Folder>
                    writer.WriteElementString("Folder", "Ping", fld.ServerId);
                }
                writer.WriteEndElement(); // </Folders>
            }
            writer.WriteEndElement(); // </Ping>
        }
    }
}

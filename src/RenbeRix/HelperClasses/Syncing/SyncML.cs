using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// The server side of one SyncML (OMA DS 1.1/1.2) message: reads the device's SyncHdr and
    /// SyncBody, answers every command with its Status, runs the sync alerts, the device's
    /// Add/Replace/Delete, the Map of new items and the device information (Put, Get, Results),
    /// and builds the answering message with the server's own changes. State that spans the
    /// messages of a session (login, device, alerts, commands still to send) lives in the
    /// SyncSession.
    /// </summary>
    public class SyncML
    {
        private const string DevInfType = "application/vnd.syncml-devinf+";

        private readonly XmlDocument request;
        private readonly SyncSession userSession;
        private readonly bool isWbXml;
        private xmlHeader header = new xmlHeader();
        private XmlDocument response = new XmlDocument();
        private UserData memberData;
        private int lastCommand = 1;
        private int lastMessageID;
        private bool closeConnection;
        private int responseLength;

        public SyncML(XmlDocument request, SyncSession userSession, bool isWbXml)
        {
            this.request = request;
            this.userSession = userSession;
            this.isWbXml = isWbXml;
            // A session that logged in on an earlier message keeps its user.
            if (userSession.MemberInfo != null && userSession.MemberInfo != UserData.Empty)
                memberData = userSession.MemberInfo;
            response.LoadXml("<SyncML><SyncHdr></SyncHdr><SyncBody></SyncBody></SyncML>");
        }

        #region Properties
        public SyncSession UserSession
        {
            get { return userSession; }
        }

        public xmlHeader Header
        {
            get { return header; }
        }

        /// <summary>
        /// The logged-in user; null until a login of this session succeeded. Setting it also sets
        /// the session's user.
        /// </summary>
        public UserData MemberData
        {
            get { return memberData; }
            set
            {
                memberData = value;
                userSession.MemberInfo = value ?? UserData.Empty;
            }
        }

        /// <summary>
        /// The answering message.
        /// </summary>
        public XmlDocument Response
        {
            get { return response; }
        }

        /// <summary>
        /// The id of the device's message; the answer carries it as its MsgID and in every MsgRef.
        /// </summary>
        public int MessageID
        {
            get { return header.messageID; }
        }

        /// <summary>
        /// The id of the session's previous message (0 on the first).
        /// </summary>
        public int LastMessageID
        {
            get { return lastMessageID; }
        }

        /// <summary>
        /// The next command id of the answer.
        /// </summary>
        public int LastCommand
        {
            get { return lastCommand; }
            set { lastCommand = value; }
        }

        /// <summary>
        /// True when the session ends with this answer (login refused, or the device's last package
        /// answered with nothing left to send).
        /// </summary>
        public bool CloseConnection
        {
            get { return closeConnection; }
        }
        #endregion

        #region Header
        /// <summary>
        /// Reads the SyncHdr and starts the answer's header (addresses swapped, RespURI naming this
        /// session). False when the document is not a SyncML message.
        /// </summary>
        public bool ProcessHeader(XmlDocument doc)
        {
            XmlNode root = doc.DocumentElement;
            if (root == null || !root.LocalName.EqualsInvariant("SyncML"))
                return false;
            XmlNode hdr = Child(root, "SyncHdr");
            if (hdr == null)
                return false;

            header = xmlHeader.Parse(hdr);
            lastMessageID = userSession.LastMessageID;
            userSession.LastMessageID = header.messageID;
            if (string.IsNullOrEmpty(userSession.DeviceName))
                userSession.DeviceName = header.sourceLocURI;

            StringBuilder sb = new StringBuilder();
            // The WBXML writer takes elements without a namespace as its first code page (SyncML).
            string ns = isWbXml ? "" : (root.NamespaceURI.HasValue() ? root.NamespaceURI : "SYNCML:SYNCML1.1");
            sb.Append(ns.HasValue() ? "<SyncML xmlns='" + Esc(ns) + "'>" : "<SyncML>");
            sb.Append("<SyncHdr>");
            sb.Append("<VerDTD>" + Esc(header.verDTD.HasValue() ? header.verDTD : "1.1") + "</VerDTD>");
            sb.Append("<VerProto>" + Esc(header.verProto.HasValue() ? header.verProto : "SyncML/1.1") + "</VerProto>");
            sb.Append("<SessionID>" + Esc(header.sessionID) + "</SessionID>");
            sb.Append("<MsgID>" + header.messageID + "</MsgID>");
            sb.Append("<Target><LocURI>" + Esc(header.sourceLocURI) + "</LocURI></Target>");
            sb.Append("<Source><LocURI>" + Esc(header.targetLocURI) + "</LocURI></Source>");
            string respUri = GetRespURI();
            if (respUri.HasValue())
                sb.Append("<RespURI>" + Esc(respUri) + "</RespURI>");
            sb.Append("</SyncHdr><SyncBody></SyncBody></SyncML>");
            response.LoadXml(sb.ToString());
            responseLength = response.OuterXml.Length;
            return true;
        }

        /// <summary>
        /// The address the device sends its next message to: this page with the session's id, so
        /// the next message finds this session.
        /// </summary>
        private string GetRespURI()
        {
            HttpContext context = HttpContext.Current;
            if (context == null || userSession.SessionID.IsNullOrEmpty())
                return "";
            return context.Request.Url.GetLeftPart(UriPartial.Path) + "?sessionID=" + Uri.EscapeDataString(userSession.SessionID);
        }
        #endregion

        #region Commands
        public void AddToResponse(string parentNode, string xmlToAdd)
        {
            if (string.IsNullOrEmpty(xmlToAdd))
                return;
            XmlHelper.AddChildNodeS(parentNode, xmlToAdd, ref response);
            responseLength += xmlToAdd.Length;
        }

        /// <summary>
        /// Answers the device's commands in order and returns the answering message.
        /// </summary>
        public string ProcessCommands()
        {
            if (!userSession.Authenticated)
            {
                if (!HasHeaderStatus())
                    AddToResponse("SyncBody", SyncMlXml.GetFailedAuth(lastCommand++, MessageID, 0, "SyncHdr", 407, "", Esc(header.targetLocURI), Esc(header.sourceLocURI), header.credFormat, header.credType));
                AddToResponse("SyncBody", "<Final/>");
                closeConnection = true;
                return response.OuterXml;
            }

            if (!HasHeaderStatus())
                AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, 0, "SyncHdr", 200, "", Esc(header.targetLocURI), Esc(header.sourceLocURI)));

            bool final = false;
            bool hadAlert = false;
            bool hadSyncWork = false;
            XmlNode body = request.DocumentElement == null ? null : Child(request.DocumentElement, "SyncBody");
            if (body != null)
            {
                foreach (XmlNode cmd in body.ChildNodes)
                {
                    if (cmd.NodeType != XmlNodeType.Element)
                        continue;
                    switch (cmd.LocalName.ToLowerInvariant())
                    {
                        case "status":
                            // The device's answers to the server's commands need no answer.
                            break;
                        case "alert":
                            if (ProcessAlert(cmd))
                            {
                                hadAlert = true;
                                hadSyncWork = true;
                            }
                            break;
                        case "put":
                        case "results":
                            ProcessDevInf(cmd);
                            hadSyncWork = true;
                            break;
                        case "get":
                            ProcessGet(cmd);
                            hadSyncWork = true;
                            break;
                        case "sync":
                            ProcessSync(cmd);
                            hadSyncWork = true;
                            break;
                        case "map":
                            ProcessMap(cmd);
                            break;
                        case "final":
                            final = true;
                            break;
                        default:
                            AddToResponse("SyncBody", SyncMlXml.GetNotSupportedStatusXml(lastCommand++, MessageID, CmdId(cmd), cmd.LocalName));
                            break;
                    }
                }
            }

            // The device's information tells which formats it takes; ask for it once.
            if (hadAlert && userSession.DeviceSettings != null && !userSession.DeviceSettings.HaveDevInfo)
                AddToResponse("SyncBody", SyncMlXml.GetDeviceInfo(lastCommand++, DevInfName, isWbXml));

            // The server's changes follow the device's whole package.
            if (final)
                QueueServerChanges();
            bool hadPending = userSession.pendingSyncItems.Count > 0;
            SendPending();

            if (userSession.pendingSyncItems.Count > 0)
            {
                // More to send: no Final, the device asks for the next message (Alert 222).
            }
            else if (final || hadPending)
            {
                // The device's package is complete, or the server's package just ended.
                AddToResponse("SyncBody", "<Final/>");
                closeConnection = final && !hadSyncWork && !hadPending;
            }
            else
            {
                // The device's package goes on: ask for its next message.
                AddToResponse("SyncBody", string.Format("<Alert><CmdID>{0}</CmdID><Data>{1}</Data><Item><Target><LocURI>{2}</LocURI></Target><Source><LocURI>{3}</LocURI></Source></Item></Alert>",
                    lastCommand++, Alert.NextMessage, Esc(header.sourceLocURI), Esc(header.targetLocURI)));
            }
            return response.OuterXml;
        }

        /// <summary>
        /// Answers an Alert. A sync alert (200-205) checks the device's last anchor against the one
        /// stored at the end of the previous sync (a mismatch, or a full sync the device was set
        /// to, turns it into a slow sync or refresh, status 508), keeps the alert in the session
        /// and alerts back with the server's anchors. True for sync alerts.
        /// </summary>
        private bool ProcessAlert(XmlNode cmd)
        {
            int cmdId = CmdId(cmd);
            int code;
            int.TryParse(ChildText(cmd, "Data"), out code);

            if (code == Alert.NextMessage || code == 223)
            {
                AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Alert", 200, "", Esc(header.targetLocURI), Esc(header.sourceLocURI)));
                return false;
            }

            bool any = false;
            bool forceFull = userSession.DeviceSettings != null && userSession.DeviceSettings.NextSyncFull;
            foreach (XmlNode item in Children(cmd, "Item"))
            {
                string target = ChildText(Child(item, "Target"), "LocURI");
                string source = ChildText(Child(item, "Source"), "LocURI");
                XmlNode anchor = Child(Child(item, "Meta"), "Anchor");
                string last = ChildText(anchor, "Last");
                string next = ChildText(anchor, "Next");

                if (code < Alert.TwoWay || code > Alert.RefreshFromServer)
                {
                    AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Alert", 406, "", Esc(target), Esc(source)));
                    continue;
                }

                SyncBase store = SyncBase.ClassFactory(target, this, request, source);
                if (store == null)
                {
                    AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Alert", 404, "", Esc(target), Esc(source)));
                    continue;
                }

                Alert al = new Alert();
                al.code = code;
                al.targetURI = target;
                al.sourceURI = source;
                al.lastAnchor = last;
                al.nextAnchor = next;

                string stored = GetStoredAnchor(store.SyncType());
                int status = 200;
                bool incremental = code == Alert.TwoWay || code == Alert.OneWayFromClient || code == Alert.OneWayFromServer;
                if (incremental && (forceFull || stored != last))
                {
                    status = 508;
                    al.code = code == Alert.TwoWay ? Alert.SlowSync : (code == Alert.OneWayFromClient ? Alert.RefreshFromClient : Alert.RefreshFromServer);
                }
                userSession.AddAlert(al);
                any = true;

                AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Alert", status, Esc(next), Esc(target), Esc(source)));
                AddToResponse("SyncBody", SyncMlXml.GetItemAlertXml(lastCommand++, al.code, Esc(source), Esc(target), Esc(stored.HasValue() ? stored : "0"), Esc(next)));
            }
            if (any && forceFull)
                userSession.DeviceSettings.NextSyncFull = false;
            return any;
        }

        /// <summary>
        /// Applies the device's Add, Replace and Delete commands of one Sync to the store its
        /// Target names.
        /// </summary>
        private void ProcessSync(XmlNode cmd)
        {
            int cmdId = CmdId(cmd);
            string target = ChildText(Child(cmd, "Target"), "LocURI");
            string source = ChildText(Child(cmd, "Source"), "LocURI");

            Alert al = userSession.GetAlert(target);
            SyncBase store = al == null ? null : SyncBase.ClassFactory(target, this, request, source);
            if (store == null)
            {
                // No sync was alerted for this store (or it is unknown): the device has to start over.
                AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Sync", al == null ? 508 : 404, "", Esc(target), Esc(source)));
                return;
            }
            al.syncReceived = true;
            AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Sync", 200, "", Esc(target), Esc(source)));

            foreach (XmlNode child in cmd.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                switch (child.LocalName.ToLowerInvariant())
                {
                    case "add":
                        AddToResponse("SyncBody", store.Add(child, ref lastCommand));
                        break;
                    case "replace":
                        AddToResponse("SyncBody", store.Replace(child, ref lastCommand));
                        break;
                    case "delete":
                        AddToResponse("SyncBody", store.Delete(child, ref lastCommand));
                        break;
                    case "cmdid":
                    case "noresp":
                    case "cred":
                    case "target":
                    case "source":
                    case "meta":
                    case "numberofchanges":
                        break;
                    default:
                        AddToResponse("SyncBody", SyncMlXml.GetNotSupportedStatusXml(lastCommand++, MessageID, CmdId(child), child.LocalName));
                        break;
                }
            }
        }

        /// <summary>
        /// For each store the device synced in this session, once: the server's changes since the
        /// last sync (all items on a slow sync or refresh) go to the pending commands, and the
        /// device's next anchor is kept for the next sync's check.
        /// </summary>
        private void QueueServerChanges()
        {
            foreach (Alert al in userSession.GetAlerts())
            {
                if (!al.syncReceived || al.serverChangesQueued)
                    continue;
                SyncBase store = SyncBase.ClassFactory(al.targetURI, this, request, al.sourceURI);
                if (store == null)
                    continue;
                al.serverChangesQueued = true;
                if (al.ServerSends)
                {
                    // In a server Sync the Target is the device's store and the Source the server's.
                    List<SyncItem> items = store.GetSyncItems(al.IsSlowSync, al.code == Alert.RefreshFromServer, ref lastCommand, al.sourceURI, al.targetURI);
                    if (items.Count > 0)
                        userSession.pendingSyncItems.AddRange(items);
                    else
                        AddToResponse("SyncBody", string.Format("<Sync><CmdID>{0}</CmdID><Target><LocURI>{1}</LocURI></Target><Source><LocURI>{2}</LocURI></Source><NumberOfChanges>0</NumberOfChanges></Sync>", lastCommand++, Esc(al.sourceURI), Esc(al.targetURI)));
                }
                SetStoredAnchor(store.SyncType(), al.nextAnchor);
            }
        }

        /// <summary>
        /// Sends pending server commands in Sync commands, one per store, as many as the device's
        /// MaxMsgSize allows (at least one per message); the rest wait for the next message.
        /// </summary>
        private void SendPending()
        {
            List<SyncItem> pending = userSession.pendingSyncItems;
            int limit = header.maxMsgSize > 0 ? header.maxMsgSize - 512 : int.MaxValue;
            bool sentAny = false;
            while (pending.Count > 0)
            {
                SyncItem first = pending[0];
                StringBuilder sync = new StringBuilder();
                int syncCmdId = lastCommand++;
                sync.AppendFormat("<Sync><CmdID>{0}</CmdID><Target><LocURI>{1}</LocURI></Target><Source><LocURI>{2}</LocURI></Source>", syncCmdId, Esc(first.targetURI), Esc(first.sourceURI));
                if (!first.countSent)
                {
                    int changes;
                    if (userSession.NumberOfChanges.TryGetValue(first.targetURI, out changes))
                        sync.AppendFormat("<NumberOfChanges>{0}</NumberOfChanges>", changes);
                }
                int length = responseLength + sync.Length + "</Sync>".Length;
                int taken = 0;
                while (taken < pending.Count && pending[taken].targetURI == first.targetURI && pending[taken].sourceURI == first.sourceURI)
                {
                    // Commands made for an earlier message get ids of this one.
                    string xml = CmdIdPattern.Replace(pending[taken].xml, "<CmdID>" + lastCommand + "</CmdID>", 1);
                    if (sentAny && length + xml.Length > limit)
                        break;
                    lastCommand++;
                    sync.Append(xml);
                    length += xml.Length;
                    taken++;
                    sentAny = true;
                }
                if (taken == 0)
                {
                    lastCommand--;
                    break;
                }
                sync.Append("</Sync>");
                pending.RemoveRange(0, taken);
                // The rest of this store's commands (if any) follow in a later Sync without a count.
                foreach (SyncItem rest in pending)
                    if (rest.targetURI == first.targetURI)
                        rest.countSent = true;
                AddToResponse("SyncBody", sync.ToString());
                if (pending.Count > 0 && pending[0].targetURI == first.targetURI)
                    break;
            }
        }

        private static readonly Regex CmdIdPattern = new Regex("<CmdID>\\d*</CmdID>");

        /// <summary>
        /// Keeps the server's item ids the device gives its new items (MapItem Target: server id,
        /// Source: the device's id).
        /// </summary>
        private void ProcessMap(XmlNode cmd)
        {
            int cmdId = CmdId(cmd);
            string target = ChildText(Child(cmd, "Target"), "LocURI");
            string source = ChildText(Child(cmd, "Source"), "LocURI");
            SyncBase store = SyncBase.ClassFactory(target, this, request, source);
            if (store == null)
            {
                AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Map", 404, "", Esc(target), Esc(source)));
                return;
            }
            foreach (XmlNode mapItem in Children(cmd, "MapItem"))
            {
                string serverId = ChildText(Child(mapItem, "Target"), "LocURI");
                string deviceId = ChildText(Child(mapItem, "Source"), "LocURI");
                if (serverId.HasValue() && deviceId.HasValue())
                    userSession.DeviceSettings.AddMapping(serverId, deviceId, store.SyncType());
            }
            AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Map", 200, "", Esc(target), Esc(source)));
        }

        /// <summary>
        /// Reads the device's information (a Put, or the Results of the server's Get): its type,
        /// name and, per store, the formats it prefers to receive (the server's Tx) and to send
        /// (the server's Rx).
        /// </summary>
        private void ProcessDevInf(XmlNode cmd)
        {
            int cmdId = CmdId(cmd);
            XmlNode item = Child(cmd, "Item");
            string source = ChildText(Child(item, "Source"), "LocURI");
            XmlNode devInf = FindDescendant(cmd, "DevInf");
            if (devInf == null)
            {
                // Some devices send the information as text inside Data.
                string text = ChildText(item, "Data");
                if (text.HasValue())
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(text);
                        devInf = FindDescendant(doc, "DevInf");
                    }
                    catch (XmlException)
                    {
                    }
                }
            }

            int status = 200;
            if (devInf == null || userSession.DeviceSettings == null)
                status = devInf == null ? 412 : 500;
            else
            {
                SyncMLDevice device = userSession.DeviceSettings;
                string devTyp = ChildText(devInf, "DevTyp");
                if (devTyp.HasValue())
                    device.Type = devTyp;
                string name = (ChildText(devInf, "Man") + " " + ChildText(devInf, "Mod")).Trim();
                if (name.HasValue())
                    device.Name = name;
                foreach (XmlNode store in Children(devInf, "DataStore"))
                {
                    string sourceRef = ChildText(store, "SourceRef");
                    if (sourceRef.IsNullOrEmpty())
                        continue;
                    SyncMLDevice.TransmissionPrefrences prefs = new SyncMLDevice.TransmissionPrefrences();
                    prefs.Tx = ChildText(Child(store, "Rx-Pref"), "CTType");
                    prefs.Rx = ChildText(Child(store, "Tx-Pref"), "CTType");
                    device.ClientStoreTransmissionMap[sourceRef] = prefs;
                }
                device.HaveDevInfo = true;
            }

            if (cmd.LocalName.EqualsInvariant("Put"))
                AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Put", status, "", "", Esc(source)));
            else
                AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Results", status, "", "", Esc(source)));
        }

        /// <summary>
        /// Answers a Get of the server's device information with its Results; other Gets are not found.
        /// </summary>
        private void ProcessGet(XmlNode cmd)
        {
            int cmdId = CmdId(cmd);
            string target = ChildText(Child(Child(cmd, "Item"), "Target"), "LocURI");
            if (!target.ContainsInvariant("devinf"))
            {
                AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Get", 404, "", Esc(target), ""));
                return;
            }
            AddToResponse("SyncBody", SyncMlXml.GetStatusXml(lastCommand++, MessageID, cmdId, "Get", 200, "", Esc(target), ""));

            string dataTag = isWbXml ? "DataWBXML" : "Data";
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<Results><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef>", lastCommand++, MessageID, cmdId);
            sb.AppendFormat("<Meta><Type xmlns='syncml:metinf'>{0}</Type></Meta>", DevInfType + (isWbXml ? "wbxml" : "xml"));
            sb.AppendFormat("<Item><Source><LocURI>{0}</LocURI></Source><{1}>", Esc(target), dataTag);
            sb.Append(GetServerDevInf());
            sb.AppendFormat("</{0}></Item></Results>", dataTag);
            AddToResponse("SyncBody", sb.ToString());
        }

        /// <summary>
        /// The server's device information: its stores and the formats each one reads and writes.
        /// </summary>
        private string GetServerDevInf()
        {
            bool v12 = header.verDTD == "1.2";
            StringBuilder sb = new StringBuilder();
            sb.Append("<DevInf xmlns='syncml:devinf'>");
            sb.AppendFormat("<VerDTD>{0}</VerDTD>", v12 ? "1.2" : "1.1");
            sb.Append("<Man>EvbeDex</Man><Mod>RenbeRix</Mod><OEM>EvbeDex</OEM>");
            string version = typeof(SyncML).Assembly.GetName().Version.ToString();
            sb.AppendFormat("<FwV>{0}</FwV><SwV>{0}</SwV><HwV>{0}</HwV>", version);
            sb.AppendFormat("<DevID>{0}</DevID>", Esc(header.targetLocURI));
            sb.Append("<DevTyp>server</DevTyp><UTC/><SupportLargeObjs/><SupportNumberOfChanges/>");
            AppendDataStore(sb, "card", "text/x-vcard", "2.1", new[] { "text/vcard", "3.0", "text/x-s4j-sifc", "1.0" });
            AppendDataStore(sb, "cal", "text/x-vcalendar", "1.0", new[] { "text/calendar", "2.0", "text/x-s4j-sife", "1.0" });
            AppendDataStore(sb, "task", "text/x-vcalendar", "1.0", new[] { "text/calendar", "2.0", "text/x-s4j-sift", "1.0" });
            AppendDataStore(sb, "note", "text/plain", "1.0", new[] { "text/x-s4j-sifn", "1.0" });
            sb.Append("</DevInf>");
            return sb.ToString();
        }

        private static void AppendDataStore(StringBuilder sb, string sourceRef, string prefType, string prefVersion, string[] others)
        {
            sb.AppendFormat("<DataStore><SourceRef>{0}</SourceRef>", sourceRef);
            sb.AppendFormat("<Rx-Pref><CTType>{0}</CTType><VerCT>{1}</VerCT></Rx-Pref>", prefType, prefVersion);
            for (int i = 0; i < others.Length; i += 2)
                sb.AppendFormat("<Rx><CTType>{0}</CTType><VerCT>{1}</VerCT></Rx>", others[i], others[i + 1]);
            sb.AppendFormat("<Tx-Pref><CTType>{0}</CTType><VerCT>{1}</VerCT></Tx-Pref>", prefType, prefVersion);
            for (int i = 0; i < others.Length; i += 2)
                sb.AppendFormat("<Tx><CTType>{0}</CTType><VerCT>{1}</VerCT></Tx>", others[i], others[i + 1]);
            sb.Append("<SyncCap>");
            for (int syncType = 1; syncType <= 7; syncType++)
                sb.AppendFormat("<SyncType>{0}</SyncType>", syncType);
            sb.Append("</SyncCap></DataStore>");
        }
        #endregion

        #region Helpers
        private string DevInfName
        {
            get { return header.verDTD == "1.2" ? "devinf12" : "devinf11"; }
        }

        private bool HasHeaderStatus()
        {
            foreach (XmlNode cmd in response.GetElementsByTagName("Cmd"))
            {
                if (cmd.InnerText == "SyncHdr")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The anchor the device gave as its next one when the store last synced.
        /// </summary>
        private string GetStoredAnchor(GuidType type)
        {
            SyncMLDevice device = userSession.DeviceSettings;
            if (device == null)
                return "";
            switch (type)
            {
                case GuidType.contacts: return device.ContactSyncAnchor ?? "";
                case GuidType.task: return device.TaskSyncAnchor ?? "";
                case GuidType.note: return device.NoteSyncAnchor ?? "";
                case GuidType.calendar: return device.CalSyncAnchor ?? "";
            }
            return "";
        }

        private void SetStoredAnchor(GuidType type, string anchor)
        {
            SyncMLDevice device = userSession.DeviceSettings;
            if (device == null)
                return;
            switch (type)
            {
                case GuidType.contacts: device.ContactSyncAnchor = anchor; break;
                case GuidType.task: device.TaskSyncAnchor = anchor; break;
                case GuidType.note: device.NoteSyncAnchor = anchor; break;
                case GuidType.calendar: device.CalSyncAnchor = anchor; break;
            }
        }

        private static int CmdId(XmlNode cmd)
        {
            int id;
            int.TryParse(ChildText(cmd, "CmdID"), NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
            return id;
        }

        private static string Esc(string text)
        {
            return SecurityElement.Escape(text ?? "");
        }

        /// <summary>
        /// The first child element of that name (case and namespace aside); null when there is none.
        /// </summary>
        public static XmlNode Child(XmlNode parent, string name)
        {
            if (parent == null)
                return null;
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.LocalName.EqualsInvariant(name))
                    return child;
            }
            return null;
        }

        /// <summary>
        /// The trimmed text of the first child element of that name; "" when there is none.
        /// </summary>
        public static string ChildText(XmlNode parent, string name)
        {
            XmlNode child = Child(parent, name);
            return child == null ? "" : child.InnerText.Trim();
        }

        private static List<XmlNode> Children(XmlNode parent, string name)
        {
            List<XmlNode> list = new List<XmlNode>();
            if (parent == null)
                return list;
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.LocalName.EqualsInvariant(name))
                    list.Add(child);
            }
            return list;
        }

        private static XmlNode FindDescendant(XmlNode parent, string name)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                if (child.LocalName.EqualsInvariant(name))
                    return child;
                XmlNode found = FindDescendant(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
        #endregion
    }
}

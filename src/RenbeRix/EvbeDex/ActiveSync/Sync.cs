/*
 * Reads an AirSync Sync request into a Sync command, runs a sync for each requested collection,
 * and writes the AirSync Sync response. FromXml moves one shared XmlTextReader through a chain of
 * nested loaders. Each loader reads until its own end element and then returns control to its
 * caller. For a partial request, FromXml also merges in the collections saved on Handler.Device.
 * Execute hands each collection to the SyncBase chosen by SyncFactory, adds up the changes and
 * records window size, wait and collections on the device; when nothing changed and a wait
 * remains, it marks itself asynchronous so ExecuteAsyncResponse can rerun the sync later. ToXml
 * then writes the result, using the public static WriteApplicationData and WriteRecurrence helpers
 * for item bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using System.ComponentModel;
using EvbeDex;
using System.Web.Services;
using System.Xml.Serialization;
using ZallaLio;
using System.Data.Common;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A single instance is built by FromXml, then executed, and finally written with ToXml, so the
    /// fields below carry request values into execution and execution results into the response.
    /// </summary>
    public class Sync : CommandBase
    {
        /// <summary>
        /// Stays Success unless Execute rejects a partial request; ToXml writes the collections
        /// only while this is Success.
        /// </summary>
        public SyncStatus Status = SyncStatus.Success;
        /// <summary>
        /// Comes from the Collections element or, for a partial request, from or merged with
        /// Handler.Device.LastSyncCollections; it can stay null when neither supplies it.
        /// </summary>
        public List<SyncCollection> Collections;
        /// <summary>
        /// Stays at 100 unless the request carries a WindowSize value; it is passed to every
        /// PerformSync call and saved on the device.
        /// </summary>
        public int WindowSize = 100;
        public bool Limit = false;
        /// <summary>
        /// Set by FromXml as soon as a Partial element appears, whether or not it has content.
        /// </summary>
        public bool Partial = false;
        /// <summary>
        /// Comes from Wait, or from HeartbeatInterval divided by 60; whichever of the two appears
        /// later in the request wins. Execute forces it to 0 when any collection keeps its key.
        /// </summary>
        public int Wait;

        /// <summary>
        /// Always true for Sync; Execute later copies Handler.Device.LastRequest into
        /// LastSyncCommand, so that state depends on the request being kept.
        /// </summary>
        public override bool SaveLastRequest()
        {
            return true;
        }

        /// <summary>
        /// Syncs every collection once, then saves the request settings on the device. If nothing
        /// changed and the wait is non-zero, it marks the command asynchronous instead of answering
        /// at once.
        /// </summary>
        public override void Execute()
        {
            int changes = 0;
            // A partial request depends on collections saved by an earlier Sync; with none saved,
            // the client is asked to refresh its folders. This return also happens before the loop
            // could touch a Collections list that FromXml left null.
            if (Partial && Handler.Device.LastSyncCollections == null) {
                Status = SyncStatus.FolderSyncRequired;
                return;
            }
            // Starts true and is passed by ref to every PerformSync, so any single collection can
            // clear it for the whole request.
            bool cleanSynckeys = true;
            foreach (SyncCollection collection in Collections)
            {
                // A null here means no syncer could be chosen for the collection; only that
                // collection is flagged and the rest still sync.
                SyncBase syncBase = SyncBase.SyncFactory(collection, Handler);
                if (syncBase == null) {
                    collection.Status = SyncStatus.FolderSyncRequired;
                    continue;
                }
                bool keepKey;
                // Each syncer reports its number of changes, which is summed, and whether its key
                // should be kept.
                changes += syncBase.PerformSync(WindowSize, out keepKey, ref cleanSynckeys);
                // A kept key zeroes Wait, which later makes Execute return at once instead of
                // going asynchronous. The zero is also what gets stored as LastSyncWait.
                if (keepKey)
                    Wait = 0;
            }
            // These saved values let a later partial Sync reuse this request's settings; they are
            // written even when the command goes asynchronous.
            Handler.Device.LastSyncWait = Wait;
            Handler.Device.LastSyncWindowSize = WindowSize;
            // Saved after the loop, so the saved list carries the statuses set above, such as
            // FolderSyncRequired.
            Handler.Device.LastSyncCollections = Collections.Clone();
            // The request is remembered as the last Sync command only when no collection cleared
            // the flag.
            if (cleanSynckeys)
                Handler.Device.LastSyncCommand = Handler.Device.LastRequest;

            // For example, 3 changes returns at once, and so does a kept key (Wait 0); 0 changes
            // with Wait 5 falls through.
            if (changes > 0 || Wait == 0) //Only do the async if there are no changes
                return;

            // Reached only with no changes and a non-zero wait.
            this.IsAsync = true;
        }

        /// <summary>
        /// Reruns the same sync for every collection while the command is waiting. As soon as any
        /// collection yields changes, it records state and trims the response to those collections;
        /// otherwise it stays asynchronous.
        /// </summary>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
            int changes = 0;
            bool cleanSynckeys = true;
            // Unlike Execute, a kept key does not touch Wait here, and cleanSynckeys does not
            // update LastSyncCommand.
            foreach (SyncCollection collection in Collections)
            {
                SyncBase syncBase = SyncBase.SyncFactory(collection, Handler);
                if (syncBase == null) {
                    collection.Status = SyncStatus.FolderSyncRequired;
                    continue;
                }
                bool keepKey;
                changes += syncBase.PerformSync(WindowSize, out keepKey, ref cleanSynckeys);
            }

            // Example: of collections A, B and C where only B has changes, the response lists B
            // alone while the device still records A, B and C.
            if (changes > 0)
            {
                //Adjust collections to just be the ones that have changes
                List<SyncCollection> tmp = new List<SyncCollection>();
                foreach (SyncCollection sc in Collections)
                    if (sc.HasChanges) tmp.Add(sc);
                // The clone must be taken before Collections is replaced, so a later partial Sync
                // still knows every requested collection, not just the changed ones.
                Handler.Device.LastSyncCollections = Collections.Clone();
                Collections = tmp;
                Handler.Device.LastSyncWait = Wait;
                Handler.Device.LastSyncWindowSize = WindowSize;
                return;
            }

            // Nothing changed on this pass, so the command stays asynchronous for another round.
            this.IsAsync = true;
        }

        /// <summary>
        /// Maps each requested collection to the first device folder whose ServerId equals its
        /// CollectionId, keeping request order; collections with no such folder are left out.
        /// </summary>
        public List<ActiveSyncFolder> GetFolders()
        {
            List<ActiveSyncFolder> folders = new List<ActiveSyncFolder>();
            foreach (SyncCollection sc in Collections)
                foreach (ActiveSyncFolder f in Handler.Device.Folders)
                    if (f.ServerId == sc.CollectionId)
                    {
                        folders.Add(f);
                        // Stops at the first match, so duplicate ServerIds on the device add one
                        // folder per collection, not several.
                        break;
                    }
            return folders;
        }

        /// <summary>
        /// Writes the Sync response in the AirSync namespace. A failed command writes only its
        /// Status; a successful one writes every collection with its key, id and status, and, for
        /// successful collections, the responses to client changes and the server's outgoing
        /// commands.
        /// </summary>
        public override void ToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("Sync", "AirSync");
            // A top-level Status appears only on failure; success is shown by the per-collection
            // statuses instead.
            if (Status != SyncStatus.Success)
                writer.WriteElementString("Status", "AirSync", ((int)Status).ToString());

            if (Status == SyncStatus.Success)
            {
                writer.WriteStartElement("Collections", "AirSync");
                foreach (SyncCollection collection in Collections)
                {
                    writer.WriteStartElement("Collection", "AirSync");

                    // Class is echoed only if the client sent it, since SpecifiedClass is set only
                    // while parsing a Class value.
                    if (collection.SpecifiedClass)
                        writer.WriteElementString("Class", "AirSync", collection.Class);

                    writer.WriteElementString("SyncKey", "AirSync", collection.SyncKey);
                    writer.WriteElementString("CollectionId", "AirSync", collection.CollectionId);
                    writer.WriteElementString("Status", "AirSync", ((int)collection.Status).ToString());

                    // A failed collection still gets its key, id and status, but no MoreAvailable,
                    // Responses or Commands.
                    if (collection.Status == SyncStatus.Success)
                    {
                        // MoreAvailable is written as an empty element; its presence alone carries
                        // the meaning.
                        if (collection.MoreAvailable)
                            writer.WriteElementString("MoreAvailable", "AirSync", "");

                        // The Responses wrapper is skipped when the list is empty, so no empty
                        // element is sent.
                        if (collection.Responses.Count > 0)
                        {
                            writer.WriteStartElement("Responses", "AirSync");
                            foreach (SyncChangeResponse resp in collection.Responses)
                            {
                                // The element name is the enum name itself, such as Add or Change,
                                // so renaming a SyncChangeType member changes the XML.
                                writer.WriteStartElement(resp.Type.ToString(), "AirSync");

                                // Only Add responses echo ClientId, so the client can pair its own
                                // new item with the ServerId assigned to it.
                                if (resp.Type == SyncChangeType.Add && resp.ClientId.HasValue())
                                    writer.WriteElementString("ClientId", "AirSync", resp.ClientId);

                                writer.WriteElementString("ServerId", "AirSync", resp.ServerId);
                                writer.WriteElementString("Status", "AirSync", ((int)resp.Status).ToString());

                                // Delete entries never carry ApplicationData, even if one is
                                // attached.
                                if (resp.Type != SyncChangeType.Delete && resp.ApplicationData != null)
                                    WriteApplicationData(writer, resp.ApplicationData, Handler, true);

                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }

                        // Server commands carry no ClientId and no Status, unlike the responses
                        // above.
                        if (collection.Commands.Count > 0)
                        {
                            writer.WriteStartElement("Commands", "AirSync");
                            foreach (SyncChange change in collection.Commands)
                            {
                                writer.WriteStartElement(change.Type.ToString(), "AirSync");
                                writer.WriteElementString("ServerId", "AirSync", change.ServerId);

                                if (change.Type != SyncChangeType.Delete && change.ApplicationData != null)
                                    WriteApplicationData(writer, change.ApplicationData, Handler, true);

                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();

                        }
                    }

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one item's fields in appData.PrimaryNamespace. includeTag decides whether they
        /// are wrapped in an AirSync ApplicationData element, which lets callers embed the fields
        /// inside their own element. Body and attachment output is delegated to Handler, so it can
        /// vary with the protocol version. Attachments must not be null, because its Count is read
        /// with no check.
        /// </summary>
        public static void WriteApplicationData(XmlTextWriter writer, SyncApplicationData appData, VersionHandlerBase Handler, bool includeTag)
        {
            if(includeTag)
                writer.WriteStartElement("ApplicationData", "AirSync");

            // Plain fields are written in the dictionary's enumeration order, each named by its
            // key.
            foreach (string field in appData.keyVals.Keys)
                writer.WriteElementString(field, appData.PrimaryNamespace, appData.keyVals[field]);

            if (appData.Flag != null)
            {
                writer.WriteStartElement("Flag", appData.PrimaryNamespace);
                writer.WriteElementString("FlagStatus", appData.PrimaryNamespace, ((int)appData.Flag.FlagStatus).ToString());
                writer.WriteElementString("FlagType", appData.PrimaryNamespace, appData.Flag.FlagType);
                writer.WriteEndElement();
            }

            if (appData.Recurrence != null)
                WriteRecurrence(writer, appData.Recurrence, appData.PrimaryNamespace);

            if (appData.Body != null)
                Handler.OutputBodyXml(writer, appData.Body, appData.PrimaryNamespace);

            // Blank entries are skipped one by one, so an array holding only blanks still produces
            // an empty Categories element.
            if (appData.Categories != null && appData.Categories.Length > 0)
            {
                writer.WriteStartElement("Categories", appData.PrimaryNamespace);
                foreach (string cat in appData.Categories)
                    if (!string.IsNullOrWhiteSpace(cat))
                        writer.WriteElementString("Category", appData.PrimaryNamespace, cat);
                writer.WriteEndElement();
            }

            // Attendee status and type are left out for ActiveSync 1.0; other versions get all
            // four child elements.
            if (appData.Attendees != null && appData.Attendees.Count > 0)
            {
                writer.WriteStartElement("Attendees", appData.PrimaryNamespace);
                foreach (Attendee att in appData.Attendees)
                {
                    writer.WriteStartElement("Attendee", appData.PrimaryNamespace);
                    writer.WriteElementString("Attendee_Name", appData.PrimaryNamespace, att.Name);
                    writer.WriteElementString("Attendee_Email", appData.PrimaryNamespace, att.Email);
                    if (Handler.GetVersion() != ProtocolVersion.ActiveSync_1_0)
                    {
                        writer.WriteElementString("Attendee_Status", appData.PrimaryNamespace, ((int)att.AttendeeStatus).ToString());
                        writer.WriteElementString("Attendee_Type", appData.PrimaryNamespace, ((int)att.AttendeeType).ToString());
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            if (appData.MeetingRequest != null)
            {
                writer.WriteStartElement("MeetingRequest", appData.PrimaryNamespace);

                foreach (string field in appData.MeetingRequest.keyVals.Keys)
                    writer.WriteElementString(field, appData.PrimaryNamespace, appData.MeetingRequest.keyVals[field]);

                // A meeting request's recurrence is nested as Recurrences containing Recurrence,
                // while an item's own recurrence is written directly.
                if (appData.MeetingRequest.Recurrence != null)
                {
                    writer.WriteStartElement("Recurrences", appData.PrimaryNamespace);
                    WriteRecurrence(writer, appData.MeetingRequest.Recurrence, appData.PrimaryNamespace);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            if (appData.Attachments.Count > 0) {
                Handler.OutputAttachments(writer, appData.Attachments, appData.PrimaryNamespace);
            }

            if(includeTag)
                writer.WriteEndElement();
        }

        /// <summary>
        /// Type and Interval are always written. Each other numeric part is written only when it is
        /// above zero, so 0 means absent: a recurrence with WeekOfMonth 0 emits no WeekOfMonth
        /// element. Until is written only when HasValue is true for it.
        /// </summary>
        public static void WriteRecurrence(XmlTextWriter writer, Recurrence rec, string ns)
        {
            writer.WriteStartElement("Recurrence", ns);
            writer.WriteElementString("Recurrence_Type", ns, ((int)rec.Type).ToString());
            writer.WriteElementString("Recurrence_Interval", ns, rec.Interval.ToString());
            if (rec.Occurrences > 0)
                writer.WriteElementString("Recurrence_Occurrences", ns, rec.Occurrences.ToString());
            if (rec.WeekOfMonth > 0)
                writer.WriteElementString("Recurrence_WeekOfMonth", ns, rec.WeekOfMonth.ToString());
            if (rec.DayOfWeek > 0)
                writer.WriteElementString("Recurrence_DayOfWeek", ns, rec.DayOfWeek.ToString());
            if (rec.MonthOfYear > 0)
                writer.WriteElementString("Recurrence_MonthOfYear", ns, rec.MonthOfYear.ToString());
            if (rec.Until.HasValue())
                writer.WriteElementString("Recurrence_Until", ns, rec.Until);
            if (rec.DayOfMonth > 0)
                writer.WriteElementString("Recurrence_DayOfMonth", ns, rec.DayOfMonth.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads children until the end element named elementName. Element names are matched in
        /// lower case, and the element most recently opened decides where a text value goes. For a
        /// partial request, collections from the device's last Sync are filled in afterwards. The
        /// int.Parse calls here have no try, so a non-numeric Wait, HeartbeatInterval or WindowSize
        /// throws out of this method.
        /// </summary>
        public static Sync FromXml(XmlTextReader reader, string elementName, VersionHandlerBase handler)
        {
            Sync sync = new Sync();
            // Holds the name of the last element opened; it is not reset by end elements, so a
            // text node is always credited to the most recent start tag.
            string name = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                    switch (name.ToLowerInvariant())
                    {
                        case "partial":
                            sync.Partial = true;
                            break;
                        case "collections":
                            // LoadCollections consumes the reader up to the end of Collections, so
                            // this loop resumes after it.
                            sync.Collections = LoadCollections(reader);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (name.ToLowerInvariant())
                    {
                        case "heartbeatinterval":
                            // HeartbeatInterval is in seconds and Wait is in minutes in
                            // ActiveSync. For example, 480 becomes 8, while 30 divides to 0 and is
                            // raised to 1, so a heartbeat never means no wait.
                            sync.Wait = Math.Max(int.Parse(reader.Value) / 60, 1);
                            break;
                        case "wait":
                            sync.Wait = int.Parse(reader.Value);
                            break;
                        case "windowsize":
                            sync.WindowSize = int.Parse(reader.Value);
                            break;
                    }
                }
            }

            // Example: if the last Sync had A, B and C and this partial request names only B, the
            // result is B, A, C, with B's new settings kept. With no Collections element at all,
            // the saved list is used as is.
            if (sync.Partial)
            {
                if (sync.Collections == null)
                {
                    // This may still be null when nothing was saved; Execute checks for that case
                    // before touching Collections.
                    sync.Collections = handler.Device.LastSyncCollections;
                }
                else if (handler.Device.LastSyncCollections != null)
                {
                    foreach (SyncCollection collection in handler.Device.LastSyncCollections)
                    {
                        // Matching is by CollectionId only, so a collection named in the request
                        // always takes the place of its saved copy.
                        SyncCollection c = sync.Collections.Find(item => item.CollectionId == collection.CollectionId);
                        if (c == null)
                            sync.Collections.Add(collection);
                    }
                }
            }

            return sync;
        }

        /// <summary>
        /// Builds one SyncCollection per Collection child, in document order, and ignores any other
        /// child elements.
        /// </summary>
        private static List<SyncCollection> LoadCollections(XmlTextReader reader)
        {
            List<SyncCollection> list = new List<SyncCollection>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("collections"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name.ToLowerInvariant())
                    {
                        case "collection":
                            list.Add(LoadCollection(reader));
                            break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Reads one Collection up to its end element. Nested Supported, Options and Commands are
        /// handed to their own loaders, which consume their subtrees.
        /// </summary>
        private static SyncCollection LoadCollection(XmlTextReader reader)
        {
            // Like the other loaders, it credits each text node to the last element opened.
            string name = string.Empty;

            SyncCollection collection = new SyncCollection();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("collection"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;

                    switch (name.ToLowerInvariant())
                    {
                        // An empty DeletesAsMoves or GetChanges element sets the flag from its
                        // start tag alone; a text value then overrides it, so 0 turns it back off.
                        case "deletesasmoves":
                            collection.DeletesAsMoves = true;
                            break;
                        case "getchanges":
                            collection.GetChanges = true;
                            break;
                        case "supported":
                            collection.Supported.supportedKeys = LoadSupported(reader);
                            // SpecifiedSupported and SpecifiedOptions record that the element
                            // appeared, apart from what it contained.
                            collection.SpecifiedSupported = true;
                            break;
                        case "options":
                            collection.Options = LoadOptions(reader);
                            collection.SpecifiedOptions = true;
                            break;
                        case "commands":
                            collection.Commands = LoadCommands(reader);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // Any exception from a value, such as a non-numeric WindowSize, is swallowed,
                    // so that field keeps its default and parsing goes on.
                    try
                    {
                        switch (name.ToLowerInvariant())
                        {
                            case "class":
                                collection.Class = reader.Value;
                                collection.SpecifiedClass = true;
                                break;
                            case "synckey":
                                collection.SyncKey = reader.Value;
                                break;
                            case "collectionid":
                                collection.CollectionId = reader.Value;
                                break;
                            case "windowsize":
                                collection.WindowSize = int.Parse(reader.Value);
                                break;
                            case "deletesasmoves":
                                collection.DeletesAsMoves = reader.Value == "1";
                                break;
                            case "getchanges":
                                collection.GetChanges = reader.Value == "1";
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return collection;
        }

        /// <summary>
        /// Reads the Options block into a SyncOptions. Numeric codes are cast straight to their
        /// enums, and any value that fails to parse is dropped, leaving the default.
        /// </summary>
        private static SyncOptions LoadOptions(XmlTextReader reader)
        {
            string name = string.Empty;
            SyncOptions options = new SyncOptions();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("options"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                    switch (name.ToLowerInvariant())
                    {

                        case "bodypreference":
                            BodyPreference bp = LoadBodyPreference(reader);
                            // BodyPreferences is keyed by body type, so a second preference for
                            // the same type replaces the first.
                            options.BodyPreferences[bp.Type] = bp;
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (name.ToLowerInvariant())
                        {
                            case "filtertype":
                                // The cast does not check the range, so a number with no matching
                                // enum member is still stored.
                                options.FilterType = (FilterType)int.Parse(reader.Value);
                                break;
                            case "truncation":
                                options.Truncation = (TruncationSize)int.Parse(reader.Value);
                                break;
                            case "rtftruncation":
                                options.RTFTruncation = (TruncationSize)int.Parse(reader.Value);
                                break;
                            case "mimetruncation":
                                options.MIMETruncation = (TruncationSize)int.Parse(reader.Value);
                                break;
                            case "mimesupport":
                                options.MIMESupport = (MIMESupport)int.Parse(reader.Value);
                                break;
                            case "conflict":
                                options.Conflict = reader.Value == "1";
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return options;
        }

        /// <summary>
        /// Builds a change from each Add, Delete, Change or Fetch child, in document order; the
        /// type comes from the element name, not from any content.
        /// </summary>
        private static List<SyncChange> LoadCommands(XmlTextReader reader)
        {
            string name = string.Empty;
            List<SyncChange> list = new List<SyncChange>();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("commands"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                    switch (name.ToLowerInvariant())
                    {
                        case "add":
                            list.Add(LoadCommand(reader, SyncChangeType.Add));
                            break;
                        case "delete":
                            list.Add(LoadCommand(reader, SyncChangeType.Delete));
                            break;
                        case "change":
                            list.Add(LoadCommand(reader, SyncChangeType.Change));
                            break;
                        case "fetch":
                            list.Add(LoadCommand(reader, SyncChangeType.Fetch));
                            break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Reads one command up to the end element named after its type, for example Add for
        /// SyncChangeType.Add. Along the way it picks up ServerId, ClientId and any
        /// ApplicationData.
        /// </summary>
        private static SyncChange LoadCommand(XmlTextReader reader, SyncChangeType type)
        {
            string name = string.Empty;
            SyncChange command = new SyncChange();
            command.Type = type;
            while (reader.Read())
            {
                // The closing tag is recognised by the enum name, so the element name and the
                // SyncChangeType member name must agree.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(type.ToString()))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                    switch (name.ToLowerInvariant())
                    {
                        case "applicationdata":
                            command.ApplicationData = LoadApplicationData(reader);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (name.ToLowerInvariant())
                        {
                            case "serverid":
                                command.ServerId = reader.Value;
                                break;
                            case "clientid":
                                command.ClientId = reader.Value;
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return command;
        }

        /// <summary>
        /// Reads ApplicationData into a SyncApplicationData. Body, Recurrence, Attendee and Flag go
        /// to their own loaders, and Category texts are gathered into one array. Text under any
        /// other element is stored in keyVals under that element's name, which is how
        /// WriteApplicationData later writes it back.
        /// </summary>
        private static SyncApplicationData LoadApplicationData(XmlTextReader reader)
        {
            string name = string.Empty;
            SyncApplicationData appData = new SyncApplicationData();
            // Categories are collected here and assigned once at the end, so they are not spread
            // over keyVals.
            List<string> cats = new List<string>();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("applicationdata"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                    switch (name.ToLowerInvariant())
                    {
                        case "body":
                            appData.Body = LoadBody(reader);
                            break;
                        case "recurrence":
                            appData.Recurrence = LoadRecurrence(reader);
                            break;
                        case "attendee":
                            // Each Attendee element adds one entry to the existing Attendees list,
                            // so several attendees keep their order.
                            appData.Attendees.Add(LoadAttendee(reader));
                            break;
                        case "flag":
                            appData.Flag = LoadFlag(reader);
                            break;
                    }

                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // Text directly under Categories is skipped, so only Category values reach the
                    // array; a repeated plain field keeps its last value.
                    if (name.EqualsInvariant("category"))
                        cats.Add(reader.Value);
                    else if (!name.EqualsInvariant("categories"))
                        appData.keyVals[name] = reader.Value;
                } 
            }

            // Always assigned, so an item with no categories gets an empty array rather than null.
            appData.Categories = cats.ToArray();

            return appData;
        }

        /// <summary>
        /// Reads FlagStatus and FlagType from one Flag element; a value that fails to parse is
        /// ignored.
        /// </summary>
        private static Flag LoadFlag(XmlTextReader reader)
        {
            Flag flag = new Flag();
            string name = string.Empty;
            // A self-closing Flag has no end element, so reading on would run past it into the
            // following content; the check returns the default flag instead.
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("Flag"))
                        break;

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        name = reader.Name;
                    }
                    else if (reader.NodeType == XmlNodeType.Text)
                    {
                        try
                        {
                            switch (name.ToLowerInvariant())
                            {
                                case "flagstatus":
                                    flag.FlagStatus = (Status)int.Parse(reader.Value);
                                    break;
                                case "flagtype":
                                    flag.FlagType = reader.Value;
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Reads name, email, status and type of one attendee up to the Attendee end tag; a bad
        /// number leaves that field at its default.
        /// </summary>
        private static Attendee LoadAttendee(XmlTextReader reader)
        {
            Attendee atdee = new Attendee();
            string name = string.Empty;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("Attendee"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (name.ToLowerInvariant())
                        {
                            case "attendee_name":
                                atdee.Name = reader.Value;
                                break;
                            case "attendee_email":
                                atdee.Email = reader.Value;
                                break;
                            case "attendee_status":
                                atdee.AttendeeStatus = (AttendeeStatus)int.Parse(reader.Value);
                                break;
                            case "attendee_type":
                                atdee.AttendeeType = (AttendeeType)int.Parse(reader.Value);
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return atdee;
        }

        /// <summary>
        /// Reads all recurrence parts as integers, except Until, which is kept as text; values that
        /// do not parse keep their defaults, which WriteRecurrence treats as absent.
        /// </summary>
        private static Recurrence LoadRecurrence(XmlTextReader reader)
        {
            Recurrence rec = new Recurrence();
            string name = string.Empty;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("Recurrence"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (name.ToLowerInvariant())
                        {
                            case "recurrence_type":
                                rec.Type = (RecurrenceType)int.Parse(reader.Value);
                                break;
                            case "recurrence_until":
                                rec.Until = reader.Value;
                                break;
                            case "recurrence_occurrences":
                                rec.Occurrences = int.Parse(reader.Value);
                                break;
                            case "recurrence_interval":
                                rec.Interval = int.Parse(reader.Value);
                                break;
                            case "recurrence_weekofmonth":
                                rec.WeekOfMonth = int.Parse(reader.Value);
                                break;
                            case "recurrence_dayofweek":
                                rec.DayOfWeek = int.Parse(reader.Value);
                                break;
                            case "recurrence_monthofyear":
                                rec.MonthOfYear = int.Parse(reader.Value);
                                break;
                            case "recurrence_dayofmonth":
                                rec.DayOfMonth = int.Parse(reader.Value);
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return rec;
        }

        /// <summary>
        /// Reads a Body up to its end tag into type, data, estimated size and truncation flag.
        /// </summary>
        private static SyncBody LoadBody(XmlTextReader reader)
        {
            string name = string.Empty;
            SyncBody body = new SyncBody();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("Body"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (name.ToLowerInvariant())
                        {
                            case "type":
                                body.Type = (BodyType)int.Parse(reader.Value);
                                break;
                            // name is empty only before any child element, so text placed directly
                            // inside Body is taken as its data.
                            case "":
                            case "data":
                                body.Data = reader.Value;
                                break;
                            case "estimateddatasize":
                                // Parsed as uint, so a negative size throws and is swallowed,
                                // leaving the default.
                                body.EstimatedDataSize = uint.Parse(reader.Value);
                                break;
                            case "truncated":
                                body.Truncated = reader.Value == "1";
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return body;
        }

        /// <summary>
        /// Reads one BodyPreference; AllOrNone is true only for the exact text 1.
        /// </summary>
        private static BodyPreference LoadBodyPreference(XmlTextReader reader)
        {
            string name = string.Empty;
            BodyPreference bp = new BodyPreference();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("bodypreference"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (name.ToLowerInvariant())
                        {
                            case "type":
                                bp.Type = (BodyType)int.Parse(reader.Value);
                                break;
                            case "truncationsize":
                                bp.TruncationSize = int.Parse(reader.Value);
                                break;
                            case "allornone":
                                bp.AllOrNone = reader.Value == "1";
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

        /// <summary>
        /// Returns the set of element names listed under Supported, each mapped to true. Only the
        /// names matter; contents are ignored.
        /// </summary>
        private static Dictionary<string, bool> LoadSupported(XmlTextReader reader)
        {
            string name = string.Empty;
            Dictionary<string, bool> supported = new Dictionary<string, bool>();
            // A self-closing Supported has no end tag to stop the loop, so it returns the empty
            // set at once.
            if (reader.IsEmptyElement)
                return supported;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("supported"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                    // Keys keep the element name exactly as read, so a duplicate name is stored
                    // once.
                    supported[name] = true;
                }
            }
            return supported;
        }

    }
}

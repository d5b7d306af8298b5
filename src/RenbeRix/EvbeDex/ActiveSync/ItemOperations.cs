/*
 * Serves the ItemOperations command. FromXml builds EmptyFolderContents and Fetch entries from the
 * client XML, Execute carries out each one against the user's mailbox and stores a status on it,
 * and ToXml writes the response from those same objects, so ToXml must run after Execute. A fetch
 * yields either raw bytes, from a base64 file reference naming a message part and optionally cut
 * to a byte range, or email application data, from a base64 long id or a collection and server id
 * pair. When the handler accepts multipart chunking, ToXml writes a Part number from DataParts for
 * each successful fetch in place of the inline data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using ZallaLio.Config;
using RenbeRix.HelperClasses;

// MIME SupportContains an unsigned integer that specifies which messages are returned by the server in the response, based on the type of body content included in a response.
//    0 No MIME support for Email messages. Return only text and HTML body parts of a message.
//    1 Include all MIME parts of PKCS#7 signed S/MIME Email messages.
//    2 Include all MIME PKCS#7 signed and encrypted parts of S/MIME Email message. 

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// ItemOperations class.
    /// </summary>
    public class ItemOperations : CommandBase
    {
        /// <summary>
        /// Requests to empty folders. FromXml fills this list, Execute gives each entry a status,
        /// and ToXml echoes the entries in the same order.
        /// </summary>
        public List<EmptyFolderContents> EmptyFolderContents = new List<EmptyFolderContents>();
        // Fetch
        public FetchStatus Status = FetchStatus.Success;
        /// <summary>
        /// Fetch requests in document order. After Execute, each one carries its own status and the
        /// Properties that ToXml writes.
        /// </summary>
        public List<ItemOperationFetch> Fetches = new List<ItemOperationFetch>();

        /// <summary>
        /// Parts returned from an async ItemOp call
        /// </summary>
        public int DataParts { get; set; }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public override void Execute()
        {
            // Folder emptying runs before any fetch, so every fetch in the same request runs after
            // all the clears are done.
            foreach (EmptyFolderContents efc in EmptyFolderContents)
                DoEmpty(efc);

            foreach (ItemOperationFetch fetch in Fetches)
            {
                // Only the "Mailbox" store is served. Any other store value marks the fetch as a
                // server error, and nothing else is done with it.
                if (fetch.Store.EqualsInvariant("Mailbox"))
                {
                    // A file reference selects the raw byte path. Without one, the fetch is
                    // treated as an email item lookup.
                    if (fetch.FileReference.HasValue())
                        DoFetch(fetch);
                    else
                        DoEmailFetch(fetch);
                }
                else
                {
                    fetch.Status = FetchStatus.ServerError;
                }
            }
        }

        /// <summary>
        /// Does the empty.
        /// </summary>
        /// <param name="efc">The efc.</param>
        private void DoEmpty(EmptyFolderContents efc)
        {
            // Any exception is caught here and reported as ServerError on this entry only, instead
            // of failing the whole command. One example is reading Path on a null folder when
            // ServerId is unknown.
            try
            {
                ActiveSyncFolder folder = CommonOperations.GetFolder(efc.ServerId, Handler.Device.Folders);
                if (efc.DeleteSubFolders)
                {
                    // With DeleteSubFolders, every device folder whose path starts with the
                    // target's path is cleared. This includes the target itself, so a target of
                    // \Inbox also clears \Inbox\Receipts.
                    foreach (ActiveSyncFolder f in Handler.Device.Folders)
                    {
                        // Folders of these four types are skipped, even when they sit under the
                        // target path.
                        if (f.Type != FolderType.UserCreatedMailCalendar && f.Type != FolderType.Notes && f.Type != FolderType.UserCreatedMailContacts && f.Type != FolderType.UserCreatedMailTasks)
                        {
                            // Leading and trailing backslashes are trimmed before the path is
                            // passed to ClearFolder, so \Inbox\Receipts becomes Inbox\Receipts.
                            if (f.Path.StartsWithInvariant(folder.Path))
                                RemoteWrapper.ClearFolder(Handler.User, Handler.User.EmailAddress, f.Path.Trim('\\'));
                        }
                    }
                }
                else
                {
                    RemoteWrapper.ClearFolder(Handler.User, Handler.User.EmailAddress, folder.Path.Trim('\\'));
                }

                // Success is reached only after every ClearFolder call has returned without
                // throwing.
                efc.Status = FetchStatus.Success;
            }
            catch
            {
                efc.Status = FetchStatus.ServerError;
            }
        }

        /// <summary>
        /// Does the email fetch.
        /// </summary>
        /// <param name="fetch">The fetch.</param>
        private void DoEmailFetch(ItemOperationFetch fetch)
        {
            // Properties is replaced up front, so every branch, including the error ones, leaves a
            // non-null object for ToXml.
            fetch.Properties = new FetchProperties();
            if (fetch.LongId.HasValue())
            {
                // The long id is base64 of UTF-8 text in the form collectionId*serverId. For
                // example, decoded text "5*42" gives collection 5 and server id 42.
                string longIdDecoded = Encoding.UTF8.GetString(Convert.FromBase64String(fetch.LongId));
                string[] longIdParts = longIdDecoded.Split('*');
                string colId = longIdParts[0];
                string serverId = longIdParts[1];
                ActiveSyncFolder folder = CommonOperations.GetFolder(colId, Handler.Device.Folders);

                SyncApplicationData appData = new SyncApplicationData();
                // If the request has no options, a default FetchOptions is used. Its body
                // preferences and MIME support are passed to SyncEmail as sync options.
                FetchOptions options = fetch.Options ?? new FetchOptions();
                SyncEmail.FillApplicationData(serverId, ref appData, false, true, Handler, new SyncOptions { BodyPreferences = options.BodyPreferences, MIMESupport = options.MIMESupport }, folder);
                fetch.Properties.AppData = appData;
                fetch.Class = "Email";
                // The long id is cleared and replaced by the decoded collection and server ids. As
                // a result, ToXml echoes CollectionId and ServerId and omits LongId.
                fetch.LongId = "";
                fetch.CollectionId = colId;
                fetch.ServerId = serverId;
                fetch.Status = FetchStatus.Success;
                return;
            }

            // Without a long id, both ServerId and CollectionId are needed. The item is then read
            // through a sync handler built from the folder's own server id and sync key.
            if (fetch.ServerId.HasValue() && fetch.CollectionId.HasValue())
            {
                ActiveSyncFolder folder = CommonOperations.GetFolder(fetch.CollectionId, Handler.Device.Folders);
                if (folder == null)
                {
                    fetch.Status = FetchStatus.ServerError;
                    return;
                }

                SyncCollection col = new SyncCollection { CollectionId = folder.ServerId, SyncKey = folder.SyncKey };
                SyncBase sync = SyncBase.SyncFactory(col, Handler);
                if (sync == null)
                {
                    fetch.Status = FetchStatus.ServerError;
                    return;
                }
                // The requested ServerId serves as both the item guid and the server id for the
                // lookup.
                SyncMetaItem item = new SyncMetaItem { itemGuid = fetch.ServerId, collectionId = fetch.CollectionId, serverId = fetch.ServerId };

                fetch.Class = "Email";
                fetch.Properties.AppData = sync.GetApplicationData(item, false, true);
                fetch.Status = FetchStatus.Success;
                return;
            }

            // Reached when the request has neither a long id nor a full collection and server id
            // pair.
            fetch.Status = FetchStatus.ServerError;
        }

        /// <summary>
        /// Does the fetch.
        /// </summary>
        /// <param name="fetch">The fetch.</param>
        private void DoFetch(ItemOperationFetch fetch)
        {
            byte[] bytes = GetObjectBytes(fetch);
            fetch.Properties = new FetchProperties();
            // Total is the full object size, taken before any range cut, so a ranged reply still
            // reports the whole length.
            fetch.Properties.Total = bytes.Length;
            if (fetch.Options != null && fetch.Options.Range.HasValue())
            {
                // The requested range string is echoed back exactly as given, whatever FilterRange
                // returns.
                bytes = FilterRange(bytes, fetch.Options.Range);
                fetch.Properties.Range = fetch.Options.Range;
            }
            fetch.Properties.Data = bytes;
            fetch.Status = FetchStatus.Success;
        }

        /// <summary>
        /// Filters the range.
        /// </summary>
        /// <param name="src">The SRC.</param>
        /// <param name="range">The range.</param>
        /// <returns></returns>
        private byte[] FilterRange(byte[] src, string range)
        {
            // The range is an inclusive "start-end" in bytes. For a 100-byte source, "10-19"
            // returns 10 bytes from index 10, and "90-200" clamps end to 99 and returns the last
            // 10 bytes. A start at or past the data length, a start above end, a part count other
            // than two, or unparsable numbers all return the source unchanged.
            try
            {
                string[] rParts = range.Split('-');
                if (rParts.Length == 2)
                {
                    int start = int.Parse(rParts[0]);
                    int end = int.Parse(rParts[1]);

                    if (start >= 0 && start <= end && start < src.Length)
                    {
                        end = Math.Min(end, src.Length - 1);
                        // The +1 is needed because both ends are inclusive: 10-19 covers 10 bytes.
                        byte[] bytes = new byte[(end - start) + 1];
                        Array.Copy(src, start, bytes, 0, bytes.Length);
                        return bytes;
                    }
                }
            }
            catch { }

            return src;
        }

        /// <summary>
        /// Gets the object bytes.
        /// </summary>
        /// <param name="fetch">The fetch.</param>
        /// <returns></returns>
        private byte[] GetObjectBytes(ItemOperationFetch fetch)
        {
            // A LinkId takes precedence over every other reference and yields an empty array.
            if (fetch.LinkId.HasValue())
            {
                return new byte[] { };
            }

            if (fetch.FileReference.HasValue())
            {
                // The file reference decodes as UTF-8 text of the form uid*messageUid*partNumber.
                // The second field must parse as uint and the third as int.
                string[] partParts = Encoding.UTF8.GetString(Convert.FromBase64String(fetch.FileReference)).Split('*');
                string uid = partParts[0];
                uint msgUid = uint.Parse(partParts[1]);
                int partNum = int.Parse(partParts[2]);

                // The part is read from the user's own mailbox, looked up by the decoded uid,
                // message UID and part number.
                global::ZallaLio.Config.Messages.MessagePartData part = RemoteWrapper.GetMessagePart(Handler.User, Handler.User.EmailAddress, uid, msgUid, partNum);
                return part.GetBytes();
            }

            if (fetch.ServerId.HasValue() && fetch.CollectionId.HasValue())
            {
                ActiveSyncFolder folder = CommonOperations.GetFolder(fetch.CollectionId, Handler.Device.Folders);
                if (folder == null)
                {
                    fetch.Status = FetchStatus.ServerError;
                    return new byte[] { };
                }

                // The item's bytes come from the sync handler created for the folder. The factory
                // may return null, which is handled just above this line.
                SyncCollection col = new SyncCollection { CollectionId = folder.ServerId, SyncKey = folder.SyncKey };
                SyncBase sync = SyncBase.SyncFactory(col, Handler);
                if (sync == null)
                {
                    fetch.Status = FetchStatus.ServerError;
                    return new byte[] { };
                }


                return sync.GetItemBytes(fetch.ServerId);
            }

            // With no usable reference, an empty array is returned, and DoFetch still records the
            // fetch as a success with zero bytes.
            return new byte[] { };
        }

        /// <summary>
        /// Executes the async response.
        /// </summary>
        /// <param name="pr">The pr.</param>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
            // ItemOperations is answered only through Execute and ToXml; the ping-driven async
            // path throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts to XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void ToXml(XmlTextWriter writer)
        {
            // The top-level Status comes from the Status field. No code in this class changes it
            // after construction, so it keeps its initial Success whatever the individual results
            // are.
            writer.WriteStartElement("ItemOperations", "ItemOperations");
            writer.WriteElementString("Status", "ItemOperations", ((int)Status).ToString());
            writer.WriteStartElement("Response", "ItemOperations");

            // EFC Responses
            foreach (EmptyFolderContents efc in EmptyFolderContents)
            {
                writer.WriteStartElement("EmptyFolderContents", "ItemOperations");
                writer.WriteElementString("Status", "ItemOperations", ((int)efc.Status).ToString());
                // The folder id is echoed from ServerId, which LoadEFC fills from either a
                // CollectionId or a ServerId element.
                writer.WriteElementString("CollectionId", "AirSync", efc.ServerId);
                writer.WriteEndElement();
            }

            // Fetch Responses
            DataParts = 1;
            // DataParts starts at 1 and rises by one for each successful fetch. With chunking, the
            // first successful fetch gets Part 1 and the next gets Part 2; failed fetches take no
            // number.
            foreach (ItemOperationFetch fetch in Fetches)
            {
                writer.WriteStartElement("Fetch", "ItemOperations");
                writer.WriteElementString("Status", "ItemOperations", ((int)fetch.Status).ToString());
                if (fetch.FileReference.HasValue())
                    writer.WriteElementString("FileReference", "AirSyncBase", fetch.FileReference);
                if (fetch.CollectionId.HasValue())
                    writer.WriteElementString("CollectionId", "AirSync", fetch.CollectionId);
                if (fetch.ServerId.HasValue())
                    writer.WriteElementString("ServerId", "AirSync", fetch.ServerId);
                if (fetch.Class.HasValue())
                    writer.WriteElementString("Class", "AirSync", fetch.Class);
                if (fetch.LongId.HasValue())
                    writer.WriteElementString("LongId", "Search", fetch.LongId);

                // A failed fetch gets only the echoed identifiers and a status, with no Properties
                // element.
                if (fetch.Status == FetchStatus.Success)
                {
                    writer.WriteStartElement("Properties", "ItemOperations");
                    if (fetch.Properties.AppData != null)
                    {
                        // Email data is written as properties first. Data is then set to the UTF-8
                        // bytes of the body text, or to an empty array, after OutputBodyXml has
                        // already used the current DataParts for this fetch.
                        WriteProperties(writer, fetch.Properties.AppData);

                        if (fetch.Properties.AppData.Body != null && fetch.Properties.AppData.Body.Data.HasValue())
                            fetch.Properties.Data = Encoding.UTF8.GetBytes(fetch.Properties.AppData.Body.Data);
                        else
                            fetch.Properties.Data = new byte[] { };
                    }
                    else
                    {
                        // With multipart chunking, only the part number is written here; otherwise
                        // the bytes are written inline as base64.
                        if (Handler.AcceptMultipartChunking)
                        {
                            writer.WriteElementString("Part", "ItemOperations", DataParts.ToString().ToString());
                        }
                        else
                        {
                            writer.WriteElementString("Data", "ItemOperations", Convert.ToBase64String(fetch.Properties.Data));
                        }

                        // Range and Total are written only when the request asked for a range.
                        // Total is the full size recorded by DoFetch.
                        if (fetch.Properties.Range.HasValue())
                        {
                            writer.WriteElementString("Range", "ItemOperations", fetch.Properties.Range);
                            writer.WriteElementString("Total", "ItemOperations", fetch.Properties.Total.ToString());
                        }
                    }
                    // DataParts is incremented only inside the success branch. OutputBodyXml reads
                    // it before this line runs, so both use the same number for one fetch.
                    DataParts++;
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the properties.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="appData">The app data.</param>
        public void WriteProperties(XmlTextWriter writer, SyncApplicationData appData)
        {
            // Each key/value pair becomes a simple element in the data's primary namespace,
            // written in the dictionary's enumeration order.
            foreach (string key in appData.keyVals.Keys)
            {
                writer.WriteElementString(key, appData.PrimaryNamespace, appData.keyVals[key]);
            }

            // The body follows the flat values. When chunking, OutputBodyXml relies on DataParts
            // having already been set by ToXml.
            if (appData.Body != null) OutputBodyXml(writer, appData.Body, appData.PrimaryNamespace);

            if (appData.MeetingRequest != null)
            {
                writer.WriteStartElement("MeetingRequest", appData.PrimaryNamespace);
                foreach (string key in appData.MeetingRequest.keyVals.Keys)
                {
                    writer.WriteElementString(key, appData.PrimaryNamespace, appData.MeetingRequest.keyVals[key]);
                }

                if (appData.MeetingRequest.Recurrence != null)
                {
                    // A recurrence is wrapped in a Recurrences element, and Sync.WriteRecurrence
                    // writes its contents in the same namespace.
                    writer.WriteStartElement("Recurrences", appData.PrimaryNamespace);
                    Sync.WriteRecurrence(writer, appData.MeetingRequest.Recurrence, appData.PrimaryNamespace);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
            // Attachments must be non-null at this point. Only a non-empty list is passed to the
            // handler.
            if (appData.Attachments.Count > 0)
            {
                Handler.OutputAttachments(writer, appData.Attachments, appData.PrimaryNamespace);
            }
        }

        /// <summary>
        /// Outputs the body XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="body">The body.</param>
        /// <param name="ns">The ns.</param>
        private void OutputBodyXml(XmlTextWriter writer, SyncBody body, string ns)
        {
            // A MIME native body type is written as the literal 2; every other type is written as
            // its enum number.
            if (body.NativeBodyType == BodyType.MIME)
                writer.WriteElementString("NativeBodyType", "AirSyncBase", (2).ToString());
            else
                writer.WriteElementString("NativeBodyType", "AirSyncBase", ((int)body.NativeBodyType).ToString());
            writer.WriteStartElement("Body", "AirSyncBase");
            writer.WriteElementString("Type", "AirSyncBase", ((int)body.Type).ToString());
            writer.WriteElementString("EstimatedDataSize", "AirSyncBase", body.EstimatedDataSize.ToString());

            // With chunking, the body text is replaced by a Part index equal to the current
            // DataParts, the same number ToXml assigns to this fetch.
            if (Handler.AcceptMultipartChunking)
            {
                writer.WriteElementString("Part", "ItemOperations", DataParts.ToString());
            }
            else
            {
                writer.WriteElementString("Data", "AirSyncBase", body.Data);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Froms the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="elementName">Name of the element.</param>
        /// <returns></returns>
        public static ItemOperations FromXml(XmlTextReader reader, string elementName)
        {
            // Reads forward until the end tag named elementName. Each EmptyFolderContents or Fetch
            // child goes to a loader that advances the shared reader to that child's own end tag.
            ItemOperations retItemOps = new ItemOperations();
            string txt = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    txt = reader.Name;
                    // Element names are matched after lower-casing. Other elements are passed
                    // over, and their text is not read.
                    switch (txt.ToLowerInvariant())
                    {
                        case "emptyfoldercontents":
                            retItemOps.EmptyFolderContents.Add(LoadEFC(reader));
                            break;
                        case "fetch":
                            retItemOps.Fetches.Add(LoadFetch(reader));
                            break;
                    }
                }
            }

            return retItemOps;
        }

        /// <summary>
        /// Loads the fetch.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        private static ItemOperationFetch LoadFetch(XmlTextReader reader)
        {
            string elementValue = string.Empty;
            ItemOperationFetch f = new ItemOperationFetch();

            // elementValue holds the last start tag name, and the next text node is assigned to
            // the field with that name. An empty element produces no text node, so its field stays
            // unset.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("fetch"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                    switch (elementValue.ToLowerInvariant())
                    {
                        case "options":
                            // Options has child elements, so its own loader parses it before this
                            // loop continues.
                            f.Options = LoadOptions(reader);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // Exceptions here are swallowed: the field keeps its prior value and parsing
                    // goes on.
                    try
                    {
                        switch (elementValue.ToLowerInvariant())
                        {
                            case "store":
                                f.Store = reader.Value;
                                break;
                            case "linkid":
                                f.LinkId = reader.Value;
                                break;
                            case "longid":
                                f.LongId = reader.Value;
                                break;
                            case "filereference":
                                f.FileReference = reader.Value;
                                break;
                            case "collectionid":
                                f.CollectionId = reader.Value;
                                break;
                            case "serverid":
                                f.ServerId = reader.Value;
                                break;
                        }
                    }
                    catch { }
                }
            }

            return f;
        }

        /// <summary>
        /// Loads the options.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        private static FetchOptions LoadOptions(XmlTextReader reader)
        {
            string elementValue = string.Empty;
            FetchOptions f = new FetchOptions();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("options"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                    switch (elementValue.ToLowerInvariant())
                    {
                        case "bodypreference":
                            BodyPreference bp = LoadBodyPreference(reader);
                            // Preferences are keyed by body type, so a second preference of the
                            // same type replaces the first.
                            f.BodyPreferences[bp.Type] = bp;
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (elementValue.ToLowerInvariant())
                        {
                            case "mimesupport":
                                // Any integer is cast without a range check. Non-numeric text
                                // throws, is caught, and leaves the default value.
                                f.MIMESupport = (MIMESupport)int.Parse(reader.Value);
                                break;
                            case "range":
                                f.Range = reader.Value;
                                break;
                        }
                    }
                    catch { }
                }
            }

            return f;
        }

        /// <summary>
        /// Loads the body preference.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        private static BodyPreference LoadBodyPreference(XmlTextReader reader)
        {
            string elementValue = string.Empty;
            BodyPreference bp = new BodyPreference();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("bodypreference"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (elementValue.ToLowerInvariant())
                        {
                            case "allornone":
                                // bool.Parse accepts only "True" or "False" text, ignoring case
                                // and surrounding white space. Any other text throws, is caught,
                                // and leaves AllOrNone unchanged.
                                bp.AllOrNone = bool.Parse(reader.Value);
                                break;
                            case "truncationsize":
                                bp.TruncationSize = int.Parse(reader.Value);
                                break;
                            case "type":
                                // Type is cast from any integer without a range check.
                                bp.Type = (BodyType)int.Parse(reader.Value);
                                break;
                        }
                    }
                    catch { }
                }
            }

            return bp;
        }


        /// <summary>
        /// Loads the EFC.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        private static EmptyFolderContents LoadEFC(XmlTextReader reader)
        {
            string elementValue = string.Empty;
            EmptyFolderContents f = new EmptyFolderContents();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("emptyfoldercontents"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                    switch (elementValue.ToLowerInvariant())
                    {
                        // DeleteSubFolders is set by the element's presence alone; its content is
                        // never read.
                        case "deletesubfolders":
                            f.DeleteSubFolders = true;
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (elementValue.ToLowerInvariant())
                        {
                            // CollectionId and ServerId both fill the same field. If both appear,
                            // the later one in the document wins.
                            case "collectionid":
                                f.ServerId = reader.Value;
                                break;
                            case "serverid":
                                f.ServerId = reader.Value;
                                break;
                        }
                    }
                    catch { }
                }
            }

            return f;
        }
    }
}

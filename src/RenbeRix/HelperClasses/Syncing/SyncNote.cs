/*
 * Connects the remote note store to the generic sync flow in SyncBase. Incoming device items are
 * parsed from SIF note XML or plain text into Note objects. Outgoing notes are rendered in the
 * format the device's transmission map names for this source URI. The session's note window, from
 * LastNoteSyncTimeUTC to CurrentSyncTimeUTC, decides which stored notes count as changed. Each
 * lookup fetches the member's full note list through RemoteWrapper, except ItemHasChanged, which
 * reuses one fetch for the life of the instance; the static helpers take the owner as a parameter
 * rather than reading MemberData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZallaLio.Config.Calendaring;
using Note = ZallaLio.RemoteInterface.DataClasses.NoteData;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using System.Xml;
using System.IO;

namespace RenbeRix.HelperClasses.Syncing
{
    public class SyncNote : SyncBase
    {
        /// <summary>
        /// Filled by the first ItemHasChanged call and reused for later calls on this instance, so
        /// changes made to notes after that fetch are not seen by it.
        /// </summary>
        Note[] _cdCache;
        /// <summary>
        /// This constructor inherits the constructor of SyncItem
        /// </summary>
        public SyncNote(SyncML syncML, XmlDocument xmlRequest, string sourceUri)
            : base(syncML, xmlRequest, sourceUri)
        {
            // Seeds the start of the session's note window from the value stored on the device
            // settings; UpdateLastSyncTime writes both places.
            UserSession.LastNoteSyncTimeUTC = UserSession.DeviceSettings.LastNoteSyncTimeUtc;
        }

        /// <summary>
        /// Return whether or not to commit the changes to the storebase
        /// </summary>
        public override bool CommitChanges()
        {
            // Always commit
            return true;
        }

        /// <summary>
        /// Add/Update Item
        /// </summary>
        public override bool AddItem(object item)
        {
            // The as cast gives null for any item that is not a Note; AddNote then fails reading
            // its Categories and returns false from its catch.
            Note note = item as Note;
            return AddNote(MemberData, note);
        }
        /// <summary>
        /// Uses Clients Content-Format to Parse item data into a note
        /// </summary>
        public override object ParseItem(string itemData, string type, string SMGuid)
        {
            // The type is lowercased first, so matching is case-insensitive; the bare and the
            // text/ prefixed SIF note types both go to the XML parser.
            switch (type.ToLowerInvariant())
            {
                case "x-s4j-sifn":
                case "text/x-s4j-sifn":
                    // With XmlResolver set to null, the reader resolves no external resources
                    // named in the incoming document.
                    return XmlToNote(new XmlTextReader(new StringReader(itemData)) { XmlResolver = null }, SMGuid);
                case "text/plain":
                    // Plain text becomes the whole note text under the mapped server id, with a
                    // fixed color because plain text carries none.
                    return new Note
                    {
                        guid = SMGuid,
                        text = itemData,
                        color = "Yellow"
                    };
                default:
                    // Any other type yields an empty Note with no guid and no text.
                    return new Note();
            }
        }
        /// <summary>
        /// Returns the default transmission type
        /// </summary>
        public override string ContentType()
        {
            // The device may name a preferred transmit format for each source URI; with no entry,
            // notes go out as plain text.
            if (UserSession.DeviceSettings.ClientStoreTransmissionMap.ContainsKey(sourceUri))
                return UserSession.DeviceSettings.ClientStoreTransmissionMap[sourceUri].Tx;
            return "text/plain";
        }

        /// <summary>
        /// Returns the storebase type (task,note,calendar, contact)
        /// </summary>
        public override GuidType SyncType()
        {
            return GuidType.note;
        }
        /// <summary>
        /// Variable for the 'current' time, on a syncml prospective 
        /// </summary>
        public override DateTime CurrentSyncTime()
        {
            return UserSession.CurrentSyncTimeUTC;
        }

        /// <summary>
        /// Updates the last sync time to the current UTC time.
        /// </summary>
        public override void UpdateLastSyncTime()
        {
            // Saved on the device settings as well so that the next session's constructor starts
            // its window from this time.
            UserSession.LastNoteSyncTimeUTC = DateTime.UtcNow;
            UserSession.DeviceSettings.LastNoteSyncTimeUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Returns the last note sync time of the session
        /// </summary>
        public override DateTime LastSyncTime()
        {
            return UserSession.LastNoteSyncTimeUTC;
        }

        /// <summary>
        /// DBC Does item exist
        /// </summary>
        public override bool ItemExists(string SMGuid)
        {
            return SyncNote.NoteExists(MemberData, SMGuid);
        }

        /// <summary>
        /// DBC Delete Item
        /// </summary>
        public override bool DeleteItem(string SMGuid)
        {
            return SyncNote.DeleteNote(MemberData, SMGuid);
        }

        /// <summary>
        /// DBC Does object already exist (via: alert code 201)
        /// </summary>
        public override bool AlreadyExists(object item, out object[] match)
        {
            Note[] notes;
            // Adapts the typed static overload to SyncBase's object-based signature; an item that
            // is not a Note is passed on as null.
            bool retval = AlreadyExists(MemberData, item as Note, out notes);
            match = notes;
            return retval;
        }

        /// <summary>
        /// Get's the item guid
        /// </summary>
        public override string GetGuid(object item)
        {
            return (item as Note).guid;
        }

        /// <summary>
        /// Whether the item was modified between the last sync and the current sync
        /// </summary>
        public override bool ItemHasChanged(string guid)
        {
            if (_cdCache == null)
                _cdCache = RemoteWrapper.GetNotes(MemberData, MemberData.EmailAddress);
            foreach (var item in _cdCache)
            {
                if (item.guid == guid)
                {
                    // Both bounds are exclusive: with the last sync at 10:00 and the session
                    // created at 10:30, a note modified at 10:15 counts, but one modified exactly
                    // at 10:00 or after 10:30 does not. Only the first note with the guid is
                    // checked.
                    if (item.LastModifiedUTC > LastSyncTime() && item.LastModifiedUTC < CurrentSyncTime())
                        return true;
                    return false;
                }
            }
            // A guid absent from the cached list counts as unchanged.
            return false;
        }

        /// <summary>
        /// Treats null and empty as equal and ignores leading and trailing spaces, CR and LF, so
        /// "Milk\r\n" matches " Milk". An empty value never matches a non-empty one, and tabs are
        /// not trimmed.
        /// </summary>
        public static bool compareField(string left, string right)
        {
            if (left.IsNullOrEmpty() && right.IsNullOrEmpty()) { return true; }
            if (left.HasValue() && right.HasValue() && left.Trim(' ', '\r', '\n').EqualsInvariant(right.Trim(' ', '\r', '\n')))
                return true;

            return false;

        }

        /// <summary>
        /// Guid, color and categories are ignored; match holds every stored note whose text
        /// compares equal, possibly several, and the result is true when there is at least one.
        /// </summary>
        public static bool AlreadyExists(UserData noteOwner, Note item, out Note[] match)
        {
            Note[] notes = RemoteWrapper.GetNotes(noteOwner, noteOwner.EmailAddress);
            List<Note> matchingNotes = new List<Note>();

            foreach (Note note in notes)
            {
                // To avoid duplicating content, only the text of the notes is compared.
                if (compareField(note.text, item.text))
                {
                    matchingNotes.Add(note);
                }
            }

            match = matchingNotes.ToArray();
            return match.Length != 0;
        }

        /// <summary>
        /// Linear scan of the member's full note list by exact guid; exceptions from the fetch
        /// propagate.
        /// </summary>
        public static bool NoteExists(UserData noteOwner, string guid)
        {
            Note[] notes = RemoteWrapper.GetNotes(noteOwner, noteOwner.EmailAddress);

            foreach (Note note in notes)
            {
                if (note.guid == guid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Any exception is caught and reported as false. True means the remote call returned, not
        /// that a note with that guid existed.
        /// </summary>
        public static bool DeleteNote(UserData noteOwner, string guid)
        {
            try
            {
                RemoteWrapper.RemoveNote(noteOwner, noteOwner.EmailAddress, guid);
                return true;
            }
            catch (Exception ex)
            {
                string exMsg = ex.Message;
                return false;
            }
        }

        public static bool AddNote(UserData noteOwner, Note item)
        {
            try
            {
                // Categories are joined with commas and registered for the member before the note
                // is stored; an exception in either step gives false.
                SyncMisc.UpdateCategories(noteOwner, String.Join(",", item.Categories));
                RemoteWrapper.AddNote(noteOwner, noteOwner.EmailAddress, item);
                return true;
            }
            catch (Exception ex)
            {
                string exMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the session's MemberInfo, not MemberData, and maps each note to its last modified
        /// time. Indexer assignment is used instead of Add, so a key that compares equal overwrites
        /// rather than throws.
        /// </summary>
        public override Dictionary<object, DateTime> GetListOfItems()
        {
            Dictionary<object, DateTime> list = new Dictionary<object, DateTime>();
            Note[] notes = RemoteWrapper.GetNotes(UserSession.MemberInfo, UserSession.MemberInfo.EmailAddress);
            foreach (Note note in notes)
                list[note] = note.LastModifiedUTC; // Hash the item, and the date it was modified
            return list;
        }

        public override string ConvertItemToXml(object item)
        {
            // The mapped type is compared as stored, without lowercasing, so only these exact
            // spellings produce SIF XML; any other type sends the raw note text.
            string cType = ContentType();
            switch (cType)
            {
                case "x-s4j-sifn":
                case "text/x-s4j-sifn":
                    return NoteToXml(item as Note);
                case "text/plain":
                default:
                    Note note = item as Note;
                    return note.text;
            }
        }
        public static string NoteToXml(Note note)
        {
            // Subject is the first line of the text with CR and spaces trimmed from both ends,
            // while Body keeps the whole text including that line. For "Groceries\r\nmilk" the
            // subject is "Groceries", and XmlToNote sees the match and does not add it twice.
            string subject = note.text.Split('\n')[0].Trim('\r', ' ');
            string body = note.text;
            StringWriter sw = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(sw);
            writer.WriteStartElement("note");
            writer.WriteElementString("SIFVersion", "1.0");
            writer.WriteElementString("Body", body);
            // The categories are joined with a comma and a space; XmlToNote splits the value on
            // commas.
            writer.WriteElementString("Categories", String.Join(", ", note.Categories));
            writer.WriteElementString("Subject", subject);
            writer.WriteElementString("Color", note.color);
            writer.WriteEndElement();
            return sw.ToString();
        }
        /// <summary>
        /// Creates a notes addItem Xml list based on all notes
        /// </summary>
        public static string RequestNoteList(UserData noteOwner, ref int lastCmdID)
        {
            // Builds one Add command per note. On any exception the partly built XML is dropped
            // and an empty string is returned, but lastCmdID keeps whatever increments were
            // already made.
            string noteXml = "";
            try
            {
                Note[] notes = RemoteWrapper.GetNotes(noteOwner, noteOwner.EmailAddress);
                foreach (Note note in notes)
                {
                    // lastCmdID is post-incremented for each note: starting at 4 with three notes,
                    // ids 4, 5 and 6 are used and the caller continues from 7.
                    noteXml += SyncMlXml.GetAddItemXml(lastCmdID++, "b64", "text/x-s4j-sifn", note.guid, NoteToXml(note));
                }
                return noteXml;
            }
            catch (Exception ex)
            {
                string exMsg = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Creates an itemXml list based on all notes
        /// </summary>
        public static string RequestAllNoteItems(UserData noteOwner, string targetURI)
        {
            string noteItem = "";
            try
            {
                Note[] notes = RemoteWrapper.GetNotes(noteOwner, noteOwner.EmailAddress);
                foreach (Note note in notes)
                {
                    string notebody = NoteToXml(note);
                    // Same conversion as RequestNoteList, but each note is wrapped as a bare item
                    // for targetURI with no command id.
                    noteItem += SyncMlXml.GetItemXml(targetURI, notebody, "b64");
                }
                return noteItem;
            }
            catch (Exception ex)
            {
                string exMsg = ex.Message;
                return "";
            }
        }
        /// <summary>
        /// Returns a Note with a given guid
        /// </summary>
        public static Note GetNote(UserData noteOwner, string guid)
        {
            // Starts as an empty Note, which is returned when no guid matches. The loop does not
            // stop at a hit, so with duplicate guids the last one wins; an exception gives null
            // instead.
            Note retNote = new Note();
            try
            {
                Note[] notes = RemoteWrapper.GetNotes(noteOwner, noteOwner.EmailAddress);
                foreach (Note note in notes)
                {
                    if (note.guid == guid)
                        retNote = note;
                }
                return retNote;
            }
            catch (Exception ex)
            {
                string exMsg = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Converts xml to a note
        /// </summary>
        public static Note XmlToNote(XmlReader reader, string guid)
        {
            //Process XML to insert into DB
            Note note = new Note();
            // Holds the name of the element last opened, and each text node is routed by it. Text
            // under an unrecognised element is ignored, and a repeated field keeps its last value.
            string curField = "";
            string subject = "";
            string body = "";
            // After the loop, subject and body are merged: Subject "Groceries" with Body
            // "Groceries\r\nmilk" keeps the body as it is, Body "milk" becomes
            // "Groceries\r\nmilk", and with no subject the body alone is the text.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                    curField = reader.Name.ToLowerInvariant();
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (curField)
                    {
                        case "subject":
                            subject = reader.Value;
                            break;
                        case "body":
                            body = reader.Value;
                            break;
                        case "color":
                            note.color = reader.Value;
                            break;
                        case "categories":
                            note.Categories = reader.Value.SplitAndTrim(',');
                            break;
                        default:
                            break;
                    }
                }
            }

            // If the first line of the body is the subject, use the body as it is
            if (subject.HasValue() && body.Split('\n')[0].Trim('\r', ' ').EqualsInvariant(subject))
                note.text = body;
            else if (subject.HasValue())
                note.text = subject + "\r\n" + body;
            else
                note.text = body;
            // The guid always comes from the caller's server id; no element of the XML sets it.
            note.guid = guid;
            return note;

        }

    }
}

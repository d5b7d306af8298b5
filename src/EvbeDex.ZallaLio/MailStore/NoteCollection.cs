/*
 * Keeps an in-memory set of notes and folder shares and moves them to and from a notes.xml file.
 * Notes are held twice: in an ArrayList that keeps insertion order and in a Hashtable keyed by
 * each note's GetHashKey value. A cached Note[] snapshot sits on top, and every note change resets
 * it to null. Shares sit in their own Hashtable keyed by lowercased ID. Load reads the file once
 * per instance, while Save writes notes and shares to a temporary file and hands it to
 * DataManager.CommitTempFile with a backup path. In-memory note changes lock one object, file
 * reads and writes lock another, and share changes lock the share table's SyncRoot.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text;

using ZallaLio.Config;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Container for the collection of notes
    /// </summary>
    public class NoteCollection
    {
        #region private member vars
        /// <summary>
        /// Ordered store of notes; Notes, RemoveNote and Save all follow this order.
        /// </summary>
        private ArrayList noteList = new ArrayList();
        /// <summary>
        /// Lookup from GetHashKey value to note; AddNote uses it to reject duplicates and GetNote
        /// reads from it.
        /// </summary>
        private Hashtable notesHT = new Hashtable();
        /// <summary>
        /// Set once a load finishes or finds no file, so Load does nothing on later calls.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Guards noteList, notesHT and the cached array during add, update, get and remove.
        /// </summary>
        private object notesLockObj = new object();
        /// <summary>
        /// Serializes Load and Save so their file access does not overlap.
        /// </summary>
        private object notesFileLockObj = new object();
        /// <summary>
        /// Cached snapshot of noteList; null means stale, and the Notes getter rebuilds it.
        /// </summary>
        private Note[] notes;
        /// <summary>
        /// Shares keyed by lowercased ID, so IDs differing only in case replace each other.
        /// </summary>
        private Hashtable sharesHT = new Hashtable();
        #endregion

        #region public properties
        /// <summary>
        /// Returns the collection of notes as a Note[]
        /// </summary>
        public Note[] Notes
        {
            get
            {
                // Rebuilds the snapshot only after a change has cleared it, so repeated reads
                // between changes return the same array instance.
                if (notes == null)
                    notes = (Note[])noteList.ToArray(typeof(Note));

                return notes;
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Instantiates a new instance of the NoteCollection class.
        /// </summary>
        public NoteCollection()
        {
        }
        #endregion

        #region public methods
        /// <summary>
        /// Adds a Note to the collection.
        /// </summary>
        /// <param name="note"></param>
        public void AddNote(Note note)
        {
            // A blank or whitespace guid is replaced by a new Guid with its hyphens removed and
            // lowercased, which gives 32 hex characters.
            if (note.guid.Trim().Length == 0)
                note.guid = Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();

            lock (notesLockObj)
            {
                // A note whose key is already present is dropped without error, so the first note
                // added with a given key wins.
                if (!notesHT.Contains(note.GetHashKey()))
                {
                    noteList.Add(note);
                    notesHT[note.GetHashKey()] = note;
                    // Clears the cached array so the next Notes read includes the new note.
                    notes = null;
                }
            }
        }

        /// <summary>
        /// Update a Note based on a Note guid.
        /// </summary>
        /// <param name="note"></param>
        public void UpdateNote(Note note)
        {
            lock (notesLockObj)
            {
                Note currNote = null;
                string sGuid = note.guid.ToLowerInvariant();
                // Scans by case-insensitive guid and replaces the first match in place, keeping
                // its position in the list.
                for (int i = 0; i < noteList.Count; i++)
                {
                    currNote = (Note)noteList[i];
                    if (currNote.guid.ToLowerInvariant() == sGuid)
                    {
                        noteList[i] = note;
                        break;
                    }
                }

                // The table entry for the note's key is set or overwritten, and the cache is
                // cleared so Notes shows the new object.
                notesHT[note.GetHashKey()] = note;
                notes = null;
            }
        }

        /// <summary>
        /// Returns a Note based on the Note guid.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public Note GetNote(string guid)
        {
            Note thisNote = null;
            lock (notesLockObj)
            {
                // Looks up the trimmed, lowercased guid, so a note is found only if GetHashKey
                // stored it under that form; Hashtable yields null for an absent key, so a missing
                // note returns null.
                thisNote = (Note)notesHT[guid.Trim().ToLowerInvariant()];
            }
            return thisNote;
        }

        /// <summary>
        /// Removes a Note from the collection based on the Note guid.
        /// </summary>
        /// <param name="guid"></param>
        public void RemoveNote(string guid)
        {
            lock (notesLockObj)
            {
                ArrayList newNoteList = new ArrayList();
                // Copies every note except those whose trimmed, lowercased guid equals the given
                // one, so all notes sharing that guid are removed.
                foreach (Note currNote in this.Notes)
                {
                    if (currNote.guid.Trim().ToLowerInvariant() != guid.Trim().ToLowerInvariant())
                        newNoteList.Add(currNote);
                }
                if (notesHT.Contains(guid.Trim().ToLowerInvariant()))
                    notesHT.Remove(guid.Trim().ToLowerInvariant());

                // The filtered list replaces the old one, and the cache is cleared so Notes
                // reflects the removal.
                noteList = newNoteList;
                notes = null;
            }
        }

        /// <summary>
        /// Loads a notes collection from a notes.xml file.
        /// </summary>
        /// <param name="xmlFilePath"></param>
        public void Load(string xmlFilePath)
        {
            XmlTextReader reader = null;
            Note newNote = null;
            string currElementName;
            global::ZallaLio.Config.Sharing.Share share;

            lock (notesFileLockObj)
            {
                // Loads only once per instance. Later calls return, even if the file was missing.
                if (isLoaded)
                    return;

                currElementName = "";
                try
                {
                    reader = new XmlTextReader(xmlFilePath);
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Element names are lowercased, so Note and note are both recognised;
                            // the root element and any other name fall through the switch.
                            currElementName = reader.Name.ToLowerInvariant();
                            switch (currElementName)
                            {
                                case "note":
                                    // Note.LoadFromXml receives the reader positioned on the note
                                    // element; a null result is skipped.
                                    newNote = Note.LoadFromXml(reader);
                                    if (newNote != null)
                                        noteList.Add(newNote);
                                    break;
                                case "share":
                                    share = ReadShare(reader);
                                    if (share != null)
                                        AddShare(share);
                                    break;
                            }
                        }
                    }

                    // The hash table is filled only after the whole file is read; if two notes
                    // share a key, the first keeps the table entry while both stay in the list.
                    foreach (Note currNote in noteList)
                    {
                        string key = currNote.GetHashKey();
                        if (!notesHT.Contains(key))
                            notesHT.Add(key, currNote);
                    }

                    // Prefills the snapshot so the first Notes read after loading needs no copy.
                    notes = (Note[])noteList.ToArray(typeof(Note));
                    isLoaded = true;
                }
                catch (Exception)
                {
                    // A missing file counts as an empty collection; an unreadable one is reported.
                    if (File.Exists(xmlFilePath))
                    {
                        // Partial results are discarded and isLoaded stays false, so a later Load
                        // retries the file; the exception is then rethrown to the caller.
                        noteList.Clear();
                        notesHT.Clear();
                        notes = null;
                        throw;
                    }
                    isLoaded = true;
                }
                finally
                {
                    // Releases the file whether parsing succeeded or threw.
                    if (reader != null)
                        reader.Close();
                }
            }
        }

        private global::ZallaLio.Config.Sharing.Share ReadShare(XmlTextReader reader)
        {
            // Returns null unless the reader sits on a share element.
            if (reader.NodeType != XmlNodeType.Element || reader.Name.ToLowerInvariant() != "share")
                return null;

            //Attributes
            string isGroup = null;
            string id = null;
            string access = null;

            // Attribute names are matched case-insensitively; unknown attributes are ignored, and
            // a repeated one keeps its last value.
            for (int i = 0, count = reader.AttributeCount; i < count; i++)
            {
                reader.MoveToAttribute(i);
                switch (reader.Name.ToLowerInvariant())
                {
                    case "isgroup":
                        isGroup = reader.Value;
                        break;
                    case "id":
                        id = reader.Value;
                        break;
                    case "access":
                        access = reader.Value;
                        break;
                }
            }

            try
            {
                // All three attributes are required. IsGroup counts as true only when it reads
                // true in any case, and Access is parsed case-insensitively as a SharingPermission
                // name. A value that names no member makes Enum.Parse throw, and the catch turns
                // that into null; for example, IsGroup="True" with an ID and a valid Access builds
                // a group share.
                return id != null && isGroup != null && access != null ? new global::ZallaLio.Config.Sharing.Share(id, isGroup.ToLowerInvariant() == "true", (global::ZallaLio.Config.Sharing.SharingPermission)Enum.Parse(typeof(global::ZallaLio.Config.Sharing.SharingPermission), access, true)) : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Save the notes to disk
        /// </summary>
        /// <param name="directory"></param>
        public void Save(string directory)
        {
            // Copies the snapshot before taking the file lock, so notes added while the file is
            // written are not saved by this call.
            Note[] notesToSave = (Note[])Notes.Clone();

            XmlTextWriter writer = null;

            string origFilePath = Path.Combine(directory, "notes.xml");
            // Data goes to notes_tmp.xml first and reaches DataManager.CommitTempFile, with
            // notes_bak.xml, only after the document is complete, so an exception mid-write leaves
            // notes.xml untouched by this call.
            string tempFilePath = Path.Combine(directory, "notes_tmp.xml");
            string backFilePath = Path.Combine(directory, "notes_bak.xml");

            lock (notesFileLockObj)
            {
                try
                {
                    //Begin Write Here
                    writer = new XmlTextWriter(tempFilePath, Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement("Notes");

                    foreach (Note currNote in notesToSave)
                        currNote.SaveToXml(writer);

                    // Shares are written with IsGroup, ID and Access attributes. ReadShare
                    // lowercases the names and the IsGroup value, so bool.ToString's True and the
                    // enum name from Permission.ToString read back unchanged.
                    foreach (global::ZallaLio.Config.Sharing.Share shareInfo in Shares)
                    {
                        writer.WriteStartElement("Share");
                        writer.WriteAttributeString("IsGroup", shareInfo.IsShareuserUserGroup.ToString());
                        writer.WriteAttributeString("ID", shareInfo.ID);
                        writer.WriteAttributeString("Access", shareInfo.Permission.ToString());
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Flush();
                    // The writer is closed and nulled before the commit, so the temporary file is
                    // no longer held open and the finally block does not close it again.
                    writer.Close();
                    writer = null;

                    DataManager.CommitTempFile(tempFilePath, backFilePath, origFilePath);
                }
                finally
                {
                    // Only reached with a live writer when writing threw; the exception still
                    // propagates after the close.
                    if (writer != null)
                    {
                        writer.Close();
                        writer = null;
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds a <see cref="global::ZallaLio.Config.Sharing.Share"/> instance to the
        /// object's collection of shares.
        /// </summary>
        /// <param name="share">an instance of <see cref="global::ZallaLio.Config.Sharing.Share"/>.</param>
        public void AddShare(global::ZallaLio.Config.Sharing.Share share)
        {
            lock(sharesHT.SyncRoot)
            {
                // Stores under the lowercased ID, replacing any share already held for that ID in
                // any case.
                sharesHT[share.ID.ToLowerInvariant()] = share;
            }
        }

        /// <summary>
        /// Removes a <see cref="global::ZallaLio.Config.Sharing.Share"/> instance from the
        /// object's collection of shares given the ID of the user or group the folder
        /// was shared with.
        /// </summary>
        /// <param name="id">The ID of the user or group the folder was shared with.</param>
        public void RemoveShare(string id)
        {
            lock(sharesHT.SyncRoot)
            {
                // Removing an ID that is not present does nothing.
                sharesHT.Remove(id.ToLowerInvariant());
            }
        }

        /// <summary>
        /// A copy of the <see cref="global::ZallaLio.Config.Sharing.Share"/> instances that are in the
        /// object's collection of shares.
        /// </summary>
        public global::ZallaLio.Config.Sharing.Share[] Shares
        {
            get
            {
                lock(sharesHT.SyncRoot)
                {
                    // Returns a new array on each call, so changes to the array do not alter the
                    // table; its order follows the Hashtable and is not defined.
                    return new ArrayList(sharesHT.Values).ToArray(typeof(global::ZallaLio.Config.Sharing.Share)) as global::ZallaLio.Config.Sharing.Share[];
                }
            }
        }
        #endregion
    }
}

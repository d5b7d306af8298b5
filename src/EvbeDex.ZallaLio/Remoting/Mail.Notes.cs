using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members for a user's notes, kept by the user's notes collection (notes.xml).
    /// </summary>
    public partial class Mail
    {
        public NoteData[] GetNotes(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            List<NoteData> list = new List<NoteData>();
            foreach (Note note in GetUser(email).GetNotes("default").Notes)
                list.Add(NotesConvert(note));
            return list.ToArray();
        }

        public NoteData GetNote(string sessionStr, string email, string noteGuid)
        {
            CheckSession(sessionStr);
            return NotesConvert(NotesGet(GetUser(email), noteGuid));
        }

        /// <summary>
        /// Adds the note; an empty guid gets a new one, which the passed note then carries.
        /// </summary>
        public void AddNote(string sessionStr, string email, NoteData note)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            Note stored = new Note();
            stored.guid = note.guid;
            stored.dateCreated = note.dateCreated;
            NotesSetData(stored, note);
            user.GetNotes("default").AddNote(stored);
            note.guid = stored.guid;
            user.SaveNotes();
        }

        /// <summary>
        /// Takes the text, color and categories into the stored note of the same guid; a changed
        /// text or color counts as a new version of the note.
        /// </summary>
        public void UpdateNote(string sessionStr, string email, NoteData note)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            Note stored = NotesGet(user, note.guid);
            NotesSetData(stored, note);
            user.GetNotes("default").UpdateNote(stored);
            user.SaveNotes();
        }

        public void RemoveNote(string sessionStr, string email, string noteGuid)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            NotesGet(user, noteGuid);
            user.GetNotes("default").RemoveNote(noteGuid);
            user.SaveNotes();
        }

        private static Note NotesGet(User user, string noteGuid)
        {
            Note note = user.GetNotes("default").GetNote(noteGuid);
            if (note == null)
                throw new ArgumentException(string.Format("The note with guid \"{0}\" does not exist", noteGuid));
            return note;
        }

        private static void NotesSetData(Note stored, NoteData note)
        {
            stored.text = note.text ?? "";
            stored.color = note.color ?? "";
            stored.Categories = note.Categories ?? new string[0];
        }

        private static NoteData NotesConvert(Note note)
        {
            NoteData data = new NoteData();
            data.guid = note.guid;
            data.text = note.text;
            data.color = note.color;
            data.Categories = note.Categories;
            data.dateCreated = note.dateCreated;
            data.LastModifiedUTC = note.LastModifiedUTC;
            return data;
        }
    }
}

/*
 * Holds one mail folder's description for remote callers: its name and path, uid validity, size,
 * message counters, subscription and selection flags, rename/share/delete switches, and a list of
 * child folders. Children are added with AddSubFolder, found by case-insensitive name with
 * GetSubFolder, and read through SubFolders, which sorts them with CompareTo so Inbox trees come
 * first and Deleted Items trees last. The untranslated name and path are computed on first read
 * and then cached. Equals and == compare overlapping but different field sets, and neither looks
 * at path, switches or children.
 */
using System;
using System.Collections.Generic;

using EvbeDex.Common;
using EvbeDex.Common.Text;
using ZallaLio.RemoteInterface;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Basic Folder Information
    ///	This is the information on the folder. The uidValidityValue will be 
    ///	Set by a qualified friend class.
    ///	
    ///	The uidValidityValue = MAX and name = empty string signifies that we're
    ///	using an empty folder, and checks against it will be made to see if it is
    ///	empty. (the public static Empty object)
    ///	
    /// The name is also stored in 2 other forms.  The Path is used to differentiate
    /// a namespace.
    /// </summary>
    [Serializable]
    public class Folder : IComparable, IRename, IShare, IDelete
    {
        /// <summary>
        /// One shared instance marks "no folder": a placeholder name, the maximum uid validity,
        /// zero size and an empty path; == against it is true for any folder whose compared fields
        /// match these values, not only for this object.
        /// </summary>
        public static Folder Empty = new Folder("**/Empty/**", UInt32.MaxValue, 0, string.Empty);

        /// <summary>
        /// The maximum value also marks the Empty sentinel; the constructor sets this field and no
        /// setter replaces it.
        /// </summary>
        private UInt32 uidValidityValue = UInt32.MaxValue;
        private long size;
        private string name = "";
        private bool isSubscribed;
        private bool isMarked;
        private bool noSelect;
        /// <summary>
        /// The three permission switches start enabled and change only through SetSwitches.
        /// </summary>
        bool m_RenamingEnabled = true;
        bool m_SharingEnabled = true;
        bool m_DeletingEnabled = true;
        private int recent;
        private int unRead;
        private int totalMessages;
        /// <summary>
        /// Appended to by AddSubFolder with no duplicate check, and reordered in place each time
        /// SubFolders is read.
        /// </summary>
        public List<Folder> m_subfolders = new List<Folder>();
        string m_path;
        /// <summary>
        /// Both translation caches stay null until their property is first read; null means "not
        /// computed yet".
        /// </summary>
        private string _translatedPath;
        private string _translatedName;


        public Folder(string name, UInt32 uidValidityValue, long size, string path)
        {
            this.name = name;
            this.uidValidityValue = uidValidityValue;
            this.size = size;
            m_path = path;
        }

        /// <summary>
        /// Sorting happens on the live list on every read, so m_subfolders itself ends up ordered;
        /// the caller gets a copy array, so editing that array leaves the list unchanged.
        /// </summary>
        public Folder[] SubFolders
        {
            get
            {
                m_subfolders.Sort();
                return m_subfolders.ToArray();
            }
        }
        public string Path
        {
            get
            {
                return m_path;
            }
        }

        public string TranslatedPath
        {
            get
            {
                if (_translatedPath == null)
                {
                    _translatedPath = FolderNameTranslater.UnTranslate(Path);
                }
                return _translatedPath;
            }
        }

        public UInt32 UidValidityValue
        {
            get
            {
                return uidValidityValue;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The resource id of an automatic folder's display name ("@Inbox", "@DeletedItems",
        /// "@Drafts", "@JunkEmail", "@SentItems"), matched by name ignoring case as FolderBuilder
        /// matches them (Trash is Deleted Items); "" for other folders.
        /// </summary>
        public string FolderResourceID
        {
            get
            {
                // A null name is treated as empty and falls to the default case, giving "".
                // Matching is on the whole lowercased name, so "Inbox\Work" gets no resource id.
                switch ((name ?? "").ToLowerInvariant())
                {
                    case "inbox": return "@Inbox";
                    case "deleted items":
                    case "trash": return "@DeletedItems";
                    case "drafts": return "@Drafts";
                    case "junk e-mail": return "@JunkEmail";
                    case "sent items": return "@SentItems";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// True exactly when the name maps to one of the resource ids above.
        /// </summary>
        public bool IsTranslatableAutomaticFolder
        {
            get { return FolderResourceID.Length > 0; }
        }

        public string TranslatedName
        {
            get
            {
                if (_translatedName == null)
                {
                    _translatedName = FolderNameTranslater.UnTranslate(Name);
                }
                return _translatedName;
            }
        }

        public long Size
        {
            get
            {
                return size;
            }
        }

        public string SizeFriendlyString
        {
            get
            {
                // Integer division truncates: 1023 bytes gives "0 k", 2047 gives "1 k", 2048 gives
                // "2 k".
                if (size < 1024)
                    return "0 k";

                return Convert.ToString(size / 1024) + " k";
            }
        }

        public bool IsSubscribed
        {
            get
            {
                return isSubscribed;
            }
            set
            {
                isSubscribed = value;
            }
        }

        public bool IsMarked
        {
            get
            {
                return isMarked;
            }
            set
            {
                isMarked = value;
            }
        }

        public bool NoSelect
        {
            get
            {
                return noSelect;
            }
            set
            {
                noSelect = value;
            }
        }

        public int Recent
        {
            get
            {
                return recent;
            }
            set
            {
                recent = value;
            }
        }

        public int UnRead
        {
            get
            {
                return unRead;
            }
            set
            {
                unRead = value;
            }
        }

        public int TotalMessages
        {
            get
            {
                return totalMessages;
            }
            set
            {
                totalMessages = value;
            }
        }



        #region IComparable Members

        /// <summary>
        /// Orders folders by their top-level segment (text before the first backslash), lowercased.
        /// Example: "Inbox\Work" against "Archive" compares "inbox" with "archive" and returns -1,
        /// so the Inbox tree comes first even though it sorts later alphabetically. "Deleted Items"
        /// against "Zeta" returns 1, putting Deleted Items last.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Any exception here, such as a null name on either side, is swallowed and the pair
            // compares as equal (0).
            try
            {
                Folder fty = (Folder)obj;

                string name1 = name.ToLowerInvariant();
                string name2 = fty.Name.ToLowerInvariant();

                // Within one tree (same top segment) the full lowercased names decide, so "inbox"
                // sorts before "inbox\sub" because it is a prefix of it.
                string szeName1 = name1;
                if (szeName1.IndexOf("\\") != -1)
                    szeName1 = szeName1.Substring(0, szeName1.IndexOf("\\"));

                string szeName2 = name2;
                if (szeName2.IndexOf("\\") != -1)
                    szeName2 = szeName2.Substring(0, szeName2.IndexOf("\\"));

                // First check the directory change
                if (szeName1 == szeName2)
                    return name1.CompareTo(name2);


                // if they are not related folders at all, the one which doesn't start
                // with Inbox should go back.
                // if 1  == inbox && 2 != inbox -> 1 first  return -1;
                // if !1 == inbox && 2 == inbox -> 2 first  return +1;
                if (szeName1 == "inbox" && szeName2 != "inbox") return (-1);
                if (szeName1 != "inbox" && szeName2 == "inbox") return (1);


                // Make Deleted items Last always.
                // if 1 = 'deleted items' && 2 != 'deleted items' -> first 2-> (+1)
                // if 1 != 'deleted items' && 2 = 'deleted items' -> first 1-> (-1)
                if (szeName1 == "deleted items" && szeName2 != "deleted items") return (1);
                if (szeName1 != "deleted items" && szeName2 == "deleted items") return (-1);


                // When neither side is Inbox or Deleted Items, the full lowercased names are
                // compared with the culture-aware string CompareTo.
                return name1.CompareTo(name2);
            }
            catch { }
            // Reached only after an exception in the block above.
            return (0);
        }

        /// <summary>
        /// Keeps only the text after the last backslash and adds one indentstring for each
        /// backslash removed. Example: "Inbox\Work\Old" with "--" gives "----Old". A null name
        /// makes IndexOf throw; the catch leaves retStr empty, so the result is "".
        /// </summary>
        public static string GetFriendlyFolderName(string name, string indentstring)
        {
            string outNam = name;
            string retStr = "";

            try
            {
                while (outNam.IndexOf("\\") != -1)
                {
                    outNam = outNam.Substring(outNam.IndexOf("\\") + 1);
                    retStr += indentstring;
                }
            }
            catch { }

            return (retStr + outNam);
        }

        #endregion

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Compares nine fields, including TotalMessages and UnRead; a null argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            Folder inf = (Folder)obj;

            if (inf == null)
            {
                return false;
            }

            if (inf.IsMarked == isMarked &&
                 inf.IsSubscribed == isSubscribed &&
                 inf.Name == name &&
                 inf.NoSelect == noSelect &&
                 inf.Recent == recent &&
                 inf.Size == size &&
                 inf.TotalMessages == totalMessages &&
                 inf.UidValidityValue == uidValidityValue &&
                 inf.UnRead == unRead)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every field hashed here is also compared by Equals, so folders that Equals matches
        /// produce the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            string tmp =
                name +
                uidValidityValue.ToString() +
                totalMessages.ToString() +
                size.ToString() +
                recent.ToString() +
                unRead.ToString();

            return tmp.GetHashCode();
        }

        public static bool operator ==(Folder lhs, Folder rhs)
        {
            // Reference identity also covers both sides being null, which returns true.
            if ((object)rhs == (object)lhs)
            {
                return true;
            }

            // A null on only one side gives false. This operator skips TotalMessages and UnRead,
            // which Equals compares.
            if ((object)rhs == null || (object)lhs == null)
            {
                return false;
            }

            if (lhs.IsMarked == rhs.IsMarked &&
                 lhs.IsSubscribed == rhs.IsSubscribed &&
                 lhs.Name == rhs.Name &&
                 lhs.NoSelect == rhs.NoSelect &&
                 lhs.Recent == rhs.Recent &&
                 lhs.Size == rhs.Size &&
                 lhs.uidValidityValue == rhs.UidValidityValue
                )
            {
                return true;
            }

            return false;
        }
        public static bool operator !=(Folder lhs, Folder rhs)
        {
            return !(lhs == rhs);
        }


        /// <summary>
        /// The parameter order (renaming, deleting, sharing) differs from the order of the
        /// properties below; callers passing positional booleans must follow this signature.
        /// </summary>
        public void SetSwitches(bool enableRenaming, bool enableDeleting, bool enableSharing)
        {
            m_RenamingEnabled = enableRenaming;
            m_DeletingEnabled = enableDeleting;
            m_SharingEnabled = enableSharing;
        }


        public bool RenamingEnabled
        {
            get { return m_RenamingEnabled; }
        }

        public bool SharingEnabled
        {
            get { return m_SharingEnabled; }
        }

        public bool DeletingEnabled
        {
            get { return m_DeletingEnabled; }
        }

        /// <summary>
        /// The query is trimmed and lowercased, and stored names are lowercased but not trimmed.
        /// Only direct children are searched, the first match wins, and null means no child has
        /// that name.
        /// </summary>
        public Folder GetSubFolder(string subFolderName)
        {
            var subFolder = subFolderName.Trim().ToLowerInvariant();
            foreach (Folder f in m_subfolders)
            {
                if (f.name.ToLowerInvariant() == subFolder)
                    return f;
            }
            return null;
        }

        /// <summary>
        /// Returns the same folder it was given so a caller can keep building below it; duplicates
        /// are accepted as is.
        /// </summary>
        public Folder AddSubFolder(Folder folder)
        {
            m_subfolders.Add(folder);
            return folder;
        }
    }
}

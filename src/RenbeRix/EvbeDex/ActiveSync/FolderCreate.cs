/*
 * Handles a client's request to create a mail folder. FromXml fills DisplayName, ParentId, SyncKey
 * and Type from the request. Execute checks them against Handler.Device, creates the folder on the
 * server and records it in Handler.Device.Folders, and ToXml writes the result. Execute sets
 * Status on every path and stops at the first check that fails, so the order of the checks decides
 * which status the client sees. On success it replaces the device's folder sync key and assigns a
 * new ServerId, and ToXml reports both only when Status is Success.
 */
using System;
using System.Xml;
using RenbeRix.HelperClasses;

namespace EvbeDex.ActiveSync
{
    public class FolderCreate : CommandBase
    {
        #region Properties

        /// <summary>
        /// Name of the new folder. It becomes the last segment of a backslash-delimited path, so it
        /// must contain none of the characters in InvalidChars.
        /// </summary>
        public string DisplayName;

        /// <summary>
        /// "0" means the root; any other value must be the ServerId of a folder already in
        /// Handler.Device.Folders.
        /// </summary>
        public string ParentId;

        /// <summary>
        /// Set only by a successful Execute, as a new GUID in "n" format (32 hex digits, no
        /// hyphens).
        /// </summary>
        public string ServerId;

        public FolderCreateStatus Status;

        /// <summary>
        /// Holds the client's hierarchy key on input and the newly generated key after a successful
        /// create.
        /// </summary>
        public string SyncKey;

        public FolderType Type;

        #endregion

        #region Constructors

        public FolderCreate()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Path separators and wildcard characters. A name containing any of them is rejected with
        /// FieldInvalid, because the name is spliced directly into a backslash path.
        /// </summary>
        private readonly char[] InvalidChars = { '/', '\\', ':', '*', '?', '|' };

        public override bool SaveLastRequest()
        {
            return true;
        }

        private bool ContainsInvalidCharacters(string text, params char[] invalidCharacters)
        {
            return text.IndexOfAny(invalidCharacters) != -1;
        }
        /// <summary>
        /// This command never waits, so a push has nothing to answer.
        /// </summary>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
        }

        public override void Execute()
        {
            // A name made only of spaces and dots, such as " . ", trims to length 0 and is
            // rejected as well.
            if (ContainsInvalidCharacters(DisplayName, InvalidChars) || DisplayName.Trim(' ', '.').Length == 0)
            {
                Status = FolderCreateStatus.FieldInvalid;
                return;
            }

            // "0" passes whatever the device's current key is. Any other value must equal
            // Handler.Device.FolderSyncKey exactly (ordinal string comparison).
            if (SyncKey != "0" && SyncKey != Handler.Device.FolderSyncKey)
            {
                Status = FolderCreateStatus.SyncKeyMismatch;
                return;
            }

            // Only these four folder types may be created. Anything else returns InvalidFolderType
            // before any server call.
            if (Type != FolderType.UserCreatedMail && Type != FolderType.UserMailDelete && Type != FolderType.UserMailDrafts && Type != FolderType.UserMailSent)
            {
                Status = FolderCreateStatus.InvalidFolderType;
                return;
            }

            // Paths are stored with a leading and trailing backslash. For example, "Work" under
            // the root gives "\Work\", and "Reports" under a parent whose path is "\Work\" gives
            // "\Work\Reports\".
            string path = null;
            if (ParentId == "0")
            {
                path = String.Format("\\{0}\\", DisplayName);
            }
            else
            {
                // The loop does not break, so if several folders share the ServerId, the last
                // match's path is used.
                foreach (var folder in Handler.Device.Folders)
                {
                    if (folder.ServerId.EqualsInvariant(ParentId))
                    {
                        path = folder.Path + DisplayName + '\\';
                    }
                }

                // An unknown ParentId leaves path null and is reported as MailServerError without
                // contacting the server.
                if (path == null)
                {
                    Status = FolderCreateStatus.MailServerError;
                    return;
                }
            }

            try
            {
                // The server call takes the path without its outer backslashes, e.g.
                // "Work\Reports".
                RemoteWrapper.AddFolder(Handler.User, Handler.User.EmailAddress, path.Trim('\\'), false);
                // The device key changes only after AddFolder returns, so a failed creation leaves
                // the client's current key valid. The same new value is stored on the device and
                // returned to the client.
                Handler.Device.FolderSyncKey = SyncKey = Guid.NewGuid().ToString("n");
                ServerId = Guid.NewGuid().ToString("n");
                // The new folder gets its own per-folder SyncKey, separate from the hierarchy key
                // set above.
                Handler.Device.Folders.Add(new ActiveSyncFolder()
                {
                    DisplayName = this.DisplayName,
                    Path = path,
                    ServerId = this.ServerId,
                    ParentId = this.ParentId,
                    SyncKey = Guid.NewGuid().ToString("n"),
                    Type = this.Type
                });
                this.Status = FolderCreateStatus.Success;
            }
            catch (Exception ex)
            {
                // An exception whose message contains " already exists" maps to FolderExists, and
                // every other failure maps to FolderCreationError. The distinction rests entirely
                // on the message text.
                if (ex.Message.IndexOfInvariant(" already exists") > -1)
                {
                    Status = FolderCreateStatus.FolderExists;
                }
                else
                {
                    Status = FolderCreateStatus.FolderCreationError;
                }
            }
        }

        public override void ToXml(XmlTextWriter writer)
        {
            // Elements go in the "FolderHierarchy" namespace, and Status is written as the enum's
            // integer value.
            writer.WriteStartElement("FolderCreate", "FolderHierarchy");

            writer.WriteElementString("Status", "FolderHierarchy", ((int)Status).ToString());

            // SyncKey and ServerId are sent only on success; on failure the client gets Status
            // alone.
            if (Status == FolderCreateStatus.Success)
            {
                writer.WriteElementString("SyncKey", "FolderHierarchy", this.SyncKey);
                writer.WriteElementString("ServerId", "FolderHierarchy", this.ServerId);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads forward until the end tag named elementName and remembers the most recent start
        /// tag, so each text node lands in the matching field. Tag names are matched
        /// case-insensitively through ToLowerInvariant. Fields absent from the request stay null,
        /// and Type keeps its default.
        /// </summary>
        public static FolderCreate FromXml(XmlTextReader reader, string elementName)
        {
            FolderCreate result = new FolderCreate();

            string currentTag = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name.EqualsInvariant(elementName))
                        break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    currentTag = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (currentTag.ToLowerInvariant())
                    {
                        case "synckey":
                            result.SyncKey = reader.Value;
                            break;
                        case "displayname":
                            result.DisplayName = reader.Value;
                            break;
                        case "parentid":
                            result.ParentId = reader.Value;
                            break;
                        case "type":
                            // A non-numeric Type throws FormatException out of FromXml. The number
                            // is cast without a range check, so an undefined value reaches Execute
                            // and fails its type check there.
                            result.Type = (FolderType)int.Parse(reader.Value);
                            break;
                    }
                }
            }

            return result;
        }

        #endregion
    }
}

/*
 * Renames or moves a user-created folder. FromXml reads SyncKey, ServerId, ParentId and
 * DisplayName. Execute checks the name and key, finds the folder in Handler.Device.Folders and
 * refuses special folders. It then builds the new path from the parent and name, renames the
 * folder on the server, and rewrites the stored paths of the folder and its descendants. ToXml
 * reports Status and, on success, the hierarchy key. The device's key and folder entries change
 * only after the server rename returns.
 */
using System;
using System.Xml;
using RenbeRix.HelperClasses;

namespace EvbeDex.ActiveSync
{
    public class FolderUpdate : CommandBase
    {
        #region Properties

        /// <summary>
        /// New name for the folder, subject to the same character and blank-name rules as folder
        /// creation.
        /// </summary>
        public string DisplayName;

        /// <summary>
        /// "0" moves the folder to the root; any other value is the ServerId of the new parent.
        /// </summary>
        public string ParentId;

        public string ServerId;

        public FolderUpdateStatus Status;

        public string SyncKey;

        #endregion

        #region Constructors

        public FolderUpdate()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Characters refused in DisplayName, because the name is spliced into a backslash path.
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
            // A name made only of spaces and dots, or one containing any InvalidChars character,
            // returns FieldInvalid before anything else is checked.
            if (ContainsInvalidCharacters(DisplayName, InvalidChars) || DisplayName.Trim(' ', '.').Length == 0)
            {
                Status = FolderUpdateStatus.FieldInvalid;
                return;
            }

            // "0" passes; any other key must equal the device's current key.
            if (SyncKey != "0" && SyncKey != Handler.Device.FolderSyncKey)
            {
                Status = FolderUpdateStatus.SyncKeyMismatch;
                return;
            }
            var folder = CommonOperations.GetFolder(ServerId, Handler.Device.Folders);

            if (folder == null)
            {
                // An unknown ServerId is reported as ParentDoesntExist.
                Status = FolderUpdateStatus.ParentDoesntExist;
                return;
            }
            else if (folder.Type != FolderType.UserCreatedMail && folder.Type != FolderType.UserCreatedGeneric)
            {
                // Only user-created folders may be renamed or moved.
                Status = FolderUpdateStatus.SpecialFolder;
                return;
            }

            // The standard top-level folders are refused by path even when they are typed as
            // user-created.
            switch (folder.Path.ToLowerInvariant())
            {
                case "\\inbox\\":
                case "\\deleted items\\":
                case "\\junk e-mail\\":
                case "\\drafts\\":
                case "\\sent items\\":
                    Status = FolderUpdateStatus.SpecialFolder;
                    return;
            }

            // Example: "\Work\Old\" given DisplayName "New" and ParentId "0" becomes "\New\". With
            // the ServerId of "\Archive\" as ParentId, it becomes "\Archive\New\".
            string newPath = null;
            if (ParentId == "0")
            {
                newPath = String.Format("\\{0}\\", DisplayName);
            }
            else
            {
                // The loop does not break, so if several folders share the ServerId, the last
                // match's path is used.
                foreach (var oldFolder in Handler.Device.Folders)
                {
                    if (oldFolder.ServerId.EqualsInvariant(ParentId))
                    {
                        newPath = oldFolder.Path + DisplayName + '\\';
                    }
                }

                // An unknown ParentId is reported as MailServerError without contacting the
                // server.
                if (newPath == null)
                {
                    Status = FolderUpdateStatus.MailServerError;
                    return;
                }
            }

            if (newPath.EqualsInvariant(folder.Path))
            {
                // Nothing changed so bail
                Status = FolderUpdateStatus.Success;
                // No server call is made and no new key is generated, so ToXml echoes back the
                // SyncKey the client sent.
                return;
            }
            
            try
            {
                // Both paths are passed without their outer backslashes, e.g. "Work" to "Jobs".
                RemoteWrapper.RenameFolder(Handler.User, Handler.User.EmailAddress, folder.Path.Trim('\\'), newPath.Trim('\\'));
                Handler.Device.FolderSyncKey = SyncKey = Guid.NewGuid().ToString("n");

                // oldPath is saved before folder.Path changes so that descendants can be matched
                // by it. Example: renaming "\Work\" to "\Jobs\" turns "\Work\Reports\" into
                // "\Jobs\Reports\". The trailing backslash keeps "\Work2\" from matching, and the
                // prefix test ignores case.
                var oldPath = folder.Path;
                folder.Path = newPath;
                foreach (var child in Handler.Device.Folders)
                {
                    if (child != folder && child.Path.StartsWith(oldPath, StringComparison.OrdinalIgnoreCase))
                        child.Path = newPath + child.Path.Substring(oldPath.Length);
                }
                // ParentId and DisplayName are stored only after the server rename has succeeded.
                folder.ParentId = ParentId;
                folder.DisplayName = DisplayName;
                this.Status = FolderUpdateStatus.Success;
            }
            catch (Exception ex)
            {
                // A message containing " already exists" maps to FolderExists; every other failure
                // is reported as FolderMissing.
                if (ex.Message.IndexOfInvariant(" already exists") > -1)
                {
                    Status = FolderUpdateStatus.FolderExists;
                }
                else
                {
                    Status = FolderUpdateStatus.FolderMissing;
                }
            }
        }

        public override void ToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("FolderUpdate", "FolderHierarchy");

            writer.WriteElementString("Status", "FolderHierarchy", ((int)Status).ToString());

            // The new SyncKey is written only on success.
            if (Status == FolderUpdateStatus.Success)
                writer.WriteElementString("SyncKey", "FolderHierarchy", this.SyncKey);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads SyncKey, DisplayName, ParentId and ServerId from the request. Other elements are
        /// ignored, and absent fields stay null.
        /// </summary>
        public static FolderUpdate FromXml(XmlTextReader reader, string elementName)
        {
            FolderUpdate result = new FolderUpdate();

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
                        case "serverid":
                            result.ServerId = reader.Value;
                            break;
                    }
                }
            }

            return result;
        }

        #endregion
    }
}

/*
 * Deletes a user-created folder at the client's request. FromXml reads SyncKey and ServerId.
 * Execute checks the key, finds the folder in Handler.Device.Folders and refuses special folders
 * before deleting it on the server, and ToXml returns Status plus, on success, the new hierarchy
 * key. The local folder list and FolderSyncKey change only after the server delete returns.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RenbeRix.HelperClasses;

namespace EvbeDex.ActiveSync
{
    public class FolderDelete : CommandBase
    {
        #region Properties

        /// <summary>
        /// ServerId of the folder to delete, resolved against Handler.Device.Folders through
        /// CommonOperations.GetFolder.
        /// </summary>
        public string ServerId;

        public FolderDeleteStatus Status;

        /// <summary>
        /// Holds the client's hierarchy key on input and the new key after a successful delete.
        /// </summary>
        public string SyncKey;

        #endregion

        #region Constructors

        public FolderDelete()
        {
        }

        #endregion

        #region Methods

        public override bool SaveLastRequest()
        {
            return true;
        }
        /// <summary>
        /// This command never waits, so a push has nothing to answer.
        /// </summary>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
        }

        public override void Execute()
        {
            // Same key rule as folder creation: "0" passes, and anything else must equal the
            // device's current key.
            if (SyncKey != "0" && SyncKey != Handler.Device.FolderSyncKey)
            {
                Status = FolderDeleteStatus.SyncKeyMismatch;
                return;
            }

            var folder = CommonOperations.GetFolder(ServerId, Handler.Device.Folders);
            if (folder == null)
            {
                // An unknown ServerId is reported as ParentDoesntExist.
                Status = FolderDeleteStatus.ParentDoesntExist;
                return;
            }
            else if (folder.Type != FolderType.UserCreatedMail && folder.Type != FolderType.UserCreatedGeneric)
            {
                // Only UserCreatedMail and UserCreatedGeneric folders may be deleted; every other
                // type is a special folder.
                Status = FolderDeleteStatus.SpecialFolder;
                return;
            }
            
            // A second guard by path refuses these standard top-level folders even when they are
            // typed as user-created. The path is lower-cased first, so "\Inbox\" matches as well.
            switch (folder.Path.ToLowerInvariant())
            {
                case "\\inbox\\":
                case "\\deleted items\\":
                case "\\junk e-mail\\":
                case "\\drafts\\":
                case "\\sent items\\":
                    Status = FolderDeleteStatus.SpecialFolder;
                    return;
            }

            try
            {
                // Trim removes the outer backslashes, so the server receives e.g. "Work\Reports".
                RemoteWrapper.DeleteFolder(Handler.User, Handler.User.EmailAddress, folder.Path.Trim('\\'), false);
                Handler.Device.FolderSyncKey = SyncKey = Guid.NewGuid().ToString("n");
                Handler.Device.Folders.Remove(folder);
                this.Status = FolderDeleteStatus.Success;
            }
            catch
            {
                // Every exception, whatever its cause, is reported as FolderMissing. The device
                // key and folder list are then still unchanged, because both are updated only
                // after DeleteFolder returns.
                Status = FolderDeleteStatus.FolderMissing;
            }
        }

        public override void ToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("FolderDelete", "FolderHierarchy");

            writer.WriteElementString("Status", "FolderHierarchy", ((int)Status).ToString());

            // The new SyncKey is written only on success.
            if (Status == FolderDeleteStatus.Success)
                writer.WriteElementString("SyncKey", "FolderHierarchy", this.SyncKey);
        
            writer.WriteEndElement();
        }

        /// <summary>
        /// Uses the same forward-reading parser pattern as the other folder commands. Only SyncKey
        /// and ServerId are read, and other elements are ignored.
        /// </summary>
        public static FolderDelete FromXml(XmlTextReader reader, string elementName)
        {
            FolderDelete result = new FolderDelete();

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

/*
 * Handles the ActiveSync MoveItems command. FromXml reads each Move element of a request into a
 * MoveRequest, Execute turns each request into one MoveResponse, and ToXml writes those responses
 * back in the same order. For each request, Execute resolves the source and destination folders on
 * the handler's device and finds the item among the source folder's mapped sync items. It then
 * moves the item through RemoteWrapper.MoveMessage, but only when both folders are user-created
 * mail folders. Moves must be filled before Execute runs, and Execute must fill Responses before
 * ToXml.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ZallaLio.Config;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ActiveSync;
using System.Xml;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace EvbeDex.ActiveSync
{
    public class MoveItems : CommandBase
    {
        public override bool SaveLastRequest()
        {
            return true;
        }

        /// <summary>
        /// Parsed requests, in document order. Execute adds exactly one response per request to
        /// Responses, so the two lists line up by index.
        /// </summary>
        protected List<MoveRequest> Moves = new List<MoveRequest>();
        protected List<MoveResponse> Responses = new List<MoveResponse>();

        public override void Execute()
        {

            // Each rejected request records its status and skips to the next one, so the remaining
            // moves in the batch are still tried.
            foreach (MoveRequest mreq in Moves)
            {
                ActiveSyncFolder srcFolder = CommonOperations.GetFolder(mreq.SrcFldId, Handler.Device.Folders);
                if (srcFolder == null)
                {
                    Responses.Add(new MoveResponse { SrcMsgId = mreq.SrcMsgId, Status = MoveStatus.MoveFailureSourceInvalid });
                    continue;
                }
                ActiveSyncFolder dstFolder = CommonOperations.GetFolder(mreq.DstFldId, Handler.Device.Folders);
                if (dstFolder == null)
                {
                    Responses.Add(new MoveResponse { SrcMsgId = mreq.SrcMsgId, Status = MoveStatus.MoveFailureDestinationFolderInvalid });
                    continue;
                }

                // With both folders resolved, their ServerIds index the device's mapped item
                // lists, and the source list is searched for the item below.
                List<SyncMetaItem> srcItems = Handler.Device.MappedSyncItems[srcFolder.ServerId];
                List<SyncMetaItem> dstItems = Handler.Device.MappedSyncItems[dstFolder.ServerId];


                SyncMetaItem smi = null;
                // Linear search by server id. The first match wins, and no match gives
                // MoveFailureUnable.
                foreach (SyncMetaItem i in srcItems)
                {
                    if (i.serverId == mreq.SrcMsgId)
                    {
                        smi = i;
                        break;
                    }
                }
                if (smi == null)
                {
                    Responses.Add(new MoveResponse { SrcMsgId = mreq.SrcMsgId, Status = MoveStatus.MoveFailureUnable });
                    continue;
                }

                FolderType srcType = CommonOperations.GetSimpleFolderType(srcFolder);
                FolderType dstType = CommonOperations.GetSimpleFolderType(dstFolder);

                // we can only handle email items right now
                if (srcType != FolderType.UserCreatedMail || dstType != FolderType.UserCreatedMail)
                {
                    Responses.Add(new MoveResponse { SrcMsgId = mreq.SrcMsgId, Status = MoveStatus.MoveFailureUnable });
                    continue;
                }

                UserData ud = Handler.User;
                string username = Handler.User.EmailAddress;
                // Backslashes at either end of both folder paths are trimmed before the remote
                // call. The user's own address is passed as owner of both the source and the
                // destination.
                string srcPath = srcFolder.Path.Trim('\\');

                uint dstGuid;
                // itemGuid must hold an unsigned decimal number for uint.Parse. The new id of the
                // moved message comes back through dstGuid.
                RemoteWrapper.MoveMessage(ud, username, srcPath, Handler.User.EmailAddress, dstFolder.Path.Trim('\\'), uint.Parse(smi.itemGuid), out dstGuid);


                // The destination id is reported as the decimal text of dstGuid, so 4017 becomes
                // "4017".
                Responses.Add(new MoveResponse { SrcMsgId = mreq.SrcMsgId, Status = MoveStatus.Success, DstMsgId = dstGuid.ToString() });
            }

        }

        /// <summary>
        /// MoveItems never sets IsAsync, so there is no waiting request for an asynchronous ping
        /// response to complete.
        /// </summary>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes one Response per entry in Responses, giving the numeric status code, the source
        /// id and the destination id, in the order the requests were processed.
        /// </summary>
        public override void ToXml(XmlTextWriter writer)
        {
            // <MoveItems>
            writer.WriteStartElement("MoveItems", "Move");
            foreach (MoveResponse mresp in Responses)
            {
                // <Response>
                writer.WriteStartElement("Response", "Move");
                // <Status>
                writer.WriteElementString("Status", "Move", ((int)mresp.Status).ToString());
                // <SrcMsgId>
                writer.WriteElementString("SrcMsgId", "Move", mresp.SrcMsgId);
                // <DstMsgId>
                writer.WriteElementString("DstMsgId", "Move", mresp.DstMsgId);
                writer.WriteEndElement(); // </Response>
            }
            writer.WriteEndElement(); // </MoveItems>

        }

        /// <summary>
        /// Reads until the closing element named elementName. Each Move element goes to LoadMove,
        /// which consumes the reader through its own closing tag, so this loop resumes after it.
        /// Names are compared in lower case, and other elements are skipped.
        /// </summary>
        public static MoveItems FromXml(XmlTextReader reader, string elementName)
        {
            MoveItems move = new MoveItems();


            string curElName = string.Empty;

            while (reader.Read())
            {
                // check for end element and break out before the next read
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    curElName = reader.Name;
                    switch (curElName.ToLowerInvariant())
                    {
                        case ("move"):
                            move.Moves.Add(LoadMove(reader));
                            break;
                        default:
                            break;
                    }
                }
            }

            return move;
        }

        /// <summary>
        /// Each text node is assigned to the most recently opened element. For example, text under
        /// SrcMsgId sets SrcMsgId. Unknown elements are ignored, any error while assigning is
        /// swallowed, and fields absent from the XML keep their defaults.
        /// </summary>
        private static MoveRequest LoadMove(XmlTextReader reader)
        {
            string curElName = string.Empty;
            MoveRequest mr = new MoveRequest();

            while (reader.Read())
            {
                // check for end element and break out before the next read
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("move"))
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    curElName = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (curElName.ToLowerInvariant())
                        {
                            case ("srcmsgid"):
                                mr.SrcMsgId = reader.Value;
                                break;
                            case ("srcfldid"):
                                mr.SrcFldId = reader.Value;
                                break;
                            case ("dstfldid"):
                                mr.DstFldId = reader.Value;
                                break;
                            default:
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return mr;
        }
    }
}

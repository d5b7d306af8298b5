using System;
using System.Xml;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// The SyncHdr of a device's SyncML message: versions, session and message ids, the server
    /// (Target) and device (Source) addresses, the credentials and the device's message size limit.
    /// </summary>
    [Serializable]
    public class xmlHeader
    {
        public string verDTD = "";
        public string verProto = "";
        public string sessionID = "";
        public int messageID;
        public string targetLocURI = "";
        public string sourceLocURI = "";
        public string sourceLocName = "";
        public string respURI = "";
        public string credFormat = "";
        public string credType = "";
        public string credData = "";
        public string nextNonce = "";
        /// <summary>
        /// The largest message the device accepts, in bytes; 0 when it names no limit.
        /// </summary>
        public int maxMsgSize;

        /// <summary>
        /// Reads a SyncHdr element; element names are matched without regard to case or namespace.
        /// </summary>
        public static xmlHeader Parse(XmlNode syncHdr)
        {
            xmlHeader h = new xmlHeader();
            h.verDTD = SyncML.ChildText(syncHdr, "VerDTD");
            h.verProto = SyncML.ChildText(syncHdr, "VerProto");
            h.sessionID = SyncML.ChildText(syncHdr, "SessionID");
            int.TryParse(SyncML.ChildText(syncHdr, "MsgID"), out h.messageID);
            h.targetLocURI = SyncML.ChildText(SyncML.Child(syncHdr, "Target"), "LocURI");
            XmlNode source = SyncML.Child(syncHdr, "Source");
            h.sourceLocURI = SyncML.ChildText(source, "LocURI");
            h.sourceLocName = SyncML.ChildText(source, "LocName");
            h.respURI = SyncML.ChildText(syncHdr, "RespURI");

            XmlNode cred = SyncML.Child(syncHdr, "Cred");
            if (cred != null)
            {
                XmlNode credMeta = SyncML.Child(cred, "Meta");
                h.credFormat = SyncML.ChildText(credMeta, "Format");
                h.credType = SyncML.ChildText(credMeta, "Type");
                h.credData = SyncML.ChildText(cred, "Data");
            }

            XmlNode meta = SyncML.Child(syncHdr, "Meta");
            h.nextNonce = SyncML.ChildText(meta, "NextNonce");
            int.TryParse(SyncML.ChildText(meta, "MaxMsgSize"), out h.maxMsgSize);
            return h;
        }
    }
}

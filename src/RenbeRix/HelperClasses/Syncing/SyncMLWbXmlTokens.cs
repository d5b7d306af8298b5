using System;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// The WBXML tokens of SyncML messages (SyncML Representation Protocol 1.1/1.2): page 0 the
    /// SyncML tags, page 1 the meta information tags (namespace syncml:metinf).
    /// </summary>
    public static class SyncMLWbXmlTokens
    {
        private static readonly WbXmlTokenProvider provider = new WbXmlTokenProvider(
            new CodePage("SYNCML:SYNCML1.1",
                "Add", "Alert", "Archive", "Atomic", "Chal", "Cmd", "CmdID", "CmdRef", "Copy", "Cred", "Data", "Delete",
                "Exec", "Final", "Get", "Item", "Lang", "LocName", "LocURI", "Map", "MapItem", "Meta", "MsgID", "MsgRef",
                "NoResp", "NoResults", "Put", "Replace", "RespURI", "Results", "Search", "Sequence", "SessionID", "SftDel",
                "Source", "SourceRef", "Status", "Sync", "SyncBody", "SyncHdr", "SyncML", "Target", "TargetRef", null,
                "VerDTD", "VerProto", "NumberOfChanges", "MoreData", "Field", "Filter", "Record", "FilterType",
                "SourceParent", "TargetParent", "Move", "Correlator"),
            new CodePage("syncml:metinf",
                "Anchor", "EMI", "Format", "FreeID", "FreeMem", "Last", "Mark", "MaxMsgSize", "Mem", "MetInf", "Next",
                "NextNonce", "SharedMem", "Size", "Type", "Version", "MaxObjSize", "FieldLevel"));

        public static WbXmlTokenProvider Get()
        {
            return provider;
        }
    }
}

using System;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// The WBXML tokens of SyncML device information (DevInf 1.1/1.2, namespace syncml:devinf),
    /// carried as opaque data inside a message's Data.
    /// </summary>
    public static class DevInfWbXmlTokens
    {
        private static readonly WbXmlTokenProvider provider = new WbXmlTokenProvider(
            new CodePage("syncml:devinf",
                "CTCap", "CTType", "DataStore", "DataType", "DevID", "DevInf", "DevTyp", "DisplayName", "DSMem", "Ext",
                "FwV", "HwV", "Man", "MaxGUIDSize", "MaxID", "MaxMem", "Mod", "OEM", "ParamName", "PropName", "Rx",
                "Rx-Pref", "SharedMem", "MaxSize", "SourceRef", "SwV", "SyncCap", "SyncType", "Tx", "Tx-Pref", "ValEnum",
                "VerCT", "VerDTD", "XNam", "XVal", "UTC", "SupportNumberOfChanges", "SupportLargeObjs", "Property",
                "PropParam", "MaxOccur", "NoTruncate", null, "Filter-Rx", "FilterCap", "FilterKeyword", "FieldLevel",
                "SupportHierarchicalSync"));

        public static WbXmlTokenProvider Get()
        {
            return provider;
        }
    }
}

using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// One field of a bulk settings update: GlobalUpdater reads field (domain updates) or
    /// userField (user updates) and takes the value from the slot that matches the field's type.
    /// </summary>
    [Serializable]
    public class GlobalUpdate
    {
        public GlobalUpdateFieldType field;
        public GlobalUserUpdateFieldType userField;
        public bool boolValue;
        public int intValue;
        public string strValue = "";
    }
}

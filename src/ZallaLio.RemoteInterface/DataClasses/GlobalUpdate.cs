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

        public GlobalUpdate() { }
        public GlobalUpdate(GlobalUpdateFieldType field, bool value) { this.field = field; boolValue = value; }
        public GlobalUpdate(GlobalUpdateFieldType field, int value) { this.field = field; intValue = value; }
        public GlobalUpdate(GlobalUpdateFieldType field, string value) { this.field = field; strValue = value; }
        public GlobalUpdate(GlobalUserUpdateFieldType userField, bool value) { this.userField = userField; boolValue = value; }
        public GlobalUpdate(GlobalUserUpdateFieldType userField, int value) { this.userField = userField; intValue = value; }
        public GlobalUpdate(GlobalUserUpdateFieldType userField, string value) { this.userField = userField; strValue = value; }
    }
}

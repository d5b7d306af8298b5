/*
 * Holds one extra contact field: an ID, a fixed sort index, a localization key and a string value
 * that is never null. Create is a static shortcut to the constructor.
 */
using System;
using System.Xml.Serialization;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Class to handle a contacts extra data on a user
	/// </summary>
    [Serializable]
    public class ContactDataField
	{
        private int m_uniqueID;

        private int m_sortIndex;

        private string m_localizationKey;

        private string m_value;
        public ContactData.Category Category;

        public ContactDataField(int uniqueID, int sortIndex, string localizationKey)
        {
            m_uniqueID = uniqueID;
            m_sortIndex = sortIndex;
            m_localizationKey = localizationKey;

            // Goes through the Value setter, so a new field starts with an empty string.
            Value = string.Empty;
        }

        public static ContactDataField Create(int uniqueID, int sortIndex, string localizationKey)
        {
            return new ContactDataField(uniqueID, sortIndex, localizationKey);
        }
        
        
        public string Value
        {
            get { return m_value; }
            set 
            {
                // Null is stored as string.Empty, so readers of Value need no null check.
                if (value == null)
                    m_value = string.Empty;
                else
                    m_value = value;
            }
        }

        public string LocalizationKey
        {
            get { return m_localizationKey; }
            set { m_localizationKey = value; }
        }

        public int ID
        {
            get { return m_uniqueID; }
            set { m_uniqueID = value; }
        }

        /// <summary>
        /// Read-only after construction, unlike ID and LocalizationKey, which have setters.
        /// </summary>
        public int SortIndex
        {
            get { return m_sortIndex; }
        }
    }
}

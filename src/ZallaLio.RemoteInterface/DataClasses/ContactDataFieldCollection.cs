using System;
using System.Collections;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Contains a collection of ContactDataFields
    /// </summary>
    [Serializable]
    public class ContactDataFieldCollection : IEnumerable, IComparer
    {
        private int m_uniqueID;
        private ArrayList m_fields;
        private string m_localizationKey;
        private ContactData.Category m_category;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uniqueID">The unique ID for this grouping of fields (100,200, etc..)</param>
        /// <param name="localizationKey">The localization key for the display title of this category</param>
        /// <param name="category">The contact group category</param>
        public ContactDataFieldCollection(int uniqueID, string localizationKey, ContactData.Category category)
        {
            m_uniqueID = uniqueID;
            m_fields = new ArrayList();
            m_localizationKey = localizationKey;
            m_category = category;
        }

        /// <summary>
        /// The localization key for the display title of this category
        /// </summary>
        public string LocalizationKey
        {
            get { return m_localizationKey; }
        }

        /// <summary>
        /// The unique ID for this grouping of fields (100,200, etc..)
        /// </summary>
        public int ID
        {
            get { return m_uniqueID; }
        }

        /// <summary>
        /// The contact group category
        /// </summary>
        public ContactData.Category Category
        {
            get { return m_category; }
        }

        /// <summary>
        /// Adds a new ContactDataField to the collection
        /// </summary>
        /// <param name="field">the field to add</param>
        public void Add(ContactDataField field)
        {
            // Fields are unique by ID; adding a duplicate is silently ignored and the first field
            // added is kept.
            bool exists = false;
            foreach (ContactDataField f in m_fields)
            {
                if (f.ID == field.ID)
                {
                    exists = true;
                    break;
                }
            }
            if (!exists)
            {
                m_fields.Add(field);
                // The category is stamped only on a field that was actually added, so a rejected
                // duplicate keeps its own category.
                field.Category = m_category;
            }
        }

        /// <summary>
        /// Whether this collection contains the specified field by key
        /// </summary>
        /// <param name="key">field to check</param>
        public bool Contains(string key)
        {
            foreach (ContactDataField cdf in m_fields)
            {
                // Keys match case-insensitively, so a null key or a field with a null key throws.
                if (cdf.LocalizationKey.ToLower() == key.ToLower())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Whether this collection contains the specified field by id
        /// </summary>
        /// <param name="id">field to check</param>
        public bool Contains(int id)
        {
            foreach (ContactDataField cdf in m_fields)
            {
                if (cdf.ID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a field by key in this collection
        /// </summary>
        /// <param name="key">field to retrieve</param>
        /// <returns>ContactDataField containing the value, null if it doesn't exist</returns>
        public ContactDataField GetField(string key)
        {
            foreach (ContactDataField cdf in m_fields)
            {
                // Same case-insensitive match as Contains; the first match in insertion or sort
                // order is returned.
                if (cdf.LocalizationKey.ToLower() == key.ToLower())
                    return cdf;
            }
            return null;
        }

        /// <summary>
        /// Gets a field by id in this collection
        /// </summary>
        /// <param name="id">field to retrieve</param>
        /// <returns>ContactDataField containing the value, null if it doesn't exist</returns>
        public ContactDataField GetField(int id)
        {
            foreach (ContactDataField cdf in m_fields)
            {
                if (cdf.ID == id)
                    return cdf;
            }
            return null;
        }

        /// <summary>
        /// Gets the enumerator for the collection
        /// </summary>
        /// <returns>IEnumerator</returns>
        public IEnumerator GetEnumerator()
        {
            return m_fields.GetEnumerator();
        }

        /// <summary>
        /// Sorts the fields
        /// </summary>
        public void Sort()
        {
            m_fields.Sort(this);
        }

        public int Compare(Object x, Object y)
        {
            // Subtraction gives ascending SortIndex order, for example 3 and 7 give -4. This stays
            // correct only while the difference fits in an int.
            return ((ContactDataField)x).SortIndex - ((ContactDataField)y).SortIndex;
        }
    }
}

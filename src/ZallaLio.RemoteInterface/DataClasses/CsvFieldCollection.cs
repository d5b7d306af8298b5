using System;
using System.Collections;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Contains a collection of ContactDataFields
    /// </summary>
    [Serializable]
    public class CsvFieldCollection : IEnumerable, IComparer
    {
        private int m_uniqueID;
        private ArrayList m_fields;
        private string m_localizationKey;
        private ContactData.Category m_category;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fields">The ContactDataFieldCollection to create from</param>
        public CsvFieldCollection(ContactDataFieldCollection fields)
        {
            // Only the group's ID, key and category are copied; the collection starts with no
            // fields.
            m_uniqueID = fields.ID;
            m_fields = new ArrayList();
            m_localizationKey = fields.LocalizationKey;
            m_category = fields.Category;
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
        /// The amount of fields contained in the collection
        /// </summary>
        public int Count
        {
            get { return m_fields.Count; }
        }

        /// <summary>
        /// Adds a new CsvField to the collection
        /// </summary>
        /// <param name="field">the field to add</param>
        public void Add(CsvField field)
        {
            // Duplicates are detected by the CsvField's own ID, while lookups below match on
            // MatchingField.
            bool exists = false;
            foreach (CsvField f in m_fields)
            {
                if (f.ID == field.ID)
                {
                    exists = true;
                    break;
                }
            }
            if (!exists)
                m_fields.Add(field);
        }

        /// <summary>
        /// Adds a range of CSV Fields to the collection
        /// </summary>
        /// <param name="fields">The fields to add</param>
        public void AddRange(CsvField[] fields)
        {
            // Unlike Add, this appends without any duplicate check.
            m_fields.AddRange(fields);
        }

        /// <summary>
        /// Whether this collection contains the specified field by id
        /// </summary>
        /// <param name="id">field to check</param>
        /// <returns>Whether this collection contains the specified field</returns>
        public bool Contains(int id)
        {
            foreach (CsvField f in m_fields)
            {
                // A field whose MatchingField is null throws here.
                if (f.MatchingField.ID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Whether this collection contains the specified field by key
        /// </summary>
        /// <param name="key">field to check</param>
        /// <returns>Whether this collection contains the specified field</returns>
        public bool Contains(string key)
        {
            foreach (CsvField f in m_fields)
            {
                // Keys match case-insensitively against the matching contact field, so a null key
                // throws.
                if (f.MatchingField.LocalizationKey.ToLower() == key.ToLower())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a field by key in this collection
        /// </summary>
        /// <param name="key">field to retrieve</param>
        /// <returns>CsvField containing the value, null if it doesn't exist</returns>
        public CsvField GetField(string key)
        {
            foreach (CsvField f in m_fields)
            {
                if (f.MatchingField.LocalizationKey.ToLower() == key.ToLower())
                    return f;
            }
            return null;
        }

        /// <summary>
        /// Gets a field by id in this collection
        /// </summary>
        /// <param name="id">field to retrieve</param>
        /// <returns>CsvField containing the value, null if it doesn't exist</returns>
        public CsvField GetField(int id)
        {
            foreach (CsvField f in m_fields)
            {
                if (f.MatchingField.ID == id)
                    return f;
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

        /// <summary>
        /// ArrayList sort comparer
        /// </summary>
        /// <param name="x">first field</param>
        /// <param name="y">second field</param>
        /// <returns>int that is the result of the comparison</returns>
        public int Compare(Object x, Object y)
        {
            // Orders by the matching field's SortIndex, ascending, by subtraction. For example, 3
            // and 7 give -4.
            return ((CsvField)x).MatchingField.SortIndex - ((CsvField)y).MatchingField.SortIndex;
        }
    }
}

using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Holds one imported CSV column: the header as uploaded, a sample value, and the field it is
    /// mapped to. All four strings start empty, never null.
    /// </summary>
    [Serializable]
    public class CsvField
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvField"/> class.
        /// </summary>
        public CsvField()
        {

        }

        #endregion

        #region Members

        /// <summary>
        /// Gets or sets the uploaded field.
        /// </summary>
        /// <value>The uploaded field.</value>
        public string uploadedField = string.Empty;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string value = string.Empty;

        /// <summary>
        /// Gets or sets the mapped field.
        /// </summary>
        /// <value>The mapped field.</value>
        public string mappedField = string.Empty;

        /// <summary>
        /// Gets or sets the GUID.
        /// </summary>
        /// <value>The GUID.</value>
        public string guid = string.Empty;

        /// <summary>
        /// The field's ID, by which CsvFieldCollection.Add keeps one field per ID.
        /// </summary>
        public int ID;

        /// <summary>
        /// The contact field this column is mapped to.
        /// </summary>
        public ContactDataField MatchingField;

        public string UploadedField { get { return uploadedField; } set { uploadedField = value; } }
        public string Value { get { return value; } set { this.value = value; } }
        public string MappedField { get { return mappedField; } set { mappedField = value; } }
        public string Guid { get { return guid; } set { guid = value; } }

        #endregion
    }
}

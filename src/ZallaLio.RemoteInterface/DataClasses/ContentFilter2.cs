using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Summary description for ContentFilter2.
    /// </summary>
    [Serializable]
    public class ContentFilter2
    {
        public ContentFilterFieldType2 field;
        public ContentFilterType2 type;
        public string[] searchArguments;
        /// <summary>
        /// The constructor does not set this, so it stays 0 until assigned.
        /// </summary>
        public int idGroup;
        /// <summary>
        /// Whether this filter uses wildcards in the comparison or not
        /// </summary>
        public bool wildcard = false;
        /// <summary>
        /// Whether logical not should be applied to the results of this filter
        /// </summary>
        public bool ApplyLogicalNot = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="searchArguments">The search arguments to use for the filter</param>
        /// <param name="field">The string presentation of the field type value</param>
        /// <param name="type">The string presentation of the content type value</param>
        public ContentFilter2(string[] searchArguments, string field, string type)
        {
            this.searchArguments = searchArguments;
            // An unknown name throws ArgumentException from Enum.Parse. Matching ignores case, and
            // numeric strings are also accepted.
            this.field = GetField(field);
            this.type = GetContentType(type);
        }

        private ContentFilterFieldType2 GetField(string field)
        {
            return (ContentFilterFieldType2)Enum.Parse(typeof(ContentFilterFieldType2), field, true);
        }

        private ContentFilterType2 GetContentType(string type)
        {
            return (ContentFilterType2)Enum.Parse(typeof(ContentFilterType2), type, true);
        }

    	public ContentFilterType2 FilterType { get { return type; } set { type = value; } }
    	public string[] SearchArguments { get { return searchArguments; } set { searchArguments = value; } }
    }
}

/*
 * Holds one content filter condition: the field tested, the kind of test, the search arguments,
 * and flags for wildcard matching and negation. The string constructors parse names into the two
 * enums.
 */
using System;

namespace ZallaLio.Config.ContentFilters
{
	[Serializable]
	public class ContentFilter2
	{
		public ContentFilterType2 type;
		
		public ContentFilterFieldType2 field;

		public string[] searchArguments;

		public bool wildCard;

		public bool ApplyLogicalNot;
		
		public ContentFilter2(string field, string type)
		{
			this.field = GetField(field);
			this.type = GetContentType(type);
			// Starts with an empty array rather than null, so SearchArguments can be iterated
			// without a null check.
			searchArguments = new string[] { };
		}

		public ContentFilter2(string[] searchArgs, string field, string type)
		{
			searchArguments = searchArgs;
			this.field = GetField(field);
			this.type = GetContentType(type);
		}

		public ContentFilter2(string[] searchArgs, ContentFilterFieldType2 field, ContentFilterType2 type)
		{
			this.searchArguments = searchArgs;
			this.field = field;
			this.type = type;
		}

        /// <summary>
        /// Parses ignoring case, so "subject" and "SUBJECT" give the same member; an unknown name
        /// throws instead of falling back to a default.
        /// </summary>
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

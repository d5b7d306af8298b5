using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Keeps track of the logical association of filters and the actions to execute
    /// </summary>
    [Serializable]
    public class ContentFilterGroup
    {
        /// <summary>
        /// Group ID
        /// </summary>
        public int id = 0;
        /// <summary>
        /// Name
        /// </summary>
        public string title = "";
        /// <summary>
        /// The match type for comparison of filters in this group
        /// </summary>
        /// <remarks>Defaults to ContentFilterGroupMatchType.And</remarks>
        public ContentFilterGroupMatchType matchType = ContentFilterGroupMatchType.And;
        /// <summary>
        /// The actions to execute when this group is matched
        /// </summary>
        public ContentFilterAction2[] actions = new ContentFilterAction2[0];
        /// <summary>
        /// The filters that compose this group for comparison
        /// </summary>
        public ContentFilter2[] filters = new ContentFilter2[0];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Group ID</param>
        /// <param name="title">Name</param>
        public ContentFilterGroup(int id, string title)
        {
            // This overload leaves matchType at its default of And.
            this.id = id;
            this.title = title;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Group ID</param>
        /// <param name="title">Name</param>
        /// <param name="matchType">Group match type</param>
        public ContentFilterGroup(int id, string title, ContentFilterGroupMatchType matchType)
        {
            this.id = id;
            this.title = title;
            // In both constructors, actions and filters start as empty arrays rather than null.
            this.matchType = matchType;
        }

    	public int ID { get { return id; } set { id = value; } }
    	public ContentFilter2[] Filters { get { return filters; } set { filters = value; } }
    	public ContentFilterAction2[] Actions { get { return actions; } set { actions = value; } }
    }
}

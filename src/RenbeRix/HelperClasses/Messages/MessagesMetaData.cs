/*
 * Holds the messages grid's serializable state: folder, filters, sorting, sharing and the search
 * query. The search query always exists after construction, and the ResourceOwnerEmail setter
 * relies on that.
 */
using System;
using System.Globalization;
using System.Web;
using ZallaLio.Config;
using ZallaLio.Config.Searching;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.GridColumn;
using ZallaLio.RemoteInterface.Sharing;


namespace RenbeRix.HelperClasses.Messages
{
    /// <summary>
    /// A serializable collection of data to store all information 
    /// about the state of the messages grid.
    /// </summary>
    [ Serializable ]
    public class MessagesMetaData
    {
        public MessagesMetaData ()
        {
            if (Global.CurrentUser != null)
            {
                this.CurrentUser = Global.CurrentUser;
				// _resourceOwnerEmail is still unset here, so the query starts with the current
				// user's address. With no user it starts with "unknown".
				this.SearchQuery = new EmailSearchQuery( ResourceOwnerEmail == null || CurrentUser.EmailAddress == ResourceOwnerEmail ? CurrentUser.EmailAddress : ResourceOwnerEmail );
			}
			else
			{
				this.SearchQuery = new EmailSearchQuery( ResourceOwnerEmail ?? "unknown" );
			}
        }

        #region Properties

		public string ResourceOwnerEmail
		{
			get { return _resourceOwnerEmail; }
			set
			{
				// The query is retargeted on every set, so a later owner change updates the
				// search.
				_resourceOwnerEmail = value;
				this.SearchQuery.SearchersEmailAddress = value;
			}
		}

        public string SortString
        {
            get { return this._sortString; }
            set
            {
				// Setting the same string twice flips the direction. "Date" gives ascending,
				// "Date" again gives descending, and a third "Date" gives ascending. Any different
				// string resets to ascending.
				if (_sortString == value)
				{
					SortAscending = !SortAscending;
				}
				else
				{
					SortAscending = true;
				}
				_sortString = value;
            }
        }

        public MessageSortType SortType
        {
            get 
            {
                // Derived anew on each read, so it follows SortString.
                return Misc.Utility.GetMessageSortType( SortString );
            }
        }

        #endregion

        #region Fields
		private string _resourceOwnerEmail;
        private string _sortString;

        public bool AutoMarkAsRead;
        public CultureInfo Culture;
        public UserData CurrentUser;
        public FilterOption FilterForwarded;
        public FilterOption FilterRead;
        public FilterOption FilterReplied;
        public Folder Folder;
        public bool IsShared;
        public long LastSearchTime;
        public string ResourceOwnerName;
        public string SearchCacheKey;
        public EmailSearchQuery SearchQuery;
        public int SearchTime;
        public ShareAccess SharingAccess;
        public bool ShowAttachmentsOnly;
        public bool ShowFlaggedItemsOnly;
        public bool ShowLinkedToTaskItemsOnly;
        public string SkinPath;
        public bool SortAscending;
        #endregion
    }
}

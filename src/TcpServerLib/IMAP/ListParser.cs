using System;
using System.Collections;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Common;

namespace TcpServerLib.IMAP
{
	/// <summary>
	/// Imitates an IMAP List command implementation.
	/// </summary>
	public class ListParser
	{

		#region Fields

		private static Mailman mailman;
		private User user;

		private bool subscriptionsOnly = false;

		private ArrayList subscribedList = new ArrayList();
		private ArrayList mailboxList = new ArrayList();
		private string userName	= "";

		private MailboxManager mm = null;	/// 連接信箱的物件

		#endregion

		#region Get Property

		private static Mailman Mailman
		{
			get
			{
				if (mailman == null)
				{
					mailman = Mailman.Get();
				}
				return mailman;
			}
		}

		private User User
		{
			get
			{
				if (user == null)
				{
					// The user is loaded lazily by name. If the lookup fails, user stays null and
					// the lookup is tried again on the next read.
					Mailman.GetUser(userName , out user);
				}
				return user;
			}
		}

		#endregion

		/// <summary>
		/// Constructs the parser, giving it the user's MailboxManager and a value indicating
		/// if subscriptions only should be kept track of.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="mm">User's mailbox manager.</param>
		/// <param name="subscriptionsOnly">Do subscriptions only?</param>
		public ListParser( string userName , MailboxManager mm , bool subscriptionsOnly)
		{
			this.userName = userName;
			this.mm = mm;
			this.subscriptionsOnly = subscriptionsOnly;

			/// 取得信箱使用者的信箱名稱
			string strUserName = EvbeDex.Common.Parser.StripDomain(userName);

			/// 使用MailboxManager加入郵箱列表(MailboxList)的值
			Mailbox theBox = null;
			EvbeDex.ZallaLio.MailStore.MailboxInfo info;

            /// 人工加入信箱所有的Mailbox，並更新Unseen的數量
            foreach (EvbeDex.ZallaLio.MailStore.MailboxInfo mbInfo in mm.MailboxNames)
            {
                info = mbInfo;
                theBox = mm.GetMailbox(info.name);
                if (theBox != null)
                    mailboxList.Add(new MailboxWrapper(info.name, theBox.GetUnseenCount()));
            }

			/// 人工加入信箱訂閱過的Mailbox清單
			foreach( string mbName in mm.SubscribedList.Clone() as ArrayList )
			{
				theBox = mm.GetMailbox( mbName );
				if( theBox != null )
					this.subscribedList.Add( new MailboxWrapper(mbName , theBox.GetUnseenCount() ) );
			}

			/// 將使用者自己的Shared Folder列為IMAP的Folders中
			try
			{
				MailboxManager targetMailboxManager = null;
				Mailbox targetMailbox = null;
				foreach (ZallaLio.Config.Sharing.ShareConnector sc in this.User.ShareConnectors)
				{
					if (sc.Type == ZallaLio.Config.Sharing.ShareType.Folder)
					{
						// 取得Shared Folder的寫入權限
						string userAddr = String.Format("{0}@{1}" , sc.OwnerUsername , strUserName);
						Mailman.GetMailboxManager( userAddr , out targetMailboxManager );
                        if (targetMailboxManager != null)
                        {
                            targetMailbox = targetMailboxManager.GetMailbox(sc.ItemOriginalName);
                            if (targetMailbox != null && Mailman.IsAllowedAccessToSharedMailbox(this.userName, sc, targetMailbox))
                            {
                                // 增加使用者本身Mailbox之間的共享便利connector，讓使用者不需要用管理者帳號登入，
                                // 就在自己的一般條件下享受share Folders的權限
                                int unseenCount = targetMailbox.GetUnseenCount();
                                mailboxList.Add(new MailboxWrapper(sc.ItemFriendlyName, unseenCount));
                                if (sc.Subscribed == true)
                                {
                                    subscribedList.Add(new MailboxWrapper(sc.ItemFriendlyName, unseenCount));
                                }
                            }
                        }
					}

				}
			}
			catch
			{}
		}

		/// <summary>
		/// By default, not only is this structure keeping track of if a mailbox has messages
		/// in it, but this structure also keeps track of the name of the mailbox and what
		/// the flag for it should be when returning a list.
		/// </summary>
		public class MailboxWrapper
		{
            private int unseenCount = 0;

			public string Name { get { return this.name; } }

			public string MarkedFlag {
				get {
                    // A mailbox is flagged \Marked only while it has unseen messages.
                    return (unseenCount > 0) ? "\\Marked" : "\\Unmarked";
				}
			}

			private string name	 = "";
			private string nameUp = "";
			
			/// <summary>
			/// Mailbox object.
			/// </summary>
			/// <param name="name">Mailbox name.</param>
			/// <param name="unseenCount">Number of unseen messages in the mailbox.</param>
			public MailboxWrapper( string name , int unseenCount )
			{
                /// 以/來區分信箱目錄，確保Outlook 讀到的是/
				this.name = name.Replace("\\" , "/");

				nameUp = this.name.ToUpperInvariant();
				this.unseenCount = unseenCount;
			}

			/// <summary>
			/// Compares the given string to see if it matches this mailbox and should be
			/// returned in a LIST command.
			/// </summary>
			/// <param name="matchStr">String to match.</param>
			/// <returns>If the mailbox matches.</returns>
			public bool MatchPercent( string matchStr)
			{
				if(  nameUp.StartsWith(matchStr.ToUpperInvariant()) == false )
					return false;

				// mailbox is too far down the tree?
				if( nameUp.LastIndexOf( '/' ) > matchStr.Length ) 
					return false;

				return true;
			}

			/// <summary>
			/// Just determines if the mailbox name matches the start of a given string.
			/// </summary>
			/// <param name="matchStr">String that the mailbox should match the start of.</param>
			public bool MatchStar( string matchStr)
			{
				return nameUp.StartsWith(matchStr.ToUpperInvariant());
			}

			/// <summary>
			/// Determines if the mailbox matches a string exactly.
			/// </summary>
			/// <param name="matchStr">String to match against.</param>
			public bool MatchExact( string matchStr)
			{
				return nameUp == matchStr.ToUpperInvariant();
			}

		}
		
		/// <summary>
		/// When stripping to hierarchy, use this to strip off the ending.
		/// </summary>
		/// <param name="matchStr">String to strip.</param>
		/// <returns>Hierarchy stripped string.</returns>
		private string StripToHierarchy( string matchStr , char delimeter )
		{
			int pos = matchStr.LastIndexOf( delimeter );
			
			// With no delimiter, or one only at position 0, the prefix is empty, so "%" matches
			// top-level names.
			if( pos == -1 || pos == 0 ) /// 尚未找到正確的字元，或只找到位置在 所有字串中第一個字母
				return "";
			
			return matchStr.Substring(0, pos) + delimeter;
		}

		/// <summary>
		/// Gets a formatted return line that can be sent in response to a client's list
		/// command.
		/// </summary>
		/// <param name="reference">Root name specified in list command.</param>
		/// <param name="mailboxName">Mailbox name specified in the list command.</param>
		/// <returns>ArrayList containing strings that are formatted correctly for a list
		/// response.</returns>
		public ArrayList List(string reference , string mailboxName)
		{

			/// 決定List的來源是被訂閱過的，或是所有目錄
			string cmdStart = (this.subscriptionsOnly == true)?"* LSUB":"* LIST";
			ArrayList retStr = new ArrayList();

			/// Outlook IMAP does an empty sequence to see if the mail server is IMAP4rev1
			if (mailboxName.Length == 0)
			{
				retStr.Add(cmdStart + " (\\Noselect) \"/\" \"\"\r\n");
				return retStr;
			}
            
			/// 指定要搜尋的信箱名稱清單(Subscribed or not).
			
			ArrayList wrappedList = (this.subscriptionsOnly == true)?this.subscribedList:this.mailboxList;
			
			//只是在為比對做準備
			/// 連接Reference 到 mailboxName
			string matchStr = Combine(reference,mailboxName).ToUpperInvariant();
					
			// does the requested name end with a "%" which will return tree-wise?
			if (matchStr.EndsWith("%"))
			{
                matchStr = StripToHierarchy(matchStr, '/');
				foreach (MailboxWrapper mw in wrappedList)
					if (mw.MatchPercent(matchStr))
						retStr.Add(string.Format("{0} ({1}) \"/\" \"{2}\"\r\n" , cmdStart , mw.MarkedFlag , mw.Name));
			}
			else if (matchStr.EndsWith("*")) // does the requested name end with a "*"?
			{
				// Every '*' is removed, not only the trailing one, and what is left is used as a
				// plain prefix.
				matchStr = matchStr.Replace("*" , "");
				foreach (MailboxWrapper mw in wrappedList)
					if (mw.MatchStar(matchStr))
						retStr.Add(string.Format("{0} ({1}) \"/\" \"{2}\"\r\n" , cmdStart , mw.MarkedFlag , mw.Name));
			}
			else // it's an exact match
				foreach (MailboxWrapper mw in wrappedList)
					if (mw.MatchExact(matchStr))
					{
						retStr.Add(string.Format("{0} ({1}) \"/\" \"{2}\"\r\n" , cmdStart , mw.MarkedFlag , mw.Name));
						break;
					}
			return retStr;
		}

		/// <summary>
		/// Combines the reference string sent with the list command to the mailbox name sent with the
		/// list command.
		/// </summary>
		/// <param name="reference">Reference sent in LIST command.</param>
		/// <param name="mailboxName">Mailbox names sent in LIST command.</param>
		private string Combine( string reference , string mailboxName )
		{
			if( reference.Length == 0)
				return mailboxName;
			
			// No '/' is added before a name that starts with '*', so "INBOX" with "*" becomes
			// "INBOX*".
			if (reference.EndsWith("/") == false && mailboxName.StartsWith("*") == false)
				reference += "/";
			
			if( mailboxName.StartsWith("/") == true )
				mailboxName = mailboxName.Substring( 1 );

			return reference + mailboxName;
		}

	}
}

using System.Web;
using EvbeDex.Common.RSS;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix
{
	/// <summary>
	/// The session values the pages written against the older helpers read and set: the skin, the
	/// user's address book, and where the user came from.
	/// </summary>
	public partial class Global
	{
		/// <summary>
		/// The skin (theme) of the session, as CustomPage chooses it on each page.
		/// </summary>
		public static string SelectedSkin
		{
			get
			{
				string skin = HttpContext.Current.Session["Theme"] as string;
				if (string.IsNullOrEmpty(skin))
				{
					skin = SkinHelper.GetTheme();
					HttpContext.Current.Session["Theme"] = skin;
				}
				return skin;
			}
			set { HttpContext.Current.Session["Theme"] = value; }
		}

		/// <summary>
		/// The virtual path of the selected skin's folder, ending in "/".
		/// </summary>
		public static string SelectedSkinVPath
		{
			get { return WebPath.VirtualSkinPath + SelectedSkin + "/"; }
		}

		/// <summary>
		/// The current user's contacts, loaded once a request (so that what the service holds shows on
		/// the next page) and replaced by the pages that edit them.
		/// </summary>
		public static ContactData[] AddressBook
		{
			get
			{
				ContactData[] contacts = HttpContext.Current.Items["--AddressBook--"] as ContactData[];
				if (contacts == null && CurrentUser != null)
				{
					contacts = GetUserAddressBook().GetContacts();
					HttpContext.Current.Items["--AddressBook--"] = contacts;
				}
				return contacts;
			}
			set { HttpContext.Current.Items["--AddressBook--"] = value; }
		}

		public static HelperClasses.Contacts.AddressBook GetUserAddressBook()
		{
			return HelperClasses.Contacts.AddressBook.LoadUserAddressBook(CurrentUser.EmailAddress);
		}

		/// <summary>
		/// The message list the user last viewed; the user's inbox until a page sets it.
		/// </summary>
		public static string LastMessageURL
		{
			get { return HttpContext.Current.Session["LastMessageURL"] as string ?? WebPath.VirtualAppPath + "Main/" + ZallaLioPaths.UserDefaultPage; }
			set { HttpContext.Current.Session["LastMessageURL"] = value; }
		}

		/// <summary>
		/// The folder of the message being read.
		/// </summary>
		public static string FromFolder
		{
			get { return HttpContext.Current.Session["FromFolder"] as string; }
			set { HttpContext.Current.Session["FromFolder"] = value; }
		}

		/// <summary>
		/// The last search of the domain list.
		/// </summary>
		public static string LastDomainSearch
		{
			get { return HttpContext.Current.Session["LastDomainSearch"] as string; }
			set { HttpContext.Current.Session["LastDomainSearch"] = value; }
		}

		/// <summary>
		/// The window name of the popup a message is read in.
		/// </summary>
		public const string ReadMessageWindowTitle = "ReadMessage";

		/// <summary>
		/// The product announcements the system administrator's sidebar shows. They come from the
		/// vendor's feed, outside this machine, which nothing here fetches: there are none.
		/// </summary>
		public static RSSItem[] RssItems = new RSSItem[0];
	}
}

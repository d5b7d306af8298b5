using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.HyperControls;
using EvbeDex.HyperControls.Menus;

namespace RenbeRix.Main
{
    public partial class frmMessageAddresses : CustomPage
    {
        #region Properties / Data members
        
        private ZallaLio.Config.Messages.MessageData _message;
        
        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the search string from session
        /// </summary>
        /// <value>The search string.</value>
        /// ------------------------------------------------------------------------------------------
        private string SearchString
        {
            get
            {
                if (Session["sortstr"] == null)
                {
                    Session["sortstr"] = "email asc";
                }

                return Session["sortstr"].ToString();
            }

            set
            {
                Session["sortstr"] = value;
            }
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets a value indicating whether this instance is popup.
        /// </summary>
        /// <value><c>true</c> if this instance is popup; otherwise, <c>false</c>.</value>
        /// ------------------------------------------------------------------------------------------
        public bool IsPopup
        {
            get { return Request["popup"] == "true"; }
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets a value indicating whether the message is a draft message
        /// </summary>
        /// <value><c>true</c> if the message is a draft message; otherwise, <c>false</c>.</value>
        /// ------------------------------------------------------------------------------------------
        public bool IsDraft
        {
            get { return Request["isdraft"] == "true"; }
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets a value indicating whether the message is a spool message
        /// </summary>
        /// <value><c>true</c> if the message is a spool message; otherwise, <c>false</c>.</value>
        /// ------------------------------------------------------------------------------------------
        public bool IsSpoolMessage
        {
            get { return !string.IsNullOrEmpty(Request.QueryString["spoolmessage"]); }
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets a value indicating whether the message is a list message
        /// </summary>
        /// <value><c>true</c> if the message is a list message; otherwise, <c>false</c>.</value>
        /// ------------------------------------------------------------------------------------------
        public bool IsListMessage
        {
            get { return !string.IsNullOrEmpty(Request.QueryString["listmessage"]); }
        }
        
        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the folder name.
        /// </summary>
        /// <value>The name of the folder.</value>
        /// ------------------------------------------------------------------------------------------
        private string FolderName
        {
            get { return Request.QueryString["folder"] ?? "Inbox"; }
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the message archive search GUID.
        /// </summary>
        /// <value>The message archive search GUID.</value>
        /// ------------------------------------------------------------------------------------------
        public string MessageArchiveSearchGuid
        {
            get { return Request.QueryString["MessageArchiveSearchGuid"] ?? ""; }
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets a value indicating whether this instance is message archive message.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is message archive message; otherwise, <c>false</c>.
        /// </value>
        /// ------------------------------------------------------------------------------------------
        public bool IsMessageArchiveMessage
        {
            get { return MessageArchiveSearchGuid.HasValue(); }
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the index of the message archive message.
        /// </summary>
        /// <value>The index of the message archive message.</value>
        /// ------------------------------------------------------------------------------------------
        public int MessageArchiveMessageIndex
        {
            get { return Request.QueryInt("MessageIndex", 0); }
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the message ID.
        /// </summary>
        /// <value>The message ID.</value>
        /// ------------------------------------------------------------------------------------------
        private uint MessageID
        {
            get { return Request.QueryUInt("messageid", uint.MaxValue); }
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the mail's resource owner email.
        /// </summary>
        /// <value>The resource owner email.</value>
        /// ------------------------------------------------------------------------------------------
        private string ResourceOwnerEmail
        {
            get
            {
                return WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain;
            }
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the message that we are viewing
        /// </summary>
        /// <value>The message.</value>
        /// ------------------------------------------------------------------------------------------
        private ZallaLio.Config.Messages.MessageData Message
        {
            get
            {
                try
                {
                    if (_message != null)
                    {
                        return _message;
                    }

                    if (IsSpoolMessage)
                    {
                        _message = RemoteWrapper.GetSpoolMessage(Global.CurrentUser, Request["spoolmessage"], Request["spoolpath"]);
                    }
                    else if (IsMessageArchiveMessage)
                    {
                        _message = RemoteWrapper.GetMessageArchiveMessageData(Global.CurrentUser, MessageArchiveSearchGuid, MessageArchiveMessageIndex);
                    }
                    else
                    {
                        bool markUnRead = Request.QueryString["markUnread"] == null || Request.QueryString["markUnread"] == "true";
                        _message = RemoteWrapper.GetMessage(Global.CurrentUser, ResourceOwnerEmail, FolderName, MessageID, markUnRead);
                    }

                    return _message;
                }
                catch
                {
                    return ZallaLio.Config.Messages.MessageData.Empty;
                }
            }
        }
        #endregion
	
        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data. </param>
        /// ------------------------------------------------------------------------------------------
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            HyperGrid1.SortChanged += HyperGrid1_SortChanged;
            AddContactButton.Click += AddContactButtonOnClick;
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Handles the SortChanged event of the HyperGrid1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="EvbeDex.HyperControls.HyperGrid.SortChangedEventArgs"/> instance containing the event data.</param>
        /// ------------------------------------------------------------------------------------------
        void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SearchString = args.SortString;
            PopulateGrid();
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Handles the Click event of the AddContactButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        /// ------------------------------------------------------------------------------------------
        void AddContactButtonOnClick(object sender, EventArgs eventArgs)
        {
            ContactData[] contacts;
            ContactGroupData[] groupData;
            ContactGroupData metaData;

            RemoteWrapper.GetAddressBook(Global.CurrentUser, Global.CurrentUser.EmailAddress, out contacts, out groupData, out metaData);

            var contactList = contacts.ToList();

            foreach (string row in HyperGrid1.CheckedRows)
            {
                string[] strs = row.SplitAndTrim('|');
                string emailAddress = strs[0];
                var friendlyName = new StringBuilder();

                for (int i = 1; i < strs.Length; i++)
                {
                    friendlyName.Append(strs[i]);
                }
                
                if (emailAddress.HasValue() && !contactList.Any(cd => cd.EmailAddressList.Any(p => p.EqualsInvariant(emailAddress))))
                {
                    var contactData = new ContactData();
                    contactData.EmailAddressList.Add(emailAddress);
                    contactData.DisplayAs = friendlyName.ToString();
                    contactList.Add(contactData);
                }
            }

            RemoteWrapper.SetAddressBook(Global.CurrentUser, Global.CurrentUser.EmailAddress, contactList.ToArray(), groupData, metaData);
            ResultSuccess = Strings.Main.frmMessageAddresses.AddedContacts;
            PopulateGrid();
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        /// ------------------------------------------------------------------------------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.EmailAddresses;
            PopulateGrid();
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Parses the email addresses from an address list
        /// </summary>
        /// <param name="addressList">The address list.</param>
        /// ------------------------------------------------------------------------------------------
        private static EmailAddress[] GetAddresses(string addressList)
        {
            return EmailParser.GetEmailAddressesFromString(addressList);
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Populates the grid.
        /// </summary>
        /// ------------------------------------------------------------------------------------------
        private void PopulateGrid()
        {
            HyperGrid1.Columns = new List<HGDataColumn>()
                                     {
                                         new HGCheckBoxColumn("id"),
                                         new HGDataColumn("email", GlobalStrings.EmailAddress) { AutoSort = "email", DashOnEmpty = true },
                                         new HGDataColumn("fullName", GlobalStrings.DisplayName) { AutoSort = "fullName", DashOnEmpty = true }
                                     };

            var emailAddresses = new List<EmailAddress>();
            if (Request.QueryString["type"] == "from")
            {
                emailAddresses.AddRange(GetAddresses(Message.from));
            }

            if (Request.QueryString["type"] == "to")
            {
                emailAddresses.AddRange(GetAddresses(Message.to));
            }

            if (Request.QueryString["type"] == "cc")
            {
                emailAddresses.AddRange(GetAddresses(Message.cc));
            }

            if (Request.QueryString["type"] == "bcc")
            {
                emailAddresses.AddRange(GetAddresses(Message.bcc));
            }

	        HyperGrid1.SortString = SearchString;
            HyperGrid1.DataSource = emailAddresses.Distinct(new Compararer()).Select(a => new {id = a.Address + "|" + a.FriendlyName, email = a.Address, fullName = a.FriendlyName}).AsQueryable().OrderBy(HyperGrid1.SortString);
            HyperGrid1.DataBind();
        }


	    private class Compararer : IEqualityComparer<EmailAddress>
	    {
		    public bool Equals(EmailAddress x, EmailAddress y)
		    {
				return  x.Address.EqualsInvariant(y.Address) && x.FriendlyName.EqualsInvariant(y.FriendlyName);
		    }

		    public int GetHashCode(EmailAddress obj)
		    {
			    return 0;
		    }
	    }
    }
}

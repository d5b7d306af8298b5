/*
 * An admin page that shows and edits, for the SMTP, POP and IMAP services, the IP addresses or
 * ranges marked as blacklisted or whitelisted, along with each service's temporary blocking
 * settings. On the first request Page_Load calls ShowInfo once per protocol. ShowInfo fetches that
 * protocol's access list through RemoteWrapper into a pair of list boxes, and LoadAttackStatus
 * fills the blocking text boxes. Each add or delete changes a list box first and then at once
 * sends that protocol's whole list back through SaveSmtp, SavePop or SaveImap. The Save button
 * writes only the blocking settings, after VerifyInput succeeds, and every remote call passes
 * Global.CurrentUser.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CYBERAKT.WebControls.Navigation;

using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Utilities;
using ZallaLio.RemoteInterface.DataClasses;

using RenbeRix.HelperClasses;
namespace RenbeRix.SystemAdmin
{
	/// <summary>
	/// TipText, Title, ErrorText, ResultSuccess and VerifyInput are not declared here and are used
	/// as members inherited from CustomPage.
	/// </summary>
	public class frmIPBlackListWhiteList : CustomPage
	{
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
        /// <summary>
        /// Blocking inputs for each protocol: Number maps to the connection threshold, Length to
        /// the watch period and Block to the block period, the same mapping LoadAttackStatus and
        /// SaveAttackStatus use for all three protocols.
        /// </summary>
        protected EvbeDex.WebControls.ValidatedTextBox txtSmtpAttackNumber;
        protected EvbeDex.WebControls.ValidatedTextBox txtSmtpAttackLength;
        protected EvbeDex.WebControls.ValidatedTextBox txtSmtpAttackBlock;
		/// <summary>
		/// Each protocol has an entry box, an add button, a list box and a delete button for its
		/// blacklist, and the same set of four for its whitelist.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox txtSmtpAddIPBlack;
		protected System.Web.UI.WebControls.LinkButton btnSmtpAddBlack;
		protected System.Web.UI.WebControls.ListBox lbSmtpBlackList;
		protected System.Web.UI.WebControls.TextBox txtSmtpAddIPWhite;
		protected System.Web.UI.WebControls.LinkButton btnSmtpAddWhite;
		protected System.Web.UI.WebControls.ListBox lbSmtpWhiteList;
		protected System.Web.UI.WebControls.LinkButton btnSmtpDeleteBlack;
		protected System.Web.UI.WebControls.LinkButton btnSmtpDeleteWhite;
        protected EvbeDex.WebControls.ValidatedTextBox txtImapAttackNumber;
        protected EvbeDex.WebControls.ValidatedTextBox txtImapAttackLength;
        protected EvbeDex.WebControls.ValidatedTextBox txtImapAttackBlock;
		protected System.Web.UI.WebControls.TextBox txtImapAddIPBlack;
		protected System.Web.UI.WebControls.LinkButton btnImapAddBlack;
		protected System.Web.UI.WebControls.ListBox lbImapBlackList;
		protected System.Web.UI.WebControls.TextBox txtImapAddIPWhite;
		protected System.Web.UI.WebControls.LinkButton btnImapAddWhite;
		protected System.Web.UI.WebControls.ListBox lbImapWhiteList;
		protected System.Web.UI.WebControls.LinkButton btnImapDeleteBlack;
		protected System.Web.UI.WebControls.LinkButton btnImapDeleteWhite;
        protected EvbeDex.WebControls.ValidatedTextBox txtPopAttackNumber;
        protected EvbeDex.WebControls.ValidatedTextBox txtPopAttackLength;
        protected EvbeDex.WebControls.ValidatedTextBox txtPopAttackBlock;
		protected System.Web.UI.WebControls.TextBox txtPopAddIPBlack;
		protected System.Web.UI.WebControls.LinkButton btnPopAddBlack;
		protected System.Web.UI.WebControls.ListBox lbPopBlackList;
		protected System.Web.UI.WebControls.TextBox txtPopAddIPWhite;
		protected System.Web.UI.WebControls.LinkButton btnPopAddWhite;
		protected System.Web.UI.WebControls.ListBox lbPopWhiteList;
		protected System.Web.UI.WebControls.LinkButton btnPopDeleteBlack;
		protected System.Web.UI.WebControls.LinkButton btnPopDeleteWhite;

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The handlers, Load included, are wired before base.OnInit runs, so they are attached
			// before the page raises Load and the postback click events.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnSmtpAddBlack.Click += new System.EventHandler(this.btnSmtpAddBlack_Click);
			this.btnSmtpAddWhite.Click += new System.EventHandler(this.btnSmtpAddWhite_Click);
			this.btnSmtpDeleteBlack.Click += new System.EventHandler(this.btnSmtpDeleteBlack_Click);
			this.btnSmtpDeleteWhite.Click += new System.EventHandler(this.btnSmtpDeleteWhite_Click);
			this.btnImapAddBlack.Click += new System.EventHandler(this.btnImapAddBlack_Click);
			this.btnImapAddWhite.Click += new System.EventHandler(this.btnImapAddWhite_Click);
			this.btnImapDeleteBlack.Click += new System.EventHandler(this.btnImapDeleteBlack_Click);
			this.btnImapDeleteWhite.Click += new System.EventHandler(this.btnImapDeleteWhite_Click);
			this.btnPopAddBlack.Click += new System.EventHandler(this.btnPopAddBlack_Click);
			this.btnPopAddWhite.Click += new System.EventHandler(this.btnPopAddWhite_Click);
			this.btnPopDeleteBlack.Click += new System.EventHandler(this.btnPopDeleteBlack_Click);
			this.btnPopDeleteWhite.Click += new System.EventHandler(this.btnPopDeleteWhite_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The menu is rebuilt on every request, postbacks included, because it sits outside
			// the first-load branch.
			RenbeRix.HelperClasses.MENU_Functions.BuildAdminMenu(WinXpMenu, this);

			// On postbacks nothing is fetched again, so the add and delete handlers work from the
			// items the list boxes carry over from the previous request.
			if(!IsPostBack)
			{
				TipText = "From this page you can control what IP’s are blacklisted (not allowed) from mail services on this machine or whitelisted (allowed) to access the mail services on this machine. " + 
					"  To enter in a range of IP’s, please use the following syntax: 10.0.0.1-10.0.0.255  Please see the [help] for more information.";
				Title = "IP BlackList/WhiteList";

				ShowInfo(ServerType.Smtp);
				ShowInfo(ServerType.Pop);
				ShowInfo(ServerType.Imap);
			}
		}
		
		/// <summary>
		/// Sorts one protocol's access entries into its white or black list box by entry type. An
		/// entry of any other type is not shown and sets ErrorText; when there are several such
		/// entries, only the last message remains.
		/// </summary>
		private void ShowInfo(ServerType serverType)
		{
			IPAccessData[] accessList = RemoteWrapper.GetIpAccess(Global.CurrentUser, serverType);
            // LoadAttackStatus fills the fields of all three protocols whatever serverType is, so
            // on first load those fields are written three times with the same values.
            LoadAttackStatus();
			switch (serverType)
			{
				case ServerType.Smtp:
					// Items are appended without clearing the list box first, so each list must be
					// filled once per first load, which Page_Load's single call per protocol
					// provides.
					foreach (IPAccessData access in accessList)
					{
						switch (access.type)
						{
							case IPAccessDataType.WhiteList:
								lbSmtpWhiteList.Items.Add(access.address);
								break;
							case IPAccessDataType.BlackList:
								lbSmtpBlackList.Items.Add(access.address);
								break;
							default:
								ErrorText = "Unkown IPAccessDataType: " + access.type.ToString();
								break;
						}
					}
					break;
				case ServerType.Pop:
					foreach (IPAccessData access in accessList)
					{
						switch (access.type)
						{
							case IPAccessDataType.WhiteList:
								lbPopWhiteList.Items.Add(access.address);
								break;
							case IPAccessDataType.BlackList:
								lbPopBlackList.Items.Add(access.address);
								break;
							default:
								ErrorText = "Unkown IPAccessDataType: " + access.type.ToString();
								break;
						}
					}
					break;
				case ServerType.Imap:
					foreach (IPAccessData access in accessList)
					{
						switch (access.type)
						{
							case IPAccessDataType.WhiteList:
								lbImapWhiteList.Items.Add(access.address);
								break;
							case IPAccessDataType.BlackList:
								lbImapBlackList.Items.Add(access.address);
								break;
							default:
								ErrorText = "Unkown IPAccessDataType: " + access.type.ToString();
								break;
						}
					}
					break;
			}
		}
		
		/// <summary>
		/// List entries are already sent by each add and delete, so this writes only the blocking
		/// settings. If VerifyInput returns false, nothing is saved and no success text is set.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if (VerifyInput())
            {
                SaveAttackStatus();
				ResultSuccess = "Your settings have been saved.";
            }
		}

        /// <summary>
        /// For each protocol in turn, fetches the current blocking object, overwrites its three
        /// fields from the text boxes and sends it back, so any other members of the object keep
        /// the values the server returned. int.Parse throws on empty, non-numeric or overflowing
        /// text. Because the protocols are written one after another, a throw while parsing POP
        /// fields leaves the SMTP settings already sent.
        /// </summary>
        private void SaveAttackStatus()
        {
            TemporaryIPBlockingData tempBlock = (TemporaryIPBlockingData)RemoteWrapper.GetTemporaryIPBlocking(Global.CurrentUser, ServerType.Smtp);
            tempBlock.tempBlockConnectionThreshold = int.Parse(txtSmtpAttackNumber.Text);
            tempBlock.tempBlockWatchPeriod = int.Parse(txtSmtpAttackLength.Text);
            tempBlock.tempBlockPeriod = int.Parse(txtSmtpAttackBlock.Text);
            RemoteWrapper.SetTemporaryIPBlocking(Global.CurrentUser, ServerType.Smtp, tempBlock);

            tempBlock = (TemporaryIPBlockingData)RemoteWrapper.GetTemporaryIPBlocking(Global.CurrentUser, ServerType.Pop);
            tempBlock.tempBlockConnectionThreshold = int.Parse(txtPopAttackNumber.Text);
            tempBlock.tempBlockWatchPeriod = int.Parse(txtPopAttackLength.Text);
            tempBlock.tempBlockPeriod = int.Parse(txtPopAttackBlock.Text);
            RemoteWrapper.SetTemporaryIPBlocking(Global.CurrentUser, ServerType.Pop, tempBlock);

            tempBlock = (TemporaryIPBlockingData)RemoteWrapper.GetTemporaryIPBlocking(Global.CurrentUser, ServerType.Imap);
            tempBlock.tempBlockConnectionThreshold = int.Parse(txtImapAttackNumber.Text);
            tempBlock.tempBlockWatchPeriod = int.Parse(txtImapAttackLength.Text);
            tempBlock.tempBlockPeriod = int.Parse(txtImapAttackBlock.Text);
            RemoteWrapper.SetTemporaryIPBlocking(Global.CurrentUser, ServerType.Imap, tempBlock);
        }

        /// <summary>
        /// Shows each protocol's three blocking values as integer strings, in the field order that
        /// SaveAttackStatus later parses back.
        /// </summary>
        private void LoadAttackStatus()
        {
            TemporaryIPBlockingData tempBlock = (TemporaryIPBlockingData)RemoteWrapper.GetTemporaryIPBlocking(Global.CurrentUser, ServerType.Smtp);
            txtSmtpAttackNumber.Text = tempBlock.tempBlockConnectionThreshold.ToString();
            txtSmtpAttackLength.Text = tempBlock.tempBlockWatchPeriod.ToString();
            txtSmtpAttackBlock.Text = tempBlock.tempBlockPeriod.ToString();

            tempBlock = (TemporaryIPBlockingData)RemoteWrapper.GetTemporaryIPBlocking(Global.CurrentUser, ServerType.Pop);
            txtPopAttackNumber.Text = tempBlock.tempBlockConnectionThreshold.ToString();
            txtPopAttackLength.Text = tempBlock.tempBlockWatchPeriod.ToString();
            txtPopAttackBlock.Text = tempBlock.tempBlockPeriod.ToString();

            tempBlock = (TemporaryIPBlockingData)RemoteWrapper.GetTemporaryIPBlocking(Global.CurrentUser, ServerType.Imap);
            txtImapAttackNumber.Text = tempBlock.tempBlockConnectionThreshold.ToString();
            txtImapAttackLength.Text = tempBlock.tempBlockWatchPeriod.ToString();
            txtImapAttackBlock.Text = tempBlock.tempBlockPeriod.ToString();
        }
		
		private void SaveSmtp()
		{
			ArrayList list = new ArrayList();
			foreach (ListItem item in lbSmtpBlackList.Items)
				list.Add(new IPAccessData(item.Value, "", IPAccessDataType.BlackList));
			foreach (ListItem item in lbSmtpWhiteList.Items)
				list.Add(new IPAccessData(item.Value, "", IPAccessDataType.WhiteList));
			
			
			// ToArray with a type gives the typed IPAccessData[] the cast needs; empty list boxes
			// give an empty array, which is still sent.
			IPAccessData[] listAccess = (IPAccessData[])list.ToArray(typeof(IPAccessData));
			RemoteWrapper.SetIpAccess(Global.CurrentUser, listAccess, ServerType.Smtp);
		}
		
		private void SavePop()
		{
			ArrayList list = new ArrayList();
			foreach (ListItem item in lbPopBlackList.Items)
				list.Add(new IPAccessData(item.Value, "", IPAccessDataType.BlackList));
			foreach (ListItem item in lbPopWhiteList.Items)
				list.Add(new IPAccessData(item.Value, "", IPAccessDataType.WhiteList));
			
			
			IPAccessData[] listAccess = (IPAccessData[])list.ToArray(typeof(IPAccessData));
			RemoteWrapper.SetIpAccess(Global.CurrentUser, listAccess, ServerType.Pop);
		}
		
		private void SaveImap()
		{
			ArrayList list = new ArrayList();
			foreach (ListItem item in lbImapBlackList.Items)
				list.Add(new IPAccessData(item.Value, "", IPAccessDataType.BlackList));
			foreach (ListItem item in lbImapWhiteList.Items)
				list.Add(new IPAccessData(item.Value, "", IPAccessDataType.WhiteList));
			
			
			IPAccessData[] listAccess = (IPAccessData[])list.ToArray(typeof(IPAccessData));
			RemoteWrapper.SetIpAccess(Global.CurrentUser, listAccess, ServerType.Imap);
		}
		
		/// <summary>
		/// Selected items are collected first and removed in a second pass, because removing from
		/// the collection while foreach walks it would throw. The remaining SMTP entries from both
		/// boxes are then sent, even when nothing was selected. The other five delete handlers
		/// follow this same pattern for their own list box and save method.
		/// </summary>
		private void btnSmtpDeleteBlack_Click(object sender, System.EventArgs e)
		{
			ArrayList list = new ArrayList();
			foreach (ListItem item in lbSmtpBlackList.Items)
			{
				if (item.Selected) list.Add(item);
			}
			foreach (ListItem item in list)
			{
				lbSmtpBlackList.Items.Remove(item);
			}
			SaveSmtp();
		}

		/// <summary>
		/// Same two-pass removal as the SMTP blacklist, followed by SaveImap.
		/// </summary>
		private void btnImapDeleteBlack_Click(object sender, System.EventArgs e)
		{
			ArrayList list = new ArrayList();
			foreach (ListItem item in lbImapBlackList.Items)
			{
				if (item.Selected) list.Add(item);
			}
			foreach (ListItem item in list)
			{
				lbImapBlackList.Items.Remove(item);
			}
			SaveImap();
		}

		/// <summary>
		/// Same two-pass removal, followed by SavePop.
		/// </summary>
		private void btnPopDeleteBlack_Click(object sender, System.EventArgs e)
		{
			ArrayList list = new ArrayList();
			foreach (ListItem item in lbPopBlackList.Items)
			{
				if (item.Selected) list.Add(item);
			}
			foreach (ListItem item in list)
			{
				lbPopBlackList.Items.Remove(item);
			}
			SavePop();
		}

		/// <summary>
		/// Same two-pass removal on the SMTP whitelist; SaveSmtp sends the blacklist entries too.
		/// </summary>
		private void btnSmtpDeleteWhite_Click(object sender, System.EventArgs e)
		{
			ArrayList list = new ArrayList();
			foreach (ListItem item in lbSmtpWhiteList.Items)
			{
				if (item.Selected) list.Add(item);
			}
			foreach (ListItem item in list)
			{
				lbSmtpWhiteList.Items.Remove(item);
			}
			SaveSmtp();
		}

		/// <summary>
		/// Same two-pass removal, followed by SavePop.
		/// </summary>
		private void btnPopDeleteWhite_Click(object sender, System.EventArgs e)
		{
			ArrayList list = new ArrayList();
			foreach (ListItem item in lbPopWhiteList.Items)
			{
				if (item.Selected) list.Add(item);
			}
			foreach (ListItem item in list)
			{
				lbPopWhiteList.Items.Remove(item);
			}
			SavePop();
		}

		/// <summary>
		/// Same two-pass removal, followed by SaveImap.
		/// </summary>
		private void btnImapDeleteWhite_Click(object sender, System.EventArgs e)
		{
			ArrayList list = new ArrayList();
			foreach (ListItem item in lbImapWhiteList.Items)
			{
				if (item.Selected) list.Add(item);
			}
			foreach (ListItem item in list)
			{
				lbImapWhiteList.Items.Remove(item);
			}
			SaveImap();
		}
		
		private void AddIpSmtp(bool black)
		{
			string strIp = string.Empty;
			if (black) strIp = txtSmtpAddIPBlack.Text.Trim().Replace(" ", "");
			else strIp = txtSmtpAddIPWhite.Text.Trim().Replace(" ", "");
			
			string[] parsedIP = strIp.Split('-');
			// One part is handled as a single address, two parts as a range, and three or more
			// parts, as in 1-2-3, are rejected.
			if (parsedIP.Length == 1)
			{
				bool validBaseIP = Parser.VerifyIP(strIp);
				if (validBaseIP)
				{
					if (black)
					{
						if (!lbSmtpBlackList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbSmtpBlackList.Items.Add(strIp);
						}
						else ErrorText = "You have already added that IP or IP range.";
					}
					else
					{
						if (!lbSmtpWhiteList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbSmtpWhiteList.Items.Add(strIp);
						}
						else ErrorText = "You have already added that IP or IP range.";
					}
				}	
				else ErrorText = "You did not enter a valid IP or IP range.";			
			}
			else if (parsedIP.Length == 2)
			{
				// Each end of the range goes through Parser.VerifyIP separately, and the range is
				// stored as the joined string strIp, not as two values.
				bool validBaseIP = Parser.VerifyIP(parsedIP[0]);
				bool validTopIP = Parser.VerifyIP(parsedIP[1]);
				if (!validBaseIP || !validTopIP) ErrorText = "You did not enter a valid IP or IP range.";
				else
				{
					if (black)
					{
						if (!lbSmtpBlackList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbSmtpBlackList.Items.Add(strIp);
						}
						else ErrorText = "That item has already been added.";
					}
					else
					{
						if (!lbSmtpWhiteList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbSmtpWhiteList.Items.Add(strIp);
						}
						else ErrorText = "That item has already been added.";
					}
				}
			}
			else ErrorText = "You did not enter a valid IP or IP range.";
			
			// The entry box is cleared and the list sent only when no message was set. On error,
			// the typed text stays in the box for correction and the server list is left as it
			// was.
			if (ErrorText.Trim() == "")
			{
				if (black) txtSmtpAddIPBlack.Text = "";
				else txtSmtpAddIPWhite.Text = "";
				SaveSmtp();
			}
		}

		/// <summary>
		/// true selects the blacklist box and list; the white handler below passes false.
		/// </summary>
		private void btnSmtpAddBlack_Click(object sender, System.EventArgs e)
		{
			AddIpSmtp(true);
		}

		private void btnSmtpAddWhite_Click(object sender, System.EventArgs e)
		{
			AddIpSmtp(false);
		}
		
		/// <summary>
		/// Same steps as AddIpSmtp, applied to the POP boxes and lists and ending in SavePop.
		/// </summary>
		private void AddIpPop(bool black)
		{
			string strIp = string.Empty;
			if (black) strIp = txtPopAddIPBlack.Text.Trim().Replace(" ", "");
			else strIp = txtPopAddIPWhite.Text.Trim().Replace(" ", "");
			
			string[] parsedIP = strIp.Split('-');
			if (parsedIP.Length == 1)
			{
				bool validBaseIP = Parser.VerifyIP(strIp);
				if (validBaseIP)
				{
					if (black)
					{
						if (!lbPopBlackList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbPopBlackList.Items.Add(strIp);
						}
						else ErrorText = "You have already added that IP or IP range.";
					}
					else
					{
						if (!lbPopWhiteList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbPopWhiteList.Items.Add(strIp);
						}
						else ErrorText = "You have already added that IP or IP range.";
					}
				}	
				else ErrorText = "You did not enter a valid IP or IP range.";			
			}
			else if (parsedIP.Length == 2)
			{
				bool validBaseIP = Parser.VerifyIP(parsedIP[0]);
				bool validTopIP = Parser.VerifyIP(parsedIP[1]);
				if (!validBaseIP || !validTopIP) ErrorText = "You did not enter a valid IP or IP range.";
				else
				{
					if (black)
					{
						if (!lbPopBlackList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbPopBlackList.Items.Add(strIp);
						}
						else ErrorText = "That item has already been added.";
					}
					else
					{
						if (!lbPopWhiteList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbPopWhiteList.Items.Add(strIp);
						}
						else ErrorText = "That item has already been added.";
					}
				}
			}
			else ErrorText = "You did not enter a valid IP or IP range.";
			
			// On success the entry box is cleared and the full POP list, from both boxes, is sent.
			if (ErrorText.Trim() == "")
			{
				if (black) txtPopAddIPBlack.Text = "";
				else txtPopAddIPWhite.Text = "";
				SavePop();
			}
		}

		/// <summary>
		/// true selects the POP blacklist; the white handler below passes false.
		/// </summary>
		private void btnPopAddBlack_Click(object sender, System.EventArgs e)
		{
			AddIpPop(true);
		}

		private void btnPopAddWhite_Click(object sender, System.EventArgs e)
		{
			AddIpPop(false);
		}
		
		/// <summary>
		/// Same steps as AddIpSmtp, applied to the IMAP boxes and lists and ending in SaveImap.
		/// </summary>
		private void AddIpImap(bool black)
		{
			string strIp = string.Empty;
			if (black) strIp = txtImapAddIPBlack.Text.Trim().Replace(" ", "");
			else strIp = txtImapAddIPWhite.Text.Trim().Replace(" ", "");
			
			string[] parsedIP = strIp.Split('-');
			if (parsedIP.Length == 1)
			{
				bool validBaseIP = Parser.VerifyIP(strIp);
				if (validBaseIP)
				{
					if (black)
					{
						if (!lbImapBlackList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbImapBlackList.Items.Add(strIp);
						}
						else ErrorText = "You have already added that IP or IP range.";
					}
					else
					{
						if (!lbImapWhiteList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbImapWhiteList.Items.Add(strIp);
						}
						else ErrorText = "You have already added that IP or IP range.";
					}
				}	
				else ErrorText = "You did not enter a valid IP or IP range.";			
			}
			else if (parsedIP.Length == 2)
			{
				bool validBaseIP = Parser.VerifyIP(parsedIP[0]);
				bool validTopIP = Parser.VerifyIP(parsedIP[1]);
				if (!validBaseIP || !validTopIP) ErrorText = "You did not enter a valid IP or IP range.";
				else
				{
					if (black)
					{
						if (!lbImapBlackList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbImapBlackList.Items.Add(strIp);
						}
						else ErrorText = "That item has already been added.";
					}
					else
					{
						if (!lbImapWhiteList.Items.Contains(new System.Web.UI.WebControls.ListItem(strIp)))
						{
							lbImapWhiteList.Items.Add(strIp);
						}
						else ErrorText = "That item has already been added.";
					}
				}
			}
			else ErrorText = "You did not enter a valid IP or IP range.";
			
			// On success the entry box is cleared and the full IMAP list, from both boxes, is
			// sent.
			if (ErrorText.Trim() == "")
			{
				if (black) txtImapAddIPBlack.Text = "";
				else txtImapAddIPWhite.Text = "";
				SaveImap();
			}
		}

		/// <summary>
		/// true selects the IMAP blacklist; the white handler below passes false.
		/// </summary>
		private void btnImapAddBlack_Click(object sender, System.EventArgs e)
		{
			AddIpImap(true);
		}

		private void btnImapAddWhite_Click(object sender, System.EventArgs e)
		{
			AddIpImap(false);
		}
	}
}

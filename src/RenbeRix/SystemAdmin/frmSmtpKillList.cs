/*
 * Admin page that edits the SMTP kill list and the limits for temporarily blocking bad senders.
 * Kill items live in a list box, each entry's value being the string from SmtpKillItem.CreateHash.
 * Adding or deleting an entry rebuilds the whole item array from those strings with FromHash and
 * sends it to the server at once, so the list box is the working copy. The three blocking numbers
 * are saved separately, and only by the Save button.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.WebControls;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
	public class frmSmtpKillList : CustomPage
	{
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected TextBox txtAdd;
		protected LinkButton btnAdd;
		protected DropDownList lstRuleType;
		protected ListBox lbList;
		protected ValidatedTextBox txtMaxBadSmtpSessions;
		protected ValidatedTextBox txtBadSenderWatchPeriod;
		protected ValidatedTextBox txtBadSenderBlockPeriod;
		protected LinkButton btnSave;
		protected LinkButton btnDeleteSelectedItem;

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnDeleteSelectedItem.Click += new System.EventHandler(this.btnDeleteSelectedItem_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				TipText = "A SMTP Kill List is an effective way of temporarily canceling a domain's ability to send or receive email. Use either an entire address, a partial address or wildcards to specify the address you want to disable. For more information, click on the Help link above.";
				Title = "SMTP Kill List";
				// Loaded only on the first request; on later postbacks the list box keeps its
				// entries across requests, and SaveSettings reads them back.
				LoadSettings();
			}
			HelperClasses.MENU_Functions.BuildAdminMenu(WinXpMenu, this);
		}

		private void AddItemToBox(SmtpKillItem item)
		{
			// The hash string is the value that round-trips the item, so SaveSettings can rebuild
			// every item from the list box alone.
			lbList.Items.Add(new ListItem(item.ToString(),item.CreateHash()));
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// Only blank or whitespace-only text is refused; the text is stored untrimmed.
			if(txtAdd.Text.Trim().Length == 0)
			{
				this.ErrorText = "Search strings cannot be blank.";
				return;
			}

			// The selected value is cast straight to KillListCompareType, so the list's values
			// must be that enum's numbers.
			int ruleType = int.Parse(lstRuleType.SelectedValue);
			SmtpKillItem item = new SmtpKillItem(txtAdd.Text, (KillListCompareType)ruleType);
			AddItemToBox(item);
			// The full list is sent right after the add, with no separate save step; an entry
			// equal to an existing one is not rejected here.
			SaveSettings();
		}

		private void LoadSettings()
		{
			SmtpKillItem[] itemList = RemoteWrapper.GetSmtpKillItems(Global.CurrentUser);
            TemporarySenderBlockingData tempBlocking = RemoteWrapper.GetTemporarySenderBlocking(Global.CurrentUser);
            
			//clear items in list box
			lbList.Items.Clear();

			//populate data into controls
			foreach(SmtpKillItem item in itemList)
				AddItemToBox(item);

			//select the first item
			if(lbList.Items.Count > 0)
				lbList.SelectedIndex = 0;

            txtMaxBadSmtpSessions.Text = tempBlocking.badSenderMaxBadSessions.ToString();
            txtBadSenderWatchPeriod.Text = tempBlocking.badSenderTempWatchPeriod.ToString();
			txtBadSenderBlockPeriod.Text = tempBlocking.badSenderTempBlockPeriod.ToString();
		}

		private void SaveSettings()
		{
			// One slot for each list entry, filled in list order.
			SmtpKillItem[] itemList = new SmtpKillItem[lbList.Items.Count];
			
			//save info to SmtpKillList object
			for(int i = 0; i < lbList.Items.Count; i++)
				itemList[i] = SmtpKillItem.FromHash(lbList.Items[i].Value);

			RemoteWrapper.SetSmtpKillItems(Global.CurrentUser, itemList);
		}

		private void btnDeleteSelectedItem_Click(object sender, System.EventArgs e)
		{
			// With nothing selected, the click changes nothing and saves nothing.
			if(lbList.SelectedItem != null)
			{
				lbList.Items.Remove(lbList.SelectedItem);
				SaveSettings();
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
            // A new object is filled from the three boxes alone, so these are the only blocking
            // fields sent.
            TemporarySenderBlockingData blockingData=new TemporarySenderBlockingData();
            try
            {
                blockingData.badSenderMaxBadSessions = Convert.ToInt32(txtMaxBadSmtpSessions.Text);
                blockingData.badSenderTempWatchPeriod = Convert.ToInt32(txtBadSenderWatchPeriod.Text);
				blockingData.badSenderTempBlockPeriod = Convert.ToInt32(txtBadSenderBlockPeriod.Text);
                RemoteWrapper.SetTemporarySenderBlocking(Global.CurrentUser, blockingData);
            }
            catch
            {
                // A failed parse or a failed remote save both show this message and skip the
                // success text.
                ErrorText = "Values for temporarily blocking senders must be numbers greater or equal to 0.";
                return;
            }
			ResultSuccess = "Your settings have been saved.";
		}
	}
}

/*
 * Manages domain forwarding blocks through the remote wrapper, where each block pairs one target
 * address with a list of domains. The query string sets the page's mode: "del" removes a block on
 * first load, while "add" and "edit" swap the list table for the entry form. The grid's links send
 * those parameters back to this same page. Saving posts back with the same query string, so the
 * "edit" value still decides whether a block is created or merged, or an existing one is replaced.
 * Page_Load binds the grid on every request, and the save handler binds it again afterwards.
 */
namespace RenbeRix.SystemAdmin
{
	using System;
	using RenbeRix.HelperClasses;
	using System.Data;
	using ComponentArt.Web.UI;
	using EvbeDex.Web.Controls;
	using EvbeDex.ZallaLio.Remoting;
	using System.Text;
	using System.Collections;
	using System.Collections.Specialized;

	public class frmDomainForwards : CustomPage
	{
		protected CustomPageTitle titleControl;
		protected UserControls.SkinTextImageButton AddServerButton;
		protected HoverGrid HoverGridResults;
		protected GlobalizedLabel Globalizedlabel3;
		protected UserControls.SkinTextImageButton SaveTextImageButton;
		protected UserControls.SkinTextImageButton CancelTextImageButton;
		protected GlobalizedLabel Globalizedlabel1;
		protected GlobalizedLabel Globalizedlabel4;
		protected GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.WebControls.TextBox DomainsList;
		protected System.Web.UI.HtmlControls.HtmlTable ListTable;
		protected System.Web.UI.WebControls.TextBox TargetBox;
		protected TabStrip TabStrip1;
		protected MultiPage MultiPage1;
		protected System.Web.UI.HtmlControls.HtmlTable AddTable;

		public frmDomainForwards()
		{
			SkinPart = "SystemAdmin";
		}
		
		/// <summary>
		/// On a postback this runs before the save button's Click handler, so the list bound at its
		/// end still holds the pre-save data. Delete is handled before LoadList so a removed block
		/// is already gone from the grid.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			SetLinks();
			if (!IsPostBack){
				TabStrip1.MultiPageId = "MultiPage1";
				TabStripHelper.SetupTabStrip(TabStrip1);
				TabStripHelper.ClearTabs(TabStrip1);
				TabStripHelper.AddTab(TabStrip1,GlobalString("@Options"),"OptionsTab");
				DeleteIfRequested();
				AddIfRequested();
				EditIfRequested();
			}
			LoadList();
		}
		public void SetLinks()
		{
			HoverGridResults.Columns[1].HeaderText = PageString("Item");
		}
		public void RemoveBlock(int blockID)
		{
			// Any failure of the remote delete is swallowed, so a bad block ID leaves the page to
			// load as if nothing had been asked.
			try{
				RemoteWrapper.DeleteDomainForwardingBlock(Global.CurrentUser,blockID);
			}catch{}
		}
		public void AddBlock(string target, string[] domains)
		{
			ZallaLio.RemoteInterface.DataClasses.DomainForwardingData addresses = RemoteWrapper.GetDomainForwarding(Global.CurrentUser,true);
			ArrayList blocks = new ArrayList();
			ZallaLio.RemoteInterface.DataClasses.DomainForwardingBlockData block = null;
			// Looks for an existing block whose target equals the new one exactly, which is a
			// case-sensitive comparison; if several match, the last one wins.
			foreach(ZallaLio.RemoteInterface.DataClasses.DomainForwardingBlockData data in addresses.blocks){
				blocks.Add(data);
				if (data.targetAddress == target){
					block = data;
				}
			}
			// No block has this target yet, so the trimmed, non-blank domains become a new block.
			if (block == null){
				ArrayList NotNullDomains = new ArrayList();
				foreach (string domain in domains){
					if (domain.Trim().Length > 0){
						NotNullDomains.Add(domain.Trim());
					}
				}
				RemoteWrapper.AddDomainForwardingBlock(Global.CurrentUser, target, (string[])NotNullDomains.ToArray(typeof(string)));
			}
			else{
				// A block for this target exists, so old and new domains are merged instead of
				// adding a second block. The case-insensitive table collapses duplicates: existing
				// "a.com" plus input "A.com", " b.com" and "" leaves one entry for a.com and one
				// for b.com, and the blank entry is dropped by the length check below. Key order
				// from a Hashtable is not the input order.
				Hashtable domainsToKeep = CollectionsUtil.CreateCaseInsensitiveHashtable();
				foreach(string domain in block.domains){
					domainsToKeep[domain] = 1;
				}
				foreach(string domain in domains){
					domainsToKeep[domain.Trim()] = 1;
				}
				ArrayList NotNullDomains = new ArrayList();
				foreach (string domain in domainsToKeep.Keys){
					if (domain.Trim().Length > 0){
						NotNullDomains.Add(domain);
					}
				}
				block.domains = (string[])NotNullDomains.ToArray(typeof(string));
				// Writes the merged list back under the block's existing ID and target.
				RemoteWrapper.SetDomainForwardingBlock(Global.CurrentUser, block.blockID, block.targetAddress, block.domains);
			}
		}
		
		/// <summary>
		/// Replaces the block's target and its whole domain list; unlike AddBlock, domains missing
		/// from the new list are dropped. Duplicates that differ only in case collapse to one
		/// entry, and blank entries are removed.
		/// </summary>
		public void EditBlock(int blockID, string target, string[] domains)
		{
			ZallaLio.RemoteInterface.DataClasses.DomainForwardingBlockData block = RemoteWrapper.GetDomainForwardingBlock(Global.CurrentUser,blockID);
			block.targetAddress = target;
			Hashtable domainsToKeep = CollectionsUtil.CreateCaseInsensitiveHashtable();
			foreach(string domain in domains){
				domainsToKeep[domain.Trim()] = 1;
			}
			ArrayList NotNullDomains = new ArrayList();
			foreach (string domain in domainsToKeep.Keys){
				if (domain.Trim().Length > 0){
					NotNullDomains.Add(domain);
				}
			}
			block.domains = (string[])NotNullDomains.ToArray(typeof(string));
			RemoteWrapper.SetDomainForwardingBlock(Global.CurrentUser, block.blockID, block.targetAddress, block.domains);
		}
		public void AddIfRequested()
		{
			string add = Request.QueryString["add"];
			if (add == null || add == ""){
				return;
			}
			Globalizedlabel3.ResourceIDPage = "AddStoreAndForwardServer";
			// Shows the entry form in place of the list; the form starts empty because only
			// EditIfRequested fills it.
			AddTable.Visible = true;
			ListTable.Visible = false;
		}
		public void EditIfRequested()
		{
			string edit = Request.QueryString["edit"];
			if (edit == null || edit == ""){
				return;
			}
			Globalizedlabel3.ResourceIDPage = "EditStoreAndForwardServer";
			// A failed fetch is swallowed, so the form still opens, just with empty fields.
			try{
				ZallaLio.RemoteInterface.DataClasses.DomainForwardingBlockData block = RemoteWrapper.GetDomainForwardingBlock(Global.CurrentUser,int.Parse(edit));
				TargetBox.Text = block.targetAddress;
				StringBuilder domains = new StringBuilder();
				foreach(string domain in block.domains){
					// Puts one domain per line, which matches the CR/LF split the save handler
					// applies.
					domains.AppendFormat("{0}\r\n",domain);
				}
				DomainsList.Text = domains.ToString();
			}catch{}
			AddTable.Visible = true;
			ListTable.Visible = false;
		}
		public void DeleteIfRequested()
		{
			string del = Request.QueryString["del"];
			if (del == null || del == ""){
				return;
			}
			RemoveBlock(int.Parse(del));
		}

		/// <summary>
		/// Builds a table with img, Item, deletelink and editURL columns for the grid, where each
		/// row's links carry the block ID back to this page as del or edit. Any failure leaves the
		/// grid unbound and shows the load error.
		/// </summary>
		private void LoadList()
		{
			try{
				ZallaLio.RemoteInterface.DataClasses.DomainForwardingData addresses = RemoteWrapper.GetDomainForwarding(Global.CurrentUser,false);
				System.Data.DataTable blockTable = new DataTable();
				blockTable.Columns.Add("img");
				blockTable.Columns.Add("Item");
				blockTable.Columns.Add("deletelink");
				blockTable.Columns.Add("editURL");
				foreach (ZallaLio.RemoteInterface.DataClasses.DomainForwardingBlockData block in addresses.blocks){
					DataRow NewRow = blockTable.NewRow();
					NewRow["img"] = SkinImages + "Misc/IP.gif";
					NewRow["Item"] = block.targetAddress;
					NewRow["deletelink"] = string.Format("<a href='frmDomainForwards.aspx?del={0}'>{1}</a>",block.blockID,GlobalString(GLOBAL_Delete));
					NewRow["editURL"] = string.Format("frmDomainForwards.aspx?edit={0}",block.blockID);
					blockTable.Rows.Add(NewRow);
				}
				HoverGridResults.DataSource = blockTable;
				HoverGridResults.DataBind();
			}catch{
				ResultFailure = PageString("ErrorFailedToLoad");
			}
		}
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		private void InitializeComponent()
		{
			this.SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			// A blank or whitespace-only target stops the save with an error and leaves the form
			// open.
			if (TargetBox.Text.Trim().Length == 0){
				ResultFailure = PageString("ErrorNoTarget");
				return;
			}
			string edit = Request.QueryString["edit"];
			if (edit == null || edit == ""){
				// Splits on CR, LF, semicolon and comma, so "a.com\r\nb.com;c.com" yields "a.com",
				// "", "b.com", "c.com". The empty piece between CR and LF is removed by the
				// non-blank filter in AddBlock and EditBlock.
				AddBlock(TargetBox.Text,DomainsList.Text.Split("\r\n;,".ToCharArray()));
			}
			else{
				EditBlock(int.Parse(edit),TargetBox.Text,DomainsList.Text.Split("\r\n;,".ToCharArray()));
			}
			// Page_Load bound the grid before this handler ran, so LoadList is called again to
			// show the saved change.
			AddTable.Visible = false;
			ListTable.Visible = true;
			LoadList();
		}
	}
}

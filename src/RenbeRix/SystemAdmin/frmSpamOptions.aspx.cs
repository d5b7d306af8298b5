/*
 * Administrator page for the server-wide spam settings: whether domains may override them, whether
 * mail within a domain skips spam checks, the low, medium and high weights, and the action taken
 * at each level. LoadLists reads the global settings into the controls and fills a repeater
 * summarising the weight of each enabled check. The save handler fetches the settings again,
 * overwrites only the fields this page edits and writes them back. Each level's subject-prefix row
 * is visible only while that level's action is PrefixSubject, both on load and when its drop-down
 * changes.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

using RenbeRix.HelperClasses;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.Spam;
namespace RenbeRix.SystemAdmin
{
	/// <summary>
	/// Page for the server-wide spam weights and actions.
	/// </summary>
	public class frmSpamOptions : CustomPage
	{
	
		protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
		protected RenbeRix.UserControls.SkinTextImageButton SaveTextImageButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.CheckBox chkReverseDNS;
		protected System.Web.UI.WebControls.CheckBox chkVerifySender;
		protected RenbeRix.UserControls.IconBarSeparator IconBarSeparator1;
		protected RenbeRix.UserControls.SkinTextImageButton SpamSettingsButton;
		protected RenbeRix.UserControls.IconBarSeparator IconBarSeparator2;
		protected RenbeRix.UserControls.SkinTextImageButton SpamWeightsButton;
		protected System.Web.UI.WebControls.CheckBox chkAllowDomainOverride;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected EvbeDex.Web.Controls.CustomPageTitle titleControl2;
		protected System.Web.UI.HtmlControls.HtmlTable SummaryTable;
		protected System.Web.UI.HtmlControls.HtmlTable SettingsTable;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridResults;
		protected RenbeRix.UserControls.SkinTextImageButton SaveSettingsButton;
		protected RenbeRix.UserControls.SkinTextImageButton AddDomainImageButton;
		protected RenbeRix.UserControls.SkinTextImageButton ModifyWeightsButton;
		protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;
		protected RenbeRix.UserControls.SkinTextImageButton Skintextimagebutton1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.HtmlControls.HtmlTable Table1;
		protected System.Web.UI.WebControls.DropDownList DropDownListLow;
		protected System.Web.UI.WebControls.DropDownList DropdownlistMedium;
		protected System.Web.UI.WebControls.DropDownList DropdownlistHigh;
		protected System.Web.UI.WebControls.TextBox WeightLow;
		protected System.Web.UI.WebControls.TextBox WeightMedium;
		protected System.Web.UI.WebControls.TextBox WeightHigh;
		protected System.Web.UI.HtmlControls.HtmlTableRow SubjectTextLowRow;
		protected System.Web.UI.HtmlControls.HtmlTableRow SubjectTextMediumRow;
		protected System.Web.UI.HtmlControls.HtmlTableRow SubjectTextHighRow;
		protected System.Web.UI.WebControls.TextBox TextBoxLow;
		protected System.Web.UI.WebControls.TextBox TextBoxMed;
		protected System.Web.UI.WebControls.TextBox TextBoxHigh;
		protected System.Web.UI.WebControls.Repeater WeightsRepeater;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel11;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel12;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel13;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel14;
		protected System.Web.UI.WebControls.CheckBox chkSkipIntraDomainSpamCheck;

		public frmSpamOptions()
		{
			SkinPart="SystemAdmin";
		}

		/// <summary>
		/// Fills one level's action list with four items whose values, lowercased, are exactly the
		/// cases the save handler switches on; clearing first keeps a repeated call from
		/// duplicating items.
		/// </summary>
		private void AddItems(DropDownList list)
		{
			list.Items.Clear();
			list.Items.Add(new ListItem(PageString("ActionNone"),"None"));
			list.Items.Add(new ListItem(PageString("ActionDelete"),"Delete"));
			list.Items.Add(new ListItem(PageString("ActionMoveToFolder"),"MoveToFolder"));
			list.Items.Add(new ListItem(PageString("ActionPrefixSubject"), "PrefixSubject"));
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Checkbox captions are set on every request, but the lists and stored settings only
			// on first load, so values posted back by the user are not overwritten before the save
			// handler reads them.
			chkAllowDomainOverride.Text = PageString("AllowDomainOverride");
			chkSkipIntraDomainSpamCheck.Text = PageString("SkipIntraDomainSpamCheck");
			if (!IsPostBack)
			{
				AddItems(DropDownListLow);
				AddItems(DropdownlistMedium);
				AddItems(DropdownlistHigh);
				// LoadLists must run after AddItems: it selects each action by value, so each
				// stored action type's name has to match one of the four item values added there.
				LoadLists();
			}

		}

		public void LoadLists()
		{
			SpamSettingsData vars = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
			chkAllowDomainOverride.Checked = vars.SpamCheckSettings.spamCheckAllowDomainOverride;
			chkSkipIntraDomainSpamCheck.Checked = vars.SpamCheckSettings.skipIntraDomainSpamFiltering;

			// Weights are shown as integer text; the save handler parses them back with int.Parse.
			WeightLow.Text = vars.SpamCheckSettings.spamLevelLowWeight.ToString();
			WeightMedium.Text = vars.SpamCheckSettings.spamLevelMedWeight.ToString();
			WeightHigh.Text = vars.SpamCheckSettings.spamLevelHighWeight.ToString();

			DropDownListLow.SelectedValue = vars.SpamCheckSettings.spamLevelLowAction.type.ToString();
			// Comparing in lower case keeps the row visibility independent of the casing of the
			// stored type name.
			SubjectTextLowRow.Visible = DropDownListLow.SelectedValue.ToLower() == "prefixsubject";				
			TextBoxLow.Text = vars.SpamCheckSettings.spamLevelLowAction.argument;
			
			DropdownlistMedium.SelectedValue = vars.SpamCheckSettings.spamLevelMedAction.type.ToString();
			SubjectTextMediumRow.Visible = DropdownlistMedium.SelectedValue.ToLower() == "prefixsubject";				
			TextBoxMed.Text = vars.SpamCheckSettings.spamLevelMedAction.argument;

			DropdownlistHigh.SelectedValue = vars.SpamCheckSettings.spamLevelHighAction.type.ToString();
			SubjectTextHighRow.Visible = DropdownlistHigh.SelectedValue.ToLower() == "prefixsubject";				
			TextBoxHigh.Text = vars.SpamCheckSettings.spamLevelHighAction.argument;

			// Summary table: one row per contributing check, caption in SpamCheck and score in
			// Weight, bound to WeightsRepeater at the end.
			Ip4rLookup[] lsts;
			
			DataRow r;
			System.Data.DataTable tbl = new DataTable();
			tbl.Columns.Add("SpamCheck");
			tbl.Columns.Add("Weight");

			lsts = RemoteWrapper.GetSpamIp4rList(Global.CurrentUser);

			r = tbl.NewRow();

			if (vars.spamCheckBayesian.FilteringEnabled)
			{
				r["SpamCheck"] = PageString("BayesianFiltering");
				r["Weight"] = vars.spamCheckBayesian.FilteringWeight;
				tbl.Rows.Add(r);
			}

			// SPF contributes five rows, one weight per SPF outcome; the invalid-record row shows
			// wtPermError.
			if (vars.spfSettings.enabled)
			{
				r = tbl.NewRow();
				r["SpamCheck"] = PageString("SpfPass");
				r["Weight"] = vars.spfSettings.wtPass;
				tbl.Rows.Add(r);
				r = tbl.NewRow();
				r["SpamCheck"] = PageString("SpfFail");
				r["Weight"] = vars.spfSettings.wtFail;
				tbl.Rows.Add(r);
				r = tbl.NewRow();
				r["SpamCheck"] = PageString("SpfSoftFail");
				r["Weight"] = vars.spfSettings.wtSoftFail;
				tbl.Rows.Add(r);
				r = tbl.NewRow();
				r["SpamCheck"] = PageString("SpfNeutral");
				r["Weight"] = vars.spfSettings.wtNeutral;
				tbl.Rows.Add(r);
				r = tbl.NewRow();
				r["SpamCheck"] = PageString("SpfInvalidRecord");
				r["Weight"] = vars.spfSettings.wtPermError;
				tbl.Rows.Add(r);
			}

			if (vars.spamCheckReverseDns.Enabled)
			{
				r = tbl.NewRow();
				r["SpamCheck"] = PageString("ReverseDNS");
				r["Weight"] = vars.spamCheckReverseDns.Weight;
				tbl.Rows.Add(r);
			}

			// Lookup lists are sorted with the default comparer, and each enabled one adds a row
			// captioned by the SpamListFormat string with its name and lookup domain. Example:
			// Bayesian and SPF enabled, reverse DNS enabled, and two lookups of which one is
			// enabled give 1 + 5 + 1 + 1 = 8 rows.
			Array.Sort(lsts);
			foreach (Ip4rLookup ip4r in lsts)
			{
				r = tbl.NewRow();
				if (ip4r.enabled)
				{
					r["SpamCheck"] = string.Format(PageString("SpamListFormat"), ip4r.name, ip4r.lookupDomain);
					r["Weight"] = ip4r.weight;
					tbl.Rows.Add(r);
				}
			}
			WeightsRepeater.DataSource = tbl;
			WeightsRepeater.DataBind();
			
		}
		

		#region Web Form Designer generated code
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
			this.Skintextimagebutton1.Click += new System.EventHandler(this.Skintextimagebutton1_Click);
			this.DropDownListLow.SelectedIndexChanged += new System.EventHandler(this.DropDownListLow_SelectedIndexChanged);
			this.DropdownlistMedium.SelectedIndexChanged += new System.EventHandler(this.DropdownlistMedium_SelectedIndexChanged);
			this.DropdownlistHigh.SelectedIndexChanged += new System.EventHandler(this.DropdownlistHigh_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Settings are fetched fresh so fields this page does not edit are written back as the
		/// server holds them now. Any exception, such as int.Parse on a weight of "abc", is caught
		/// before SetGlobalSpamSettings runs, so nothing is saved and the failure message is shown.
		/// </summary>
		private void Skintextimagebutton1_Click(object sender, System.EventArgs e)
		{
			try
			{
				SpamSettingsData vars = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
				vars.SpamCheckSettings.spamCheckAllowDomainOverride = chkAllowDomainOverride.Checked;
				vars.SpamCheckSettings.skipIntraDomainSpamFiltering = chkSkipIntraDomainSpamCheck.Checked;

				// int.Parse accepts surrounding white space and a leading sign, and throws on
				// empty text or values outside the Int32 range.
				vars.SpamCheckSettings.spamLevelLowWeight = int.Parse(WeightLow.Text);
				vars.SpamCheckSettings.spamLevelMedWeight = int.Parse(WeightMedium.Text);
				vars.SpamCheckSettings.spamLevelHighWeight = int.Parse(WeightHigh.Text);

				// The low action is rebuilt from its drop-down, and a value matching no case
				// leaves the fetched action unchanged. MoveToFolder always gets the folder
				// argument "Junk E-Mail", PrefixSubject gets the matching text box's content, and
				// the other two get an empty argument.
				switch (DropDownListLow.SelectedValue.ToLower())
				{
					case "none":
						vars.SpamCheckSettings.spamLevelLowAction = new ContentFilterAction2("None","");
						break;
					case "delete":
						vars.SpamCheckSettings.spamLevelLowAction = new ContentFilterAction2("Delete","");
						break;
					case "movetofolder":
						vars.SpamCheckSettings.spamLevelLowAction = new ContentFilterAction2("MoveToFolder","Junk E-Mail");
						break;
					case "prefixsubject":						
						vars.SpamCheckSettings.spamLevelLowAction = new ContentFilterAction2("PrefixSubject",this.TextBoxLow.Text);
						break;
				}

				// Same mapping for the medium level, with TextBoxMed as the subject prefix.
				switch (DropdownlistMedium.SelectedValue.ToLower())
				{
					case "none":
						vars.SpamCheckSettings.spamLevelMedAction = new ContentFilterAction2("None","");
						break;
					case "delete":
						vars.SpamCheckSettings.spamLevelMedAction = new ContentFilterAction2("Delete","");
						break;
					case "movetofolder":
						vars.SpamCheckSettings.spamLevelMedAction = new ContentFilterAction2("MoveToFolder","Junk E-Mail");
						break;
					case "prefixsubject":						
						vars.SpamCheckSettings.spamLevelMedAction = new ContentFilterAction2("PrefixSubject",this.TextBoxMed.Text);
						break;
				}

				// Same mapping for the high level, with TextBoxHigh as the subject prefix.
				switch (DropdownlistHigh.SelectedValue.ToLower())
				{
					case "none":
						vars.SpamCheckSettings.spamLevelHighAction = new ContentFilterAction2("None","");
						break;
					case "delete":
						vars.SpamCheckSettings.spamLevelHighAction = new ContentFilterAction2("Delete","");
						break;
					case "movetofolder":
						vars.SpamCheckSettings.spamLevelHighAction = new ContentFilterAction2("MoveToFolder","Junk E-Mail");
						break;
					case "prefixsubject":						
						vars.SpamCheckSettings.spamLevelHighAction = new ContentFilterAction2("PrefixSubject",this.TextBoxHigh.Text);
						break;
				}

				// The success message is set only after the write returns without throwing.
				RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, vars);
				ResultSuccess = GlobalString(GLOBAL_SettingsSaved);
			}
			catch
			{
				ResultFailure=GlobalString(GLOBAL_FailedToSaveSettings);
			}
		}

		/// <summary>
		/// Runs when a postback carries a changed low-level selection and applies the same
		/// PrefixSubject rule as LoadLists; the medium and high handlers below do the same for
		/// their rows.
		/// </summary>
		private void DropDownListLow_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SubjectTextLowRow.Visible=DropDownListLow.SelectedValue.ToLower()=="prefixsubject";
		}

		private void DropdownlistMedium_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SubjectTextMediumRow.Visible=DropdownlistMedium.SelectedValue.ToLower()=="prefixsubject";
		}

		private void DropdownlistHigh_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SubjectTextHighRow.Visible=DropdownlistHigh.SelectedValue.ToLower()=="prefixsubject";
		}
	}
}

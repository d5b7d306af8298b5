/*
 * Walks the user through adding one content filter rule in steps: rule type, then a search string
 * and condition or a spam weight, then an action. The current step is kept in view state. Setting
 * ViewMode hides every step row and button, shows the ones for the new step, and sets the title
 * and tip on the page two levels up, which must be a CustomPage. btnNext_Click picks the next step
 * from the selected rule type. btnAdd_Click builds a ContentFilterRule from the inputs, saves it
 * for the user or, in DomainMode, for the domain, and redirects to Referrer.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvbeDex.WebControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Utilities;

using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.UserControls
{
	/// <summary>
	///		Summary description for ContentRuleBox.
	/// </summary>
	public abstract class ContentRuleBox : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.DropDownList lstActions;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.LinkButton btnAdd;
		protected EvbeDex.WebControls.ValidatedTextBox txtText;
		protected System.Web.UI.WebControls.DropDownList lstFolders;
		protected EvbeDex.WebControls.ValidatedTextBox txtSpamWeight;
		protected System.Web.UI.WebControls.LinkButton btnNext;
		protected System.Web.UI.HtmlControls.HtmlTableRow pnlSearchString;
		protected System.Web.UI.HtmlControls.HtmlTableRow pnlCondition;
		protected System.Web.UI.HtmlControls.HtmlTableRow pnlSpamWeight;
		protected System.Web.UI.HtmlControls.HtmlTableRow pnlActions;
		protected EvbeDex.WebControls.ValidatedTextBox txtForwardAddress;
		protected System.Web.UI.HtmlControls.HtmlTableRow pnlForwardAddress;
		protected System.Web.UI.HtmlControls.HtmlTableRow pnlFolders;
		protected System.Web.UI.WebControls.DropDownList lstRuleType;
		protected System.Web.UI.HtmlControls.HtmlTableRow pnlRuleType;
		protected System.Web.UI.WebControls.Label lblSpamList;
		protected System.Web.UI.WebControls.DropDownList lstCondition;

		#region Events

		protected override void OnInit(EventArgs e)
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
			this.lstActions.SelectedIndexChanged += new System.EventHandler(this.lstActions_SelectedIndexChanged);
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				try
				{
					// Setup runs only on the first load, and any exception is logged rather than
					// rethrown, so the control still renders.
					ViewMode = ViewModes.RuleType;
					if (DomainMode)
					{
						// DomainMode must already be set when Load runs, because in domain mode
						// whatever item is last in the action list is removed here.
						lstActions.Items.Remove(lstActions.Items[lstActions.Items.Count - 1]);
					}

					// The page the user came from is kept so that Cancel and Add can return to it.
					if (Request.UrlReferrer != null)
						Referrer = Request.UrlReferrer.ToString();
				
					SetupSpam();
				}
				catch (Exception ex)
				{
					Utility.LogError(ex, "Failure to load contentrulebox.ascx");
				}
			}
		}

		public string Referrer
		{
			get 
			{
				// A non-empty ReturnURL wins over the stored referrer, and the folder view page is
				// the fallback when neither is set.
				if (ReturnURL.Length > 0)
					return ReturnURL;

				object returnUrl = this.ViewState["___Referrer"];

				if (returnUrl != null)
				{
					return (string) returnUrl;
				}
				else
				{
					return Utility.WebSiteConstants.VirtualAppPath + "main/frmViewAllFolders.aspx";
				}
			}
			set
			{
				this.ViewState["___Referrer"] = value;
			}
		}

		public string ReturnURL
		{
			get
			{
				object returnUrl = this.ViewState["___ReturnURL"];
				if (returnUrl != null)
					return (string) returnUrl;
				else
					return string.Empty;
			}
			set
			{
				this.ViewState["___ReturnURL"] = value;
			}
		}

		protected string ParentTitle
		{
			get 
			{
				// The control must sit two levels below a CustomPage, since the cast throws for
				// any other grandparent.
				return (((CustomPage)this.Parent.Parent).Title);
			}
			set 
			{
				((CustomPage)this.Parent.Parent).Title = value;
			}
		}

		protected ViewModes ViewMode
		{
			get 
			{
				object viewMode = this.ViewState["___ViewMode"];
				if (viewMode != null)
					return (ViewModes) viewMode;
				else
					return ViewModes.RuleType;
			}
			set 
			{
				
				// Every step row and both buttons are hidden first, so only what the switch
				// re-enables is shown.
				pnlRuleType.Visible = false;
				pnlSearchString.Visible = false;
				pnlCondition.Visible = false;
				pnlSpamWeight.Visible = false;
				pnlActions.Visible = false;
				pnlForwardAddress.Visible = false;
				pnlFolders.Visible = false;

				btnAdd.Visible = false;
				btnNext.Visible = false;

				switch (value)
				{
					case ViewModes.RuleType:
						ParentTitle = "Rule Type";
						ShowTipText("From this page you can choose different parts of an email to filter on, including the total spam weight of the message, if configured by the domain administrator.");
						pnlRuleType.Visible = true;
						btnNext.Visible = true;
						break;
					case ViewModes.SearchString:
						ParentTitle = "Search String";
						ShowTipText("In this page you need to provide the string you are going to filter on.");
						pnlSearchString.Visible = true;
						btnNext.Visible = true;
						break;
					case ViewModes.Condition:
						ParentTitle = "Condition";
						ShowTipText("In this page you are able to choose a condition your search criteria should meet.");
						pnlCondition.Visible = true;
						btnNext.Visible = true;
						break;
					case ViewModes.SpamWeight:
						ParentTitle = "Spam Weight";
						ShowTipText("In this page you need to provide the spam weight that you would like to filter on.");
						pnlSpamWeight.Visible = true;
						btnNext.Visible = true;
						break;
					case ViewModes.Action:
						ParentTitle = "Action";
						ShowTipText("In this page you are able to choose an action to take for this filtered item.  If you’re setting this filter at the user level, an additional option “Move to Folder” will be available.");
						pnlActions.Visible = true;
						btnAdd.Visible = true;

						
						// ViewMode is read before the new value is stored below, so this sees the
						// previous step. Coming from SpamWeight removes the bounce action, and
						// coming from SearchString or Condition adds it back if it was removed
						// earlier.
						if (ViewMode == ViewModes.SpamWeight)
						{
							RemoveBounceOption();
						}
						else 
						{
							ShowBounceOption();
						}

						break;
				}
				
				this.ViewState["___ViewMode"] = value;
			}
		}

		private void RemoveBounceOption()
		{
			//Find Bounce Option
			ListItem toRemove = null;
			foreach (ListItem li in lstActions.Items)
			{
				// Items match on a case-insensitive "bounce" in their text, and only the first
				// match is removed.
				if (li.Text.ToLower().IndexOf("bounce") > -1)
				{
					toRemove = li;
					break;
				}
			}

			//Remove if found
			if (toRemove != null)
			{
				lstActions.Items.Remove(toRemove);
			}
		}
		
		private void ShowBounceOption()
		{
			bool bVisible = false;
			//Find Bounce Option
			foreach (ListItem li in lstActions.Items)
			{
				if (li.Text.ToLower().IndexOf("bounce") > -1)
				{
					bVisible = true;
					break;
				}
			}

			//Add if not found
			if (!bVisible)
			{
				lstActions.Items.Add(new ListItem("Bounce Message to Sender", "Bounce Message to Sender"));
			}
		}

		private void ShowTipText(string TipText)
		{
			((CustomPage) this.Parent.Parent).TipText = TipText;
		}

		#endregion

		#region Public properties

		public bool	DomainMode
		{
			get 
			{
				try
				{
					// Convert.ToBoolean gives false when nothing is stored, and the catch gives
					// false for a stored value it cannot convert.
					return Convert.ToBoolean(this.ViewState["___DomainMode"]);
				}
				catch
				{
					return false;
				}
			}
			set
			{
				this.ViewState["___DomainMode"] = value;
			}
		}

		#endregion
		
		#region events
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Response.Redirect(Referrer);
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			switch (ViewMode)
			{
				case ViewModes.RuleType:
					// Rule type values containing "spam" go to the spam weight step, and all
					// others need a search string first.
					if (lstRuleType.SelectedItem.Value.ToLower().IndexOf("spam") == -1)
					{
						ViewMode = ViewModes.SearchString;
					}
					else
					{
						ViewMode = ViewModes.SpamWeight;
					}
					break;
				case ViewModes.SearchString:
					// Body rules skip the condition step and go straight to the action.
					if (lstRuleType.SelectedItem.Value.ToLower().IndexOf("body") > -1)
					{
						ViewMode = ViewModes.Action;
					}
					else
					{
						ViewMode = ViewModes.Condition;
					}
					break;
				case ViewModes.Condition:
					ViewMode = ViewModes.Action;
					break;
				case ViewModes.SpamWeight:
					// An invalid weight keeps the user on this step and shows an error on the
					// parent page.
					if (txtSpamWeight.Validate() == false)
					{
						ShowError("Spam Weight must be a positive integer less than " + int.MaxValue.ToString("n0"));
						return;
					}
					ViewMode = ViewModes.Action;
					break;
				default:
					// The Action step has no next step, because the rule is saved through btnAdd
					// instead.
					return;
			}
		}

		private void TakeOutBryonsItems() 
		{
		}

		private void PutInBryonsItems() 
		{
		}

		private void lstActions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string lstVal = lstActions.SelectedItem.Value.ToLower();
			// Shows the extra input the chosen action needs: an address for forwarding or a folder
			// list for moving. Any other action hides both.
			if(lstVal.IndexOf("forward message") > -1) 
			{
				pnlForwardAddress.Visible = true;
				pnlFolders.Visible = false;
			} 
			else if (lstVal.IndexOf("move to folder") > -1) 
			{
				PopulateFolders();
				pnlFolders.Visible = true;
				pnlForwardAddress.Visible = false;
			} 
			else 
			{
				pnlFolders.Visible = false;
				pnlForwardAddress.Visible = false;
			}
		}

		private void PopulateFolders() 
		{
			// The folder list is filled only while it is still empty, from the current user's
			// folder names.
			if (lstFolders.Items.Count == 0) 
			{
				string[] buckets = HelperClasses.Users.UserCache.ListFolderNames(Global.CurrentUser, Global.CurrentUser.EmailAddress);
				foreach (string bucket in buckets) 
				{
					lstFolders.Items.Add(bucket);
				}
			}
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// The forward address is checked here by its text box validator, and again further
			// down by Parser.VerifyEmail once the action is known to be forwarding.
			if (pnlForwardAddress.Visible && txtForwardAddress.Validate() == false) 
			{
				ShowError("Invalid email address");
				return;
			}

			ContentFilterRule rule = new ContentFilterRule();
			rule.SearchString = txtText.Text;
			rule.SetAction(lstActions.SelectedItem.Value);
			rule.SetField(lstRuleType.SelectedItem.Value);

			// Spam rules take their weight from the text box validated at the spam weight step,
			// while other rules take the selected condition type.
			if (lstRuleType.SelectedItem.Value.ToLower().StartsWith("spam")) 
			{
				rule.SpamWeight = Convert.ToInt32(txtSpamWeight.Text);
			} 
			else 
			{
				rule.SetType(lstCondition.SelectedItem.Value);
			}

			if (rule.Action == ContentFilterAction.MoveToFolder) 
			{
				// Move to folder stores the selected folder's text as the action argument.
				rule.ActionArgument = lstFolders.SelectedItem.Text;
			} 
			else if (rule.Action == ContentFilterAction.ForwardMessage) 
			{
				if (Parser.VerifyEmail(txtForwardAddress.Text) == false) 
				{
					ShowError("Invalid Email Address: " + txtForwardAddress.Text);
					return;
				}
				rule.ActionArgument = txtForwardAddress.Text;
			}

			// Domain mode saves the rule for the current user's domain, and otherwise it is saved
			// for the current user's address.
			if (DomainMode) 
			{
				RemoteWrapper.AddContentFilterRule_Domain(Global.CurrentUser, Global.CurrentUser.domain, rule);
			} 
			else 
			{
				RemoteWrapper.AddContentFilterRule_User(Global.CurrentUser, Global.CurrentUser.EmailAddress, rule);
			}

			// After saving, both modes redirect to Referrer.
			if (DomainMode) 
			{
				Response.Redirect(Referrer);
			} 
			else 
			{
				Response.Redirect(Referrer);
			}
		}

	    private void ShowError(string error)
		{
			((CustomPage) this.Parent.Parent).ErrorText = error;
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Fills spam checks and hides spam option if none available
		/// </summary>
		private void SetupSpam()
		{
			// The spam checks come from the current user's domain settings and are read on each
			// first load.
			SpamCheckData[] spdList = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).spamChecks;
			if (spdList.Length == 0) 
			{
				lstRuleType.Items.Remove("Spam");
			} 
			else 
			{
				PopulateCurrentSpamList(spdList);
			}
		}

		/// <summary>
		/// Populates current spam list
		/// </summary>
		/// <param name="spdList"></param>
		private void PopulateCurrentSpamList(SpamCheckData[] spdList)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("<table align=center><tr><td class=normalblack>Current domain spam weights<br>");
			sb.Append("<table width=100% align=center class=datatable><tr><th align=left><b>Name</b></th><th align=right><b>Weight</b></th></tr>");

			// Each spam check adds one row with its name and weight to the HTML table shown in
			// lblSpamList.
			foreach (SpamCheckData scd in spdList)
			{
				sb.AppendFormat("<tr><td>{0}</td><td align=right>{1}</td></tr>", scd.Name, scd.Weight);
			}

			sb.Append("</table>");
			sb.Append("</td></tr></table>");

			lblSpamList.Text = sb.ToString();
		}
		#endregion events

		/// <summary>
		/// The steps the wizard can visit, in order. RuleType is also the default when no step is
		/// stored in view state.
		/// </summary>
		public enum ViewModes {RuleType, SearchString, Condition, SpamWeight, Action};

	}
}

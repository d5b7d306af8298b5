/*
 * Shows content filter rules in a list box and lets the user reorder and remove them. Each item's
 * text is the rule's string form and its value is the rule's hash. Save rebuilds the rules from
 * those hashes in list order and writes them back. DomainMode, kept in view state, chooses whether
 * rules are read and written for the current user's domain or for their email address. Rules load
 * only on the first request, and moves and removals call Save at once, while Add only raises
 * OnAddClick.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio;
using OrmInterface=EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;

namespace RenbeRix.UserControls
{
	/// <summary>
	///		Summary description for UpDownBox.
	/// </summary>
	public abstract class UpDownBox : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.ImageButton btnUp;
		protected System.Web.UI.WebControls.ImageButton btnDown;
		protected System.Web.UI.WebControls.LinkButton btnRemove;
		protected System.Web.UI.WebControls.LinkButton btnAdd;
		protected System.Web.UI.WebControls.ListBox lbList;

		protected override void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnUp.Click += new System.Web.UI.ImageClickEventHandler(this.btnUp_Click);
			this.btnDown.Click += new System.Web.UI.ImageClickEventHandler(this.btnDown_Click);
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				PopulateRules();
			}
		}

		private void PopulateRules()
		{
			lbList.Items.Clear();
			ContentFilterRule[] rules;
			if (DomainMode)
			{
				rules = RemoteWrapper.GetContentFilterRules_Domain(Global.CurrentUser, Global.CurrentUser.domain);
			}
			else
			{
				rules = RemoteWrapper.GetContentFilterRules_User(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			}
			foreach (ContentFilterRule rule in rules)
			{
				lbList.Items.Add(new ListItem(rule.ToString(), rule.GetHash()));
			}
			if (lbList.Items.Count > 0)
				lbList.SelectedIndex = 0;
		}

		/// <summary>
		/// An unset entry converts to false, and the catch also returns false for a stored value
		/// Convert cannot turn into a bool, so user mode is the default; a host must set it before
		/// Load for the first fill to use domain rules.
		/// </summary>
		public bool DomainMode
		{
			get
			{
				try
				{
					return Convert.ToBoolean(ViewState["___DomainMode"]);
				}
				catch
				{
					return false;
				}
			}
			set
			{
				ViewState["___DomainMode"] = value;
			}
		}

		/// <summary>
		/// Swaps by moving the next item up rather than the selected one down: with the selection
		/// at index 1 of 3, item 2 is reinserted at 1, and the selected item ends at 2, still
		/// selected.
		/// </summary>
		private void btnDown_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			int index = lbList.SelectedIndex;
			if (index != -1)
			{
				if (index < lbList.Items.Count - 1)
				{
					ListItem li = lbList.Items[index + 1];
					lbList.Items.Remove(li);
					lbList.Items.Insert(index, li);
				}
			}
			Save();
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			// The snapshot lets items be removed without changing the collection being enumerated.
			ListItem[] objArr = new ListItem[lbList.Items.Count];
			lbList.Items.CopyTo(objArr, 0);
			foreach (ListItem li in objArr)
			{
				if (li.Selected)
				{
					lbList.Items.Remove(li);
				}
			}
			Save();
		}

		public void Save()
		{
			// Array order becomes the stored rule order, which is why each move saves.
			ContentFilterRule[] d = new ContentFilterRule[lbList.Items.Count];
			for (int i=0; i<lbList.Items.Count; i++)
			{
				d[i] = ContentFilterRule.FromHash(lbList.Items[i].Value);
			}
			if (DomainMode)
			{
				RemoteWrapper.SetContentFilterRules_Domain(Global.CurrentUser, Global.CurrentUser.domain, d);
			}
			else
			{
				RemoteWrapper.SetContentFilterRules_User(Global.CurrentUser, Global.CurrentUser.EmailAddress, d);
			}   

        }

		private void btnUp_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if (lbList.SelectedIndex > 0)
			{
				int orig = lbList.SelectedIndex;
				ListItem li = lbList.Items[orig - 1];
				lbList.Items.Remove(li);
				lbList.Items.Insert(orig, li);
			}
			Save();
        }

        /// <summary>
        /// The empty static handler means the call in btnAdd_Click never hits a null delegate when
        /// the host has not subscribed.
        /// </summary>
        public event EventHandler OnAddClick = new EventHandler(AddClick);

        protected static void AddClick(object sender, EventArgs e)
        {
        }
        private void btnAdd_Click(object sender, EventArgs e)
        {
            OnAddClick(this, EventArgs.Empty);
        }
    }
}

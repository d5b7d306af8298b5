/*
 * Lists the server's domains in a searchable, pageable grid and handles domain actions that arrive
 * in the query string on the first request. Those actions are a reload, impersonating a domain's
 * primary admin, and a delete confirmation that the YesNoDialog answers on postback. Searching
 * stores its text in Global.LastDomainSearch, so the last search is shown again when the page is
 * opened later. The page number lives in view state, and LoadDomains sorts the filtered list,
 * binds it and hides row links when nothing matches.
 */
namespace RenbeRix.SystemAdmin {
    using RenbeRix.HelperClasses;
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using EvbeDex.ZallaLio.Utilities;
    using EvbeDex.ZallaLio.Remoting;
    using global::ZallaLio.RemoteInterface.DataClasses;

    public class frmManageDomains : CustomPage {
        protected System.Web.UI.WebControls.LinkButton btnAddNewDomain;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.DropDownList lstServers;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.TextBox txtSearch;
        protected System.Web.UI.WebControls.Label Label3;
        protected System.Web.UI.WebControls.DropDownList lstRows;
        protected System.Web.UI.WebControls.LinkButton btnGo;
        protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
        protected System.Web.UI.WebControls.DataGrid dgResults;
        protected RenbeRix.UserControls.YesNoDialog ucYesNo;

        /// <summary>
        /// Handlers are attached before base.OnInit so they are in place before the page's Load and
        /// postback events fire.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            AttachEvents();
            base.OnInit(e);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
            this.dgResults.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.PageChanged);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        private void AttachEvents() {
            this.ucYesNo.OnYesClick += new System.EventHandler(this.btnYes_Click);
            // A shared helper handles ItemCreated for the results grid.
            this.dgResults.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(RenbeRix.DataGridHelper.ItemCreatedInner);
        }
        
        private void Page_Load(object sender, System.EventArgs e) {
            //the javascript on this page needs to know the event target
            this.Page.RegisterHiddenField("__EVENTTARGET", "btnGo");

            RenbeRix.HelperClasses.MENU_Functions.BuildAdminMenu(WinXpMenu, this);

            if (!IsPostBack) {
                //check to see if a domain needs reloading
                string ReloadDomain = Request.QueryString["reloaddomain"];

                // A reloaddomain value triggers a reload; a failure is reported in ErrorText and
                // the rest of the first-load steps still run.
                if (ReloadDomain != null && ReloadDomain.Length > 0) {
                    try {
                        RemoteWrapper.ReloadDomain(Global.CurrentUser, ReloadDomain);

                        //show the label saying the domain has been reloaded (if we aren't in NT Event Viewer mode)
                        if (Request.QueryString["hideresult"] == null) {
                            this.ResultSuccess = string.Format("The domain '{0}' has been reloaded.", ReloadDomain);
                        }
                    } catch {
                        this.ErrorText = string.Format("Failed to reload the domain '{0}'", ReloadDomain);
                    }
                }

                // Restores the previous search text and runs it, so returning to the page shows
                // the same results.
                if (Global.LastDomainSearch != null) {
                    this.txtSearch.Text = Global.LastDomainSearch;
                    this.LoadDomains();
                }

                //set the title
                this.Title = "Manage Domains";

                // Impersonation replaces Global.CurrentUser, and every branch below ends in
                // Response.Redirect, which ends the response, so the delete and config steps after
                // it do not run.
                string dom = Request.QueryString["ImpersonateDomain"];
                if (dom != null && dom != "") {
                    //there is a domain to impersonate
                    UserData u = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, dom);

                    // With no primary admin the current user is cleared and the browser goes to
                    // the domain's user administration page.
                    if (u.Equals(UserData.Empty)) {
                        //the user was empty, lets just redirect
                        Global.CurrentUser = null;
                        Response.Redirect("../DomainAdmin/frmUserAdministration.aspx?domain=" + Request.QueryString["ImpersonateDomain"]);
                    }
                    else {
                        //we got an admin, lets log him in
                        Global.CurrentUser = RenbeRix.Login.login(u.EmailAddress, u.password);

                        //check to see if a new window needs to be opened
                        string Page = Request.QueryString["page"];
                        // The "page" value is appended to the application path as given; without
                        // it the folder view is opened.
                        if (Page != null && Page.Length > 0) {
                            Response.Redirect(Utility.WebSiteConstants.VirtualAppPath + Page);
                        } else {
                            Response.Redirect(Utility.WebSiteConstants.VirtualAppPath + "main/frmViewAllFolders.aspx");
                        }
                    }
                }

                //check to see if there is a domain to be deleted
                string deleteDomain = Request.QueryString["deletedomain"];
                // Counts users and aliases only to show them in the confirmation dialog; nothing
                // is deleted until the Yes click posts back.
                if (deleteDomain != null && deleteDomain != "") {
                    //we've got a domain we want to check if we want to delete
                    int numUsers = RemoteWrapper.ListUsers(Global.CurrentUser, deleteDomain).Length;
                    int numAliases = RemoteWrapper.ListAliases(Global.CurrentUser, deleteDomain).Length;

                    ucYesNo.TitleBarText = "Delete Domain";
                    ucYesNo.Items.Clear();
                    ucYesNo.ManualOverride = true;
                    ucYesNo.Columns = 2;
                    // The domain name is HTML-encoded before going into the dialog markup, while
                    // the counts are numbers and are added as they are.
                    ucYesNo.InnerHTML = "<tr><td class=normalblack>Domain</td><td class=normalblack><b>" + HttpUtility.HtmlEncode(deleteDomain) + "</b></td></tr>";
                    ucYesNo.InnerHTML += "<tr><td class=normalblack>Users</td><td class=normalblack><b>" + numUsers + "</b></td></tr>";
                    ucYesNo.InnerHTML += "<tr><td class=normalblack>Aliases</td><td class=normalblack><b>" + numAliases + "</b></td></tr>";
                    // This checkbox is plain HTML rather than a server control, so its state is
                    // read back from the raw request in btnYes_Click.
                    ucYesNo.InnerHTML += "<tr><td colspan=2 align=center><span class=\"normalblack\"><input id=\"chkDeleteFiles\" type=\"checkbox\" name=\"chkDeleteFiles\" ><label for=\"chkDeleteFiles\">Delete all files</label></span></td></tr>";
                    this.ucYesNo.Columns = 2;

                    this.ucYesNo.Visible = true;
                }

                //show message about config dir permissions
                if (Request.QueryString["configshows"] == "true") {
                    this.ErrorText = "The config directory's permissions are currently set to allow everyone to view the files in the config directory.  Please refer to the documentation to see how to remedy this problem, or contact support@evbedex.com";
                }
            }
        }

        private void btnYes_Click(object sender, System.EventArgs e) {
            // The domain is read from the query string again, because the dialog postback still
            // carries the deletedomain value in the URL.
            string domainName = Request.QueryString["deletedomain"];

            if (domainName != null && domainName != "") {
                try {
                    //delete the domain
                    string chkDeleteFiles = Request["chkDeleteFiles"];
                    // Browsers post "on" for a checked checkbox that has no value attribute, and
                    // nothing at all when it is unchecked.
                    bool deleteFiles = (chkDeleteFiles != null && chkDeleteFiles == "on");

                    RemoteWrapper.DeleteDomain(Global.CurrentUser, domainName, deleteFiles);

                    this.ucYesNo.Visible = false;

                    //reload the domain
                    this.btnGo_Click(this, EventArgs.Empty);

                    this.ErrorText = string.Empty;
                } catch(Exception ex){
                    this.ErrorText = "Deletion failed.";
                    Utility.LogError(ex, "Domain Deletion Failed: " + domainName);

                    this.ucYesNo.Visible = false;

                    //reload the domain
                    this.btnGo_Click(this, EventArgs.Empty);
                }
            }
        }

        private void btnGo_Click(object sender, System.EventArgs e) {
            // Remembering the text here is what lets Page_Load replay the search on a later visit.
            Global.LastDomainSearch = this.txtSearch.Text;
            this.LoadDomains();
        }

        private void LoadDomains() {
            try {
                // A row count of 0 turns paging off and shows every domain; for example, 25 gives
                // pages of 25 starting at the page held in view state.
                int RowsToShow = Convert.ToInt32(lstRows.SelectedItem.Value);

                if (RowsToShow == 0) {
                    dgResults.AllowPaging = false;
                } else {
                    dgResults.AllowPaging = true;
                    dgResults.PageSize = RowsToShow;
                    dgResults.CurrentPageIndex = this.CurrentPage;
                }

                DomainData[] domains;

                domains = RemoteWrapper.ListDomains(Global.CurrentUser);

                //filter the data
                domains = this.FilterDomains(domains, this.txtSearch.Text);

                DomainDataIndexed[] domInd = GetArray(domains);

                int count = domInd.Length;
                
                // With no matches, a placeholder row named "name" is bound so the grid still draws
                // a row; the footer still uses the real count of 0.
                if (count == 0) {
                    DomainDataIndexed[] newDomInd = new DomainDataIndexed[] {
				        new DomainDataIndexed("name")
			        };

                    domInd = newDomInd;
                }

                dgResults.DataSource = domInd;

                //make some footer text
                this.dgResults.Columns[0].FooterText = string.Format("{0} row(s)", count);
                
                // DataBind throws when the stored page index is past the last page, for example
                // after a narrower search; the retry binds page 0 and resets the stored page.
                try{ dgResults.DataBind(); }
                catch {
                    //just take the first page
                    this.CurrentPage = 0;
                    dgResults.CurrentPageIndex = 0;
                    dgResults.DataBind();
                }

                //allow them to impersonate if they found any domains
                if (count == 0) {
                    //reset html
                    dgResults.Items[0].Cells[0].Text = "&nbsp;";
                    //hide the fields we don't care about
                    dgResults.Columns[2].Visible = false;
                    for (int j=1; j<dgResults.Items[0].Cells.Count; j++) {
                        foreach(System.Web.UI.Control item in dgResults.Items[0].Cells[j].Controls) {
                            if (item is HyperLink) {
                                item.Visible = false;
                            }
                        }
                    }
                } else {
                    dgResults.Columns[2].Visible = true;
                }
            } catch (Exception ex) {
                this.ErrorText = "Failed to display results.  Try a different search string.";
                Utility.LogError(ex, "LoadDomains()");
            }
        }

        /// <summary>
        /// Matches are case-insensitive substrings, so "EX" keeps "mail.example.com"; an empty
        /// search returns the input array itself.
        /// </summary>
        private DomainData[] FilterDomains(DomainData[] data, string searchString) {
            if (searchString.Length == 0) {
                return data;
            } else {
                System.Collections.ArrayList list = new System.Collections.ArrayList();
                foreach (DomainData item in data) {
                    if (item.name.ToLower().IndexOf(searchString.ToLower()) > -1) {
                        list.Add(item);
                    }
                }

                if (list.Count == 0) {
                    return new DomainData[0];
                } else {
                    // The typed array is built from the runtime type of the first match so the
                    // cast to DomainData[] succeeds.
                    return (DomainData[])(list.ToArray(list[0].GetType()));
                }
            }
        }

        /// <summary>
        /// Convert.ToInt32 turns a missing view state entry (null) into 0, so the first page is the
        /// default.
        /// </summary>
        private int CurrentPage {
            get {
                return Convert.ToInt32(ViewState["___PageNum"]);
            }
            set {
                this.ViewState["___PageNum"] = value;
            }
        }

        private void lstRows_SelectedIndexChanged(object sender, System.EventArgs e) {
            this.CurrentPage = 0;
        }

	    /// <summary>
	    /// Stores the page the grid asked for and rebinds with the same search text.
	    /// </summary>
	    private void PageChanged(object sender, DataGridPageChangedEventArgs e) {
            this.CurrentPage = e.NewPageIndex;
            LoadDomains();
        }

        public void dgResults_ItemCommand(object source, DataGridCommandEventArgs e) {
			string domain = ((TableRow)e.Item).Cells[0].Text;
		}

		protected void btnAddNewDomain_Click(object sender, System.EventArgs e) {
            // Sends the browser to the page that adds a new domain.
            Response.Redirect("frmAddEditDomain.aspx");
		}

        //custom user commands
        public void btnDoAction_Command(object sender,CommandEventArgs e)
        {
            // Finds the grid row whose first-cell link text equals the command argument, reads the
            // target page from the drop-down in that row, and redirects back here so Page_Load
            // performs the impersonation.
            string commandArg = e.CommandArgument.ToString();

            foreach (DataGridItem i in dgResults.Items) {
                string currDomain = ((HyperLink)((TableRow)i).Cells[0].Controls[0]).Text;
                if (currDomain == commandArg) {
                    //them we've got a match
                    DropDownList lstTargetWindow = (DropDownList)(((TableRow)i).Cells[2].Controls[1]);
                    string target = lstTargetWindow.SelectedItem.Value;
                    Response.Redirect(string.Format("frmManageDomains.aspx?ImpersonateDomain={0}&page={1}", commandArg, target));
                }
            }
        }

        /// <summary>
        /// SortedList keys the domains by name, so the grid shows them in name order, and a domain
        /// with a repeated name makes Add throw, so the repeat is skipped.
        /// </summary>
        private DomainDataIndexed[] GetArray(DomainData[] domains) {
            //get the primary domain so we can sort them alphabetically
            System.Collections.SortedList sortedDomains = new System.Collections.SortedList(domains.Length + 1);
            //need to sort this array so that the primary domain is always on the top
            foreach (DomainData item in domains) {
                try { sortedDomains.Add(item.name, item);
                } catch { }
            }

            DomainDataIndexed[] doms = new DomainDataIndexed[domains.Length];

            int index = 0;
            foreach(DomainData d in sortedDomains.Values) {
                //create new copy
                doms[index] = DomainDataIndexed.FromDomainData(d, index + 3);
                index++;
            }

            return doms;
        }

        /// <summary>
        /// Adds a settable index and an HTML link to DomainData for binding in the grid.
        /// </summary>
        class DomainDataIndexed : DomainData {
            protected int _index = -1;

            public DomainDataIndexed(string name) : base(name) { }

            public int index {
                set { _index = value; } 
                get { return _index; }
            }

            /// <summary>
            /// Gets a hyperlink for this domain
            /// </summary>
            public string link {
                get {
                    // Links to this page with ImpersonateDomain in a named window, and adds a red
                    // [DISABLED] marker when the domain is not enabled.
                    string str = string.Format("<a href=\"frmManageDomains.aspx?ImpersonateDomain={0}\" target=\"newdomainwindow\">{0}</a>{1}",
                        this.name, (this.IsEnabled ? string.Empty : "  <font color=red>[DISABLED]</font>"));
                                
                    return str;
                }
            }

            /// <summary>
            /// Only the name and the enabled flag are copied from the source object, together with
            /// the given index.
            /// </summary>
            public static DomainDataIndexed FromDomainData(DomainData dom, int index) {
                DomainDataIndexed newDom = new DomainDataIndexed(dom.name);
                newDom.IsEnabled = dom.IsEnabled;
                newDom.index = index;

                return newDom;
            }
        }

        private void Button1_Click(object sender, System.EventArgs e) {
            this.ucYesNo.Visible = true;
        }
	}
}

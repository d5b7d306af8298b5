/*
 * Lists the current domain's email aliases in a grid and lets the user add, edit and delete them;
 * the search string is kept in session. OnInit wires the search bar, menu buttons and refresh link
 * to handlers, and each handler that changes what is shown rebuilds the grid through GenerateGrid.
 * GenerateGrid fetches matching aliases remotely, sorts them by name, drops disposable ones and
 * binds the rest as GridEmailAlias rows. Adding opens a client-side dialog only while the domain's
 * alias limit allows it. Deleting clears the catch-all if it named a removed alias, logs each
 * removal and invalidates cached autocomplete data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZallaLio;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using EvbeDex.Common.Logging;
using RenbeRix.HelperClasses.Logs;
using Alias = ZallaLio.RemoteInterface.DataClasses.AliasData;

namespace RenbeRix.DomainAdmin
{
	public partial class frmAliases : CustomPage
	{
		/// <summary>
		/// The search string for this page
		/// </summary>
		private String SearchString { get { return Session["LastAliasSearchString"] != null ? (String)Session["LastAliasSearchString"] : String.Empty; } set { Session["LastAliasSearchString"] = value; } }

		/// <summary>
		/// The on initialization event for this page
		/// </summary>
		/// <param name="e">The arguments for the load event</param>
		protected override void OnInit(EventArgs e)
		{
			// Handlers are attached before base.OnInit, so they are in place for the Load event
			// and for postback events raised later in the request.
			this.Load += new System.EventHandler(Page_Load);
			this.SearchBar.DoSearch += new EventHandler<UserControls.SearchBarDoSearchEventArgs>(this.btnGo_Click);
			this.SearchBar.ClearSearch += new EventHandler(this.btnClear_Click);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			lnkRefresh.Click += new System.EventHandler(this.lnkRefresh_Click);
			base.OnInit(e);
		}

		/// <summary>
		/// Shows the multi add dialog
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			try
			{
				// A MaxAliases of zero counts as no limit in the check below.
				int max = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).MaxAliases;
				int count = RemoteWrapper.GetDomain(Global.CurrentUser, Global.CurrentUser.Domain).AliasCount;

				// Example: max 10 with count 9 opens the dialog, max 10 with count 10 shows the
				// limit error, and max 0 always opens it.
				if (max == 0 || max > count)
					ScriptManager.RegisterStartupScript(this, this.GetType(), "AddAlias", "NewItem();", true);
				else
					ResultFailure = Strings.DomainAdmin.frmAlias.ErrorDomainLimitReached;
			}
			catch (Exception)
			{
				// A failure in either remote lookup shows a generic message instead of being
				// rethrown, and no dialog opens.
				ResultFailure = GlobalStrings.GeneralPageError;
			}
		}

		/// <summary>
		/// The main page load function
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
			this.Title = GlobalStrings.Aliases + (Global.IsImpersonating ? " [" + Global.CurrentUser.Domain + "]" : "");

			try
			{
				// The catch-all button is shown unless the domain's restriction level is Disabled.
				// An error in the cached settings lookup is swallowed and leaves the button's
				// visibility unchanged.
				btnCatchAll.Visible = ((HelperClasses.Users.UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).CaRestrictionLevel != ZallaLio.Config.Delivery.CatchAllRestrictionLevel.Disabled) ? true : false);
			}
			catch { }

			contextMenuAliases.CreateContext(this.HyperGrid1, null, this.btnEdit, this.btnDelete);
			this.ShowGridFooter = true;

			// The saved search is copied into the box only on the first request, so on postbacks
			// the box keeps what the user typed.
			if (IsPostBack == false)
			{
				SearchBar.TextBox.Text = SearchString;
			}
			// The grid is bound on every request. A search run below binds it a second time, using
			// the new string.
			GenerateGrid();

			// A postback whose event target is the Go button's client id runs the search from
			// here.
			if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo")
				btnGo_Click(null, null);
		}

		private void lnkRefresh_Click(object sender, System.EventArgs e)
		{
			GenerateGrid();
		}

		/// <summary>
		/// Row model for the grid. Its property names are the field names the columns in
		/// GenerateGrid refer to.
		/// </summary>
		private class GridEmailAlias
		{
			public string Alias { get; set; }
			public string[] Targets { get; set; }
			public bool ShowGal { get; set; }
			public bool ShowXmpp { get; set; }
			public bool InternalOnly { get; set; }
			public bool IncludeAllDomainUsers { get; set; }
			public bool IsDisposable { get; set; }

			public string TargetString
			{
				get
				{
					string gridStr = "";
					// Examples with localized strings: no targets and no all-users gives None. One
					// target gives that address. Three targets gives Multiple (3). Two targets
					// with all-users gives Multiple (2 + AllUsers).
					if (Targets.Length == 0)
						if (IncludeAllDomainUsers)
							gridStr = String.Format("{0} ({1})", GlobalStrings.Multiple, GlobalStrings.AllUsers);
						else
							gridStr = GlobalStrings.None;
					else if (Targets.Length == 1 && !IncludeAllDomainUsers)
						gridStr = Targets[0];
					else if (!IncludeAllDomainUsers)
						gridStr = String.Format("{0} ({1})", GlobalStrings.Multiple, Targets.Length);
					else
						gridStr = String.Format("{0} ({1} + {2})", GlobalStrings.Multiple, Targets.Length, GlobalStrings.AllUsers);
					return gridStr;
				}
			}

			public string Url
			{
				// The alias name is URL-encoded so that characters such as '&' or '+' stay part of
				// the Alias query value.
				get { return WebPath.VirtualAppPath + "DomainAdmin/frmAlias.aspx?mode=edit&Alias=" + HttpUtility.UrlEncode(Alias); }
			}


		}

		/// <summary>
		/// Generate the grid
		/// </summary>
		private void GenerateGrid()
		{
			// Columns are recreated on each call. The URL column must stay first, because the
			// double-click setting below reads it by index zero.
			HyperGrid1.Columns = new List<HGDataColumn>()
			{ 
                new HGUrlColumn("Url"),
                new HGCheckBoxColumn("Alias"),
                new HGDataColumn("Alias", GlobalStrings.AliasName),
                new HGDataColumn("TargetString", GlobalStrings.EmailAddress),
                new HGBooleanColumn("ShowGal", GlobalStrings.GlobalAddressList),
				new HGBooleanColumn("ShowXmpp", GlobalStrings.LiveChatXMPP) { Visible = CustomMailPage.HasEnterpriseFunctionality },
                new HGBooleanColumn("InternalOnly", Strings.DomainAdmin.frmAliases.InternalOnly)
            };
			HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
			HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
			HyperGrid1.DoubleClickCallback = "DoubleClick";
			// SearchString is read from session, so the filter persists across requests until it
			// is cleared.
			List<AliasGridInfo> aliases = RemoteWrapper.SearchAliases(Global.CurrentUser, Global.CurrentUser.Domain, SearchString);

			// The query is deferred and runs when the grid binds. It sorts by name, copies each
			// row into a GridEmailAlias and then drops disposable aliases.
			var ds = (from p in aliases
					  orderby p.Name
					  select new
					  {
						  Alias = p.Name,
						  p.Targets,
						  ShowGal = p.ShowInGal,
						  ShowXmpp = p.ShowInXmpp,
						  InternalOnly = p.InternalOnly,
						  IncludeAllDomainUsers = p.IncludeAllDomainUsers,
						  IsDisposable = p.IsDisposable
					  }).Select(p => new GridEmailAlias()
					  {
						  Alias = p.Alias,
						  Targets = p.Targets,
						  ShowGal = p.ShowGal,
						  ShowXmpp = p.ShowXmpp,
						  InternalOnly = p.InternalOnly,
						  IncludeAllDomainUsers = p.IncludeAllDomainUsers,
						  IsDisposable = p.IsDisposable
					  })
					  .Where(p => p.IsDisposable == false);

			HyperGrid1.DataSource = ds;
			HyperGrid1.DataBind();

			// The count comes from the unfiltered result, so it includes disposable aliases that
			// the grid hides.
			SetSecondaryTitleToItemCount(aliases.Count);
		}

		protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			GenerateGrid();
		}

		/// <summary>
		/// Execute a search
		/// </summary>
		private void btnGo_Click(object sender, EventArgs e)
		{
			// The trimmed text is stored before rebuilding because GenerateGrid reads
			// SearchString, not the text box.
			SearchString = SearchBar.TextBox.Text.Trim();
			GenerateGrid();
		}

		/// <summary>
		/// Clears the search
		/// </summary>
		private void btnClear_Click(object sender, EventArgs e)
		{
			// An empty stored string makes the next fetch unfiltered.
			SearchString = String.Empty;
			GenerateGrid();
		}

		/// <summary>
		/// Delete the selected aliases
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			try
			{
				// Settings are read once, before the loop, so each catch-all comparison uses the
				// value from before any deletion.
				DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

				foreach (String s in HyperGrid1.CheckedRows)
				{
					Alias a = RemoteWrapper.GetAlias(Global.CurrentUser, Global.CurrentUser.Domain, s);
					// When the alias being deleted is the domain's catch-all, the catch-all is set
					// to an empty string before the alias is removed.
					if (domainSettings.CatchAll.EqualsInvariant(s))
					{
						RemoteWrapper.SetCatchAll(Global.CurrentUser, Global.CurrentUser.Domain, "");
					}

					RemoteWrapper.DeleteAlias(Global.CurrentUser, Global.CurrentUser.Domain, a.Name);

					AdministrativeLog.Instance.Log(
						String.Format("Alias '{0}' deleted on domain '{1}' by '{2}'", s, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress),
						LogLevels.Information);
				}

				// Cached autocomplete data for the user is invalidated once, after all deletions.
				HelperClasses.Users.UserCache.InvalidateAutoComplete(Global.CurrentUser);

				GenerateGrid();
			}
			catch (Exception)
			{
				// An exception part-way through keeps the deletions already made and skips the
				// grid rebuild.
				ResultFailure = GlobalStrings.GeneralPageError;
			}
		}
	}
}

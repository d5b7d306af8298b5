/*
 * Shows a popup that creates a temporary mail alias, or manages one that is still active. Every
 * request, Page_Load asks the server for the user's current disposable alias and keeps it in the
 * alias field, so the Extend and Revoke handlers, which run after Load, act on that fetched
 * object. When an alias has time left, DisplayCurrentDisposable switches the form from setup mode
 * (hours and folder) to display mode (address, countdown, Extend, Revoke) and starts a client-side
 * countdown. Reset switches the controls back. NextButton_Click creates a new alias named from a
 * random GUID prefix, expiring after the chosen number of hours and delivering to the chosen
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZallaLio.Config;
using Alias = ZallaLio.RemoteInterface.DataClasses.AliasData;
using Folder = ZallaLio.RemoteInterface.DataClasses.Folder;
using ClientScriptProxy = EvbeDex.HyperControls.ClientScriptProxy;
using EvbeDex.Common.Logging;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.UserControls.Popups
{
	public class frmNewDisposableAddress : CustomPage
	{
		protected ButtonBarIcon CancelButton;
		protected ButtonBarIcon NextButton;
		protected ButtonBarIcon RevokeButton;
		protected ButtonBarIcon ExtendTimeButton;
		protected Timer UpdateTimer;
		protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
		protected EvbeDex.HyperControls.DropDownSetting drpFolderParent;
		protected EvbeDex.HyperControls.NumberSetting numTime;
		protected EvbeDex.HyperControls.TextSetting txtDisposableAddress;
		protected TableRow timeLabel;
		protected TableCell labelCell;
		protected HtmlGenericControl timeRemaining;
		/// <summary>
		/// Refetched on every request by Page_Load; it is null when the user has no disposable
		/// alias or the lookup threw.
		/// </summary>
		private Alias alias = null;

		public DateTime expireTime
		{
			get
			{
				if (this.ViewState["frmNewDisposableAddress_expireTime"] == null)
					this.ViewState["frmNewDisposableAddress_expireTime"] = null;
				return (DateTime)this.ViewState["frmNewDisposableAddress_expireTime"];
			}
			set { this.ViewState["frmNewDisposableAddress_expireTime"] = value; }
		}
		public string disposableAddress
		{
			get
			{
				if (this.ViewState["frmNewDisposableAddress_disposableAddress"] == null)
					this.ViewState["frmNewDisposableAddress_disposableAddress"] = null;
				return (string)this.ViewState["frmNewDisposableAddress_disposableAddress"];
			}
			set { this.ViewState["frmNewDisposableAddress_disposableAddress"] = value; }
		}

		protected override void OnInit(EventArgs e)
		{
			NextButton.Click += NextButton_Click;
			this.ExtendTimeButton.Click += this.ExtendTimeButton_Click;
			this.RevokeButton.Click += this.RevokeButton_Click;
			Load += Page_Load;
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.DisposableAddress;

			//See if there is a current disposable alias that is valid that we can use
			try
			{
				alias = RemoteWrapper.GetDisposableAlias(Global.CurrentUser, Global.CurrentUser.Domain);
				if (alias != null)
				{
					var timeLeft = alias.DisposeExpireTime - DateTime.Now;
					// An alias with one second or less remaining is treated as gone, so the form
					// stays in setup mode.
					if (timeLeft.TotalSeconds > 1)
					{
						DisplayCurrentDisposable(timeLeft, alias.Name);
					}
				}
			}
			catch { }

			if (!IsPostBack)
			{
				Folder[] folders = RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress);
				var realFolders = new List<Folder>(folders);
				PopulateFolders(realFolders, "|--");
				// Default lifetime of the new address, in hours.
				numTime.IntegerValue = 4;
			}

			this.labelCell.Text = Strings.UserControls.Popups.frmNewDisposableAddress.TimeRemaining;
			// Placeholder countdown text, which the CountDown or CountReset startup script is
			// meant to replace.
			this.timeRemaining.InnerHtml = "-1:0";
		}

		private void PopulateFolders(List<Folder> folders, string levelText)
		{
			// Moves the first top-level folder whose name contains the Inbox text to the front;
			// only the top level is reordered. If none matches, Find returns null, Remove does
			// nothing, and the inserted null is later skipped by AddFolders.
			Folder inbox = folders.Find(p => p.Name.Contains(GlobalStrings.Inbox));
			folders.Remove(inbox);
			folders.Insert(0, inbox);
			AddFolders(folders, levelText);
		}

		/// <summary>
		/// Adds folders depth-first with "--" more indentation per level, preselecting the folder
		/// whose path equals the "parent" query value.
		/// </summary>
		private void AddFolders(List<Folder> folders, string levelText)
		{
			foreach (Folder f in folders)
			{
				if (f == null)
					continue;

				drpFolderParent.Items.Add(new ListItem(levelText + FolderNameTranslater.UnTranslate(f.Name), FolderNameTranslater.UnTranslate(f.Path)));
				if (Request.QueryString["parent"].EqualsInvariant(f.Path))
					drpFolderParent.Items[drpFolderParent.Items.Count - 1].Selected = true;

				if (f.SubFolders.Length > 0)
					AddFolders(new List<Folder>(f.SubFolders), levelText + "--");
			}
		}

		private void Reset()
		{
			this.numTime.Visible = true;
			this.drpFolderParent.Visible = true;
			this.txtDisposableAddress.Visible = false;
			this.timeLabel.Visible = false;
			this.timeRemaining.Visible = false;
			this.NextButton.Visible = true;
			this.ExtendTimeButton.Visible = false;
			this.RevokeButton.Visible = false;
		}

		/// <summary>
		/// Switches the form to display mode. It then registers either CountReset (after an
		/// extension) or CountDown, passing the remaining time in milliseconds; two hours, for
		/// example, becomes 7200000.
		/// </summary>
		private void DisplayCurrentDisposable(TimeSpan time, string address, bool reset = false)
		{
			this.txtDisposableAddress.Text = address + "@" + Global.CurrentUser.Domain;

			this.numTime.Visible = false;
			this.drpFolderParent.Visible = false;
			this.txtDisposableAddress.Visible = true;
			this.timeLabel.Visible = true;
			this.timeRemaining.Visible = true;
			this.NextButton.Visible = false;
			this.ExtendTimeButton.Visible = true;
			this.RevokeButton.Visible = true;

			if (reset)
			{
				ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "CountReset", "CountReset(" + time.TotalMilliseconds.ToString() + ");", true);
			}
			else
			{
				ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "CountDown", "CountDown(" + time.TotalMilliseconds.ToString() + ");", true);
			}
		}

		private void ExtendTimeButton_Click(object sender, EventArgs e)
		{
			// No active alias was found on this request, so the form returns to setup mode
			// instead.
			if (alias == null)
			{
				Reset();
				return;
			}

			//Give the address 4 more hours to live.
			if (alias.DisposeExpireTime > DateTime.Now)
			{
				alias.DisposeExpireTime = alias.DisposeExpireTime.AddHours(4);
			}
			else
			{
				alias.DisposeExpireTime = DateTime.Now.AddHours(4);
			}

			TimeSpan ts = alias.DisposeExpireTime - DateTime.Now;

			//If the time to expire ends up being over 24 hours cap it at 24 hours from now.
			if (ts.TotalHours > 24)
			{
				alias.DisposeExpireTime = DateTime.Now.AddHours(24);
				ts = alias.DisposeExpireTime - DateTime.Now;
			}

			RemoteWrapper.UpdateAlias(Global.CurrentUser, Global.CurrentUser.Domain, alias);
			DisplayCurrentDisposable(ts, alias.Name, true);
		}

		private void RevokeButton_Click(object sender, EventArgs e)
		{
			if (alias != null)
			{
				RemoteWrapper.DeleteAlias(Global.CurrentUser, Global.CurrentUser.Domain, alias.Name);
			}

			Reset();
		}

		private void NextButton_Click(object sender, EventArgs e)
		{
			if (!ValidateSettings())
				return;

			try
			{
				//Code for setting the expire time based on the amount of hours selected
				DateTime expirationTime = DateTime.Now.AddHours(numTime.DoubleValue.Value);

				//We want to generate dispose aliases that have guid's for the alias names. 
				//using a substring of the left most 8 chars should avoid collisions.
				//The collision chance should be incredibly low.
				var disposableAddress = System.Guid.NewGuid().ToString().Substring(0, 8);
				// After the loop, parentPath holds all translated parts of the chosen folder
				// joined with backslashes; the root entry yields an empty path.
				string[] parentDir = EvbeDex.Common.Text.FolderNameTranslater.Translate(drpFolderParent.SelectedValue.Trim('\\')).Split('\\');
				string parentPath = "";
				for (int i = 0; i < parentDir.Length; i++)
				{
					parentPath = string.Join("\\", parentDir, 0, i + 1);
				}

				RemoteWrapper.AddAlias(Global.CurrentUser, Global.CurrentUser.Domain, new Alias(disposableAddress, new[] { Global.CurrentUser.EmailAddress }, true, false, false, false, false, true, expirationTime, parentPath));
				// The countdown is built from the whole-hour value, e.g. 4 hours gives a TimeSpan
				// of 4:00:00.
				DisplayCurrentDisposable(new TimeSpan(0, numTime.IntegerValue.Value, 0, 0), disposableAddress);
			}
			catch
			{
				// Any failure while creating the alias is shown as one generic message.
				ResultFailure = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailedToCompleteOperation");
			}
		}
	}
}

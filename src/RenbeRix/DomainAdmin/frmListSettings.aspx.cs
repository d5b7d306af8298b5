/*
 * Serves a domain-admin page that creates or edits one mailing list: it loads the list and the
 * domain settings on each request, fills the form on first load, and writes every field back
 * through the remote wrapper on save. OnInit reads the "id" query value, wires the handlers and
 * checks that a non-admin user moderates the list before any event runs. Page_Load fills all
 * dropdowns before LoadSettings so that its SelectedValue assignments find their items, then
 * adjusts visibility. The save handler rebuilds a MailingList from the controls and either updates
 * or adds it, redirecting to the list overview only when no failure text was set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using ZallaLio.Config.Exceptions;
using ZallaLio.Config.MailingLists;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using EvbeDex.HyperControls;

namespace RenbeRix.DomainAdmin
{
	public partial class frmListSettings : HelperClasses.CustomPage
	{
		/// <summary>
		/// User count above which the moderator is typed as a username instead of picked from a
		/// dropdown; with 501 domain users the text box is shown, with 500 the dropdown.
		/// </summary>
		private const int ModeratorDropdownMax = 500;

        private ZallaLio.RemoteInterface.DataClasses.DomainSettingsData _domainSettings;
        private int _listId;
	    /// <summary>
	    /// Reloaded from the server in OnInit on every request, and replaced after a reset or a
	    /// successful add, so handlers always see fresh list data.
	    /// </summary>
	    private MailingList _theList;

		/// <summary>
		/// Kept in ViewState so postbacks remember whether the page edits an existing list; a
		/// missing entry reads as false, meaning a new list.
		/// </summary>
		protected bool EditMode
		{
			get
			{
				return ViewState["__EditMode"] != null && (bool)ViewState["__EditMode"];
			}
			set
			{
				ViewState["__EditMode"] = value;
			}
		}

        protected override void OnInit(EventArgs e)
        {
            // A missing or non-positive id means a new list, so an empty MailingList is used
            // instead of a server lookup.
            _listId = Request.QueryInt("id");
            _theList = _listId > 0 ? HelperClasses.RemoteWrapper.GetMailListWithSystemMessages(Global.CurrentUser, _listId) : new MailingList();
            _domainSettings = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

            // Handlers are attached before base.OnInit so they are in place when the page raises
            // its load and control events.
            TabStrip.Options.TabChanged = "TabChanged";
            btnSave.Click += SaveTextImageButton_Click;
            btnReset.Click += ResetMessageIconOnClick;
            menuListSettings.Clicked += menuListSettings_Clicked;
            lnkRefresh.Click += lnkRefresh_Click;
            Load += Page_Load;
            chkEnableDigestMode.CheckBox.CheckedChanged += CheckBoxOnCheckedChanged;
            lstDigestTriggerTypes.SelectedIndexChanged += LstDigestTriggerTypesOnSelectedIndexChanged;
            SystemMessagesGrid.RegenerateGrid += SystemMessagesGridOnRegenerateGrid;

            // A list without system messages gets no messages tab;
            // SystemMessagesGridOnRegenerateGrid also returns early in that case.
            if (_theList.SystemMessages == null)
            {
                MessagesTab.Visible = false;
            }

            // Users who are neither domain admins nor impersonating may only open an existing list
            // they moderate; the predicate compares the list's moderator address with the user's
            // email address.
            if (!Global.IsImpersonating && !Global.CurrentUser.SecurityFlags.IsDomainAdmin)
            {
                if (_listId > 0)
                {
                    DoSecurityCheck(user => _theList.ModeratorAddress.EqualsInvariant(user.EmailAddress));
                }
            }

            base.OnInit(e);
        }

		protected void Page_Load(object sender, EventArgs e)
		{
            // While impersonating, the domain name is appended in brackets to the title so the
            // admin can see which domain is being changed.
            Title = Global.IsImpersonating
                ? string.Format("{0} [{1}]", HelperClasses.GlobalStrings.MailingList, Global.CurrentUser.Domain)
                : HelperClasses.GlobalStrings.MailingList;

			// Labels, the cancel link and the grid context are set on every request, postbacks
			// included.
			SetLinks();
            contextSysMessages.CreateContext(SystemMessagesGrid, btnEdit, btnReset);


			if (!IsPostBack)
			{
				SystemMessagesGridOnRegenerateGrid(sender, e);
				EditMode = _listId > 0;

			    // The user list is fetched and sorted once and shared by the moderator,
			    // from-address and reply-to dropdowns.
			    var domainUsers = HelperClasses.RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.Domain);
                Array.Sort(domainUsers);

			    PopulateUsers(domainUsers);
                FillListToAddressDropdown(domainUsers);
                FillListFromAddressDropdown(domainUsers);
                FillListReplyToAddressDropdown(domainUsers);
                PopulatePostOptions();
                PopulateDigestSendTypes();
                PopulateDigestTriggerTypes();

				// If loading fails, the form keeps the defaults from the Populate calls and the
				// error is shown and logged with the list id.
				if (EditMode)
				{
                    try
                    {
                        LoadSettings();
                    }
                    catch (Exception ex)
                    {
                        base.ResultFailure = string.Format(HelperClasses.Strings.DomainAdmin.frmListSettings.FailedToLoad, _listId);
                        HelperClasses.Misc.Utility.LogError(ex, base.ResultFailure);
                    }
				}
				else
				{
					txtListName.Visible = true;
					// Passing null only picks the moderator input control by domain size, without
					// preselecting a moderator.
					SetModeratorInputControls(null);
					txtUnsubscribeText.Checked = true;
					txtUnsubscribeText.Text = "Unsubscribe";
					lblDigestLastSendDate.Text = HelperClasses.GlobalStrings.NA;

				    // A new list starts with the domain's mailing-list size limit, editable only
				    // when the domain may override it.
				    txtMaxMessageSize.Enabled = _domainSettings.AllowDomainToOverrideMaximumMessageSize;
				    txtMaxMessageSize.Text = _domainSettings.MailingListMaxMessageSize.ToString();
				}

			    // Runs after LoadSettings, so its hiding of moderator controls for non-admins
			    // overrides what SetModeratorInputControls chose.
			    SetVisibility();
                SetDigestTabEnabaled();
			}
		}

        void lnkRefresh_Click(object sender, EventArgs e)
        {
            SystemMessagesGridOnRegenerateGrid(sender, e);
        }

        /// <summary>
        /// Fills the reply-to choices: three fixed options whose values are the keywords DONOTSET,
        /// LISTADDRESS and POSTERADDRESS, followed by one entry per domain user with the email
        /// address as both text and value.
        /// </summary>
        private void FillListReplyToAddressDropdown(IEnumerable<UserData> datas)
        {
            lstListReplyToAddress.Items.Clear();

            lstListReplyToAddress.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.DoNotSet, "DONOTSET");
            lstListReplyToAddress.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.ListAddress, "LISTADDRESS");
            lstListReplyToAddress.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.PosterAddress, "POSTERADDRESS");
            lstListReplyToAddress.Items.AddRange(datas.Select(u => new ListItem(u.EmailAddress, u.EmailAddress)).ToArray());
        }

        /// <summary>
        /// Same as the reply-to list but without the "do not set" option, so a from address is
        /// always chosen.
        /// </summary>
        private void FillListFromAddressDropdown(IEnumerable<UserData> datas)
        {
            lstListFromAddress.Items.Clear();

            lstListFromAddress.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.ListAddress, "LISTADDRESS");
            lstListFromAddress.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.PosterAddress, "POSTERADDRESS");
            lstListFromAddress.Items.AddRange(datas.Select(u => new ListItem(u.EmailAddress, u.EmailAddress)).ToArray());
        }

        /// <summary>
        /// Offers only the two fixed keywords; individual users are never listed here.
        /// </summary>
        private void FillListToAddressDropdown(IEnumerable<UserData> datas)
        {
            lstListToAddress.Items.Clear();

            lstListToAddress.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.ListAddress, "LISTADDRESS");
            lstListToAddress.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.SubscriberAddress, "SUBSCRIBERADDRESS");
        }

	    /// <summary>
	    /// Resets the checked system messages on the server, then reloads the list so the grid
	    /// shows the reset contents; the grid is redrawn even when the reset fails.
	    /// </summary>
	    private void ResetMessageIconOnClick(object sender, EventArgs args)
		{
			try
			{
                HelperClasses.RemoteWrapper.ResetMailingListSystemMessages(Global.CurrentUser, _listId, SystemMessagesGrid.CheckedRows);
				_theList = HelperClasses.RemoteWrapper.GetMailListWithSystemMessages(Global.CurrentUser, _listId);
			}
			catch (Exception)
			{
				ResultFailure = HelperClasses.GlobalStrings.FailedToSaveSettings;
			}

			SystemMessagesGridOnRegenerateGrid(sender, args);
		}

        private void CheckBoxOnCheckedChanged(object sender, EventArgs args)
        {
            SetDigestTabEnabaled();
        }

        private void LstDigestTriggerTypesOnSelectedIndexChanged(object sender, EventArgs args)
        {
            txtDigestTriggerSize.Visible = false;

            if (lstDigestTriggerTypes.SelectedItem == null)
            {
                return;
            }

            if (lstDigestTriggerTypes.SelectedItem.Value == ((int)MailingListDigestSendTriggerType.UserDefined).ToString())
            {
                txtDigestTriggerSize.Visible = true;
                txtDigestTriggerSize.RightLabelResourceID = "@Days";
            }
            else if (lstDigestTriggerTypes.SelectedItem.Value == ((int)MailingListDigestSendTriggerType.SizeExceeds).ToString())
            {
                txtDigestTriggerSize.Visible = true;
                txtDigestTriggerSize.RightLabelResourceID = "@KB";
            }
        }

        /// <summary>
        /// Rebuilds the columns on each call, orders the messages by name and shows a plain-text
        /// preview of each body; the tab badge is set to the resulting row count.
        /// </summary>
        private void SystemMessagesGridOnRegenerateGrid(object sender, EventArgs args)
        {
            if (_theList.SystemMessages == null)
            {
                return;
            }
            
            SystemMessagesGrid.Columns = new List<HGDataColumn>
			                                 {
			                                     new HGUrlColumn("Name", VPath + "DomainAdmin/frmListEditSystemMessage.aspx?name={0}&list=" + _theList.ID),
			                                     new HGCheckBoxColumn("Name"),
                                                 new HGDataColumn("Name", HelperClasses.GlobalStrings.Name),
			                                     new HGDateTimeColumn("EditedOn", HelperClasses.GlobalStrings.LastModified),
			                                     new HGDataColumn("Contents", HelperClasses.Strings.DomainAdmin.frmListSettings.Contents),
			                                 };
            // The cast relies on the URL column being first in the list built above; reordering
            // the columns would break it.
            SystemMessagesGrid.DoubleClickUrlColumn = (HGUrlColumn)SystemMessagesGrid.Columns[0];
            SystemMessagesGrid.DoubleClickCallback = "DoubleClick";

            var dtItems = _theList.SystemMessages.OrderBy(m => m.Name)
                                               .Select(m => new { m.ID, m.Name, m.EditedOn, Contents = TrimIfNeccesary(m.Value)});
            SystemMessagesGrid.QuickBind(dtItems.ToList());

            MessagesTab.Count = SystemMessagesGrid.rowIds.Count;
        }

        /// <summary>
        /// Converts HTML to plain text and cuts it to 100 characters plus "..."; a 150-character
        /// text becomes 103 characters, while one of 100 or fewer is returned whole.
        /// </summary>
        private string TrimIfNeccesary(string oldString)
        {
            var text = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(oldString);

            if (text.Length <= 100)
            {
                return text;
            }

            return text.Substring(0, 100) + "...";
        }

        private void SaveTextImageButton_Click(object sender, EventArgs e)
		{
			if (!ValidateSettings())
			{
				return;
			}

			// List names with an inner space or an '@' are rejected; leading and trailing spaces
			// are ignored by the Trim.
			if (txtListName.Text.Trim().IndexOfInvariant(" ") > -1 || txtListName.Text.Contains('@'))
			{
				ResultFailure = HelperClasses.Strings.DomainAdmin.frmListSettings.NoSpaces;
				return;
			}

			string moderatorAddress;
			// The typed moderator is resolved against the server; a lookup that throws is reported
			// as an invalid moderator and stops the save.
			if (txtModeratorUsername.Visible)
			{
				var enteredUsername = txtModeratorUsername.Text.Trim().ToLowerInvariant();

				// strip off domain if included
				var domainSplit = enteredUsername.IndexOf('@');
				// Only an '@' after the first character is treated as a domain separator: "
				// Bob@other " becomes "bob", while "@x" is kept whole.
				if (domainSplit > 0)
				{
					enteredUsername = enteredUsername.Substring(0, domainSplit);
				}

				try
				{
                    // The domain part is always the current user's domain, so a moderator from
                    // another domain cannot be entered.
                    moderatorAddress = HelperClasses.RemoteWrapper.GetUser(Global.CurrentUser, enteredUsername + "@" + Global.CurrentUser.Domain).EmailAddress;
				}
				catch
				{
					ResultFailure = HelperClasses.Strings.DomainAdmin.frmListSettings.InvalidModerator;
					return;
				}
			}
			else
			{
				// Index 0 is the "choose moderator" placeholder added by PopulateUsers, so it
				// counts as no moderator.
				if (lstListAdmin.SelectedIndex == 0)
				{
					ResultFailure = HelperClasses.Strings.DomainAdmin.frmListSettings.ErrorNoModerator;
					return;
				}

				moderatorAddress = lstListAdmin.SelectedValue;
			}

			// Keeps the text before the first '@' and appends the current domain; a list name
			// "news" in domain D becomes "news@D". This address identifies the list for the update
			// call and the log messages.
			var listAddress = string.Format("{0}@{1}", txtListName.Text.Split('@')[0], Global.CurrentUser.Domain);

            // Editing starts from the stored list so fields this form does not show keep their
            // server values.
            var currentSettings = EditMode ? HelperClasses.RemoteWrapper.GetMailListById(Global.CurrentUser, _listId) : new MailingList();
            currentSettings.ListAddress = txtListName.Text.Trim();
			currentSettings.Description = txtDescription.Text;
			currentSettings.ModeratorAddress = moderatorAddress;
			currentSettings.AllowUnsubscribeViaSubject = chkAllowUnsubscribeFromSubject.Checked;
			currentSettings.DisableListCommand = !chkEnableListCommand.Checked;
			currentSettings.DisableSubscriptions = !chkEnableSubscriptions.Checked;
			currentSettings.EnableDigest = chkEnableDigestMode.Checked;
			currentSettings.EnablePosterList = chkEnablePostersList.Checked;
			currentSettings.MaxMessageSize = int.Parse(txtMaxMessageSize.Text);
			currentSettings.Password = txtPassword.Text;
			currentSettings.PostingPermissions = (MailingListPostingPermissions)int.Parse(lstPostOption.SelectedValue);
			currentSettings.PrependSubject = txtSubjectPrefix.Checked;
            currentSettings.ListFromAddress = lstListFromAddress.SelectedValue;
            currentSettings.ListToAddress = lstListToAddress.SelectedValue;
            currentSettings.ListReplyToAddress = lstListReplyToAddress.SelectedValue;
            currentSettings.MaxMessagesSentPerHourEnabled = txtMaxMessagesPerHour.Checked;
            currentSettings.CustomUnsubscribe = txtUnsubscribeText.Checked;
            int t;

            // If the text does not parse, the limit keeps its previous value (the stored one when
            // editing) rather than being set to zero.
            if (int.TryParse(txtMaxMessagesPerHour.Text.Trim(), out t))
            {
                currentSettings.MaxMessagesSentPerHour = t;
            }

            currentSettings.MaxSmtpOutBandwidthPerHourEnabled = txtMaxBandwidthPerHour.Checked;
            int b;

            if (int.TryParse(txtMaxBandwidthPerHour.Text.Trim(), out b))
            {
                currentSettings.MaxSmtpOutBandwidthPerHour = b;
            }

			currentSettings.RequirePassword = txtPassword.Checked;
			currentSettings.Subject = txtSubjectPrefix.Text;
			currentSettings.UseHeader = chkEnableHeader.Checked;
			currentSettings.UseTrailer = chkEnableFooter.Checked;
			currentSettings.Disabled = chkDisableList.Checked;
			currentSettings.SendSubscribeEmail = chkSendSubscribe.Checked;
			currentSettings.SendUnsubscribeEmail = chkSendUnsubscribe.Checked;
		    currentSettings.UnsubscribeText = txtUnsubscribeText.Text;

            // This check must run before DoubleOptIn is overwritten below: it still reads the
            // stored flag, so existing subscribers are opted in only when an existing list
            // switches from off to on.
            if (EditMode && !currentSettings.DoubleOptIn && chkEnableDoubleOptIn.Checked)
            {
                HelperClasses.RemoteWrapper.OptInAllSubscribersToList(Global.CurrentUser, currentSettings.ID);
            }

            currentSettings.DoubleOptIn = chkEnableDoubleOptIn.Checked;
            currentSettings.DisableListErrorReplies = chkDisableListErrorReplies.Checked;

            currentSettings.DigestSubject = txtDigestSubject.Text;
		    // The dropdown values are cast straight to the enum, so the numbers added in
		    // PopulateDigestTriggerTypes must stay in line with it.
		    currentSettings.DigestSendTriggerType = (MailingListDigestSendTriggerType)lstDigestTriggerTypes.SelectedValueInt;
		    int size;
		    // A size that fails to parse is stored as zero.
		    int.TryParse(txtDigestTriggerSize.Text, out size);
            currentSettings.DigestSendTriggerSize = size;
		    currentSettings.DigestSendType = (MailingListDigestSendType)lstDigestSendTypes.SelectedValueInt;
		    currentSettings.DigestStripNonTextAttachments = chkDigestStripNonTextAtts.Checked;
		    currentSettings.DigestUseHeader = chkDigestUseHeader.Checked;
		    currentSettings.DigestUseSeparator = chkDigestUseSeparator.Checked;
		    currentSettings.DigestUseTrailer = chkDigestUseTrailer.Checked;

			// Flags the session user as a list moderator when they appointed themselves.
			if (currentSettings.ModeratorAddress.EqualsInvariant(Global.CurrentUser.EmailAddress))
			{
				Global.CurrentUser.IsListModerator = true;
			}

			// Updates are logged at Information level and additions at Warning level.
			if (EditMode)
			{
				try
				{
                    HelperClasses.RemoteWrapper.SetMailListMainSettings(Global.CurrentUser, listAddress, currentSettings);
                    HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("Mailing list '{0}' changed on domain '{1}' by '{2}'",
                        listAddress, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Information);
				}
				catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
				{
					ResultFailure = HelperClasses.Strings.DomainAdmin.frmListSettings.ErrorAlreadyTakenEdit;
					return;
				}
				catch (Exception ex)
				{
					ResultFailure = HelperClasses.GlobalStrings.FailedToSaveSettings;
                    HelperClasses.Misc.Utility.LogError(ex, "Failed to apply settings for mail list: " + listAddress);
				}
			}
			else
			{
				try
				{
                    var newMailingList = HelperClasses.RemoteWrapper.AddMailList(Global.CurrentUser, Global.CurrentUser.Domain, currentSettings);
					// After a successful add, the page state points at the new list and the
					// autocomplete cache is invalidated so the new address appears in it.
					_theList = newMailingList;
					_listId = newMailingList.ID;
                    HelperClasses.Users.UserCache.InvalidateAutoComplete(Global.CurrentUser);
					HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("Mailing list '{0}' added on domain '{1}' by '{2}'",
						newMailingList.ListAddress, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Warning);
				}
				catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
				{
					ResultFailure = HelperClasses.Strings.DomainAdmin.frmListSettings.ErrorAlreadyTaken;
					return;
				}
				catch (EvbeDex.ZallaLio.MailStore.NameReservedException)
				{
					ResultFailure = HelperClasses.GlobalStrings.UsernameReserved;
					return;
				}
				catch (DomainLimitExceededException)
				{
					ResultFailure = HelperClasses.Strings.DomainAdmin.frmListSettings.ErrorListLimitReached;
					return;
				}
				catch (Exception ex)
				{
					ResultFailure = HelperClasses.Strings.DomainAdmin.frmListSettings.ErrorFailedToCreate;
                    HelperClasses.Misc.Utility.LogError(ex, "Failed to create mail list: " + listAddress);
					return;
				}
			}

			// Redirects only when no branch above set a failure text; otherwise the form stays
			// open showing that text.
			if (ResultFailure == string.Empty)
			{
                Response.Redirect("frmLists.aspx");
			}
		}

        /// <summary>
        /// Does nothing while the list name box is empty; otherwise each menu value redirects to
        /// the subscriber or poster page for this list id, with a different "list" query value for
        /// each.
        /// </summary>
        private void menuListSettings_Clicked(object sender, EvbeDex.Web.WebControls.MenuClickedEventArgs args)
		{
			if (txtListName.Text == "")
			{
				return;
			}
			if (args.ClickedItem.Value == "Subscribers")
			{
				Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "DomainAdmin/frmListSubscribers.aspx?list=subscribers&listid=" + _listId);
				return;
			}
			if (args.ClickedItem.Value == "DigestSubscribers")
			{
				Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "DomainAdmin/frmListSubscribers.aspx?list=digestsubscribers&listid=" + _listId);
				return;
			}
			if (args.ClickedItem.Value == "WhitelistedPosters")
			{
                Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "DomainAdmin/frmListedUsers.aspx?list=whitelist&listid=" + _listId);
				return;
			}
			if (args.ClickedItem.Value == "BlacklistedPosters")
			{
                Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "DomainAdmin/frmListedUsers.aspx?list=blacklist&listid=" + _listId);
			}
		}

        /// <summary>
        /// The tab follows the checkbox, but the size box follows the trigger type stored on the
        /// loaded list, not the current dropdown choice.
        /// </summary>
        private void SetDigestTabEnabaled()
        {
            DigestSettingsTab.Enabled = chkEnableDigestMode.Checked;
            txtDigestTriggerSize.Visible = _theList.DigestSendTriggerType == MailingListDigestSendTriggerType.SizeExceeds
										 || _theList.DigestSendTriggerType == MailingListDigestSendTriggerType.UserDefined;
        }

		private void SetVisibility()
		{
			// Throttling settings need enterprise functionality and a real domain admin;
			// impersonation hides them.
			ThrottlingTab.Visible = HelperClasses.CustomMailPage.HasEnterpriseFunctionality && Global.CurrentUser.SecurityFlags.IsDomainAdmin && !Global.IsImpersonating;
			// Non-admins who are not impersonating cannot rename the list or change its moderator;
			// the save then takes the moderator from the hidden dropdown's loaded selection.
			txtListName.ReadOnly = !Global.CurrentUser.SecurityFlags.IsDomainAdmin && !Global.IsImpersonating;

			if (!Global.CurrentUser.SecurityFlags.IsDomainAdmin && !Global.IsImpersonating)
			{
				lstListAdmin.Visible = false;
				txtModeratorUsername.Visible = false;
			}

			txtMaxMessageSize.Visible = Global.CurrentUser.SecurityFlags.IsDomainAdmin;
		    chkDisableList.Visible = Global.CurrentUser.SecurityFlags.IsDomainAdmin;

			// The "t" query value selects a starting tab only within 1 to Count-1; 0, negative or
			// too large values keep the default tab, e.g. t=2 with four tabs selects index 2.
			var whichTab = Request.QueryInt("t");
			if (whichTab > 0 && whichTab < TabStrip.Tabs.Count)
			{
				TabStrip.SelectedIndex = whichTab;
			}
		}

		private void SetLinks()
		{
            btnCancel.NavigateUrl = "frmLists.aspx";
            chkDisableList.Text = HelperClasses.Strings.DomainAdmin.frmListSettings.DisableMailingList;
            chkEnableHeader.Text = HelperClasses.Strings.DomainAdmin.frmListSettings.EnableHeader;
            chkEnableListCommand.Text = HelperClasses.Strings.DomainAdmin.frmListSettings.EnableLIST;
            chkEnableFooter.Text = HelperClasses.Strings.DomainAdmin.frmListSettings.EnableFooter;
            chkEnableSubscriptions.Text = HelperClasses.Strings.DomainAdmin.frmListSettings.EnableSubscriptions;
            chkEnablePostersList.Text = HelperClasses.Strings.DomainAdmin.frmListSettings.EnablePostersList;
            chkEnableDigestMode.Text = HelperClasses.Strings.DomainAdmin.frmListSettings.EnableDigest;
            chkAllowUnsubscribeFromSubject.Text = HelperClasses.Strings.DomainAdmin.frmListSettings.AllowSubjectUnsub;
            chkSendSubscribe.Text = HelperClasses.Strings.DomainAdmin.frmListSettings.SendSubscribeEmail;
            chkSendUnsubscribe.Text = HelperClasses.Strings.DomainAdmin.frmListSettings.SendUnsubscribeEmail;
            
			// The manage menu is hidden for a list that has no id yet.
			if (_listId == 0)
			{
				menuManage2.Visible = false;
			}
		}

		/// <summary>
		/// Chooses between the username text box and the dropdown by domain user count and, when
		/// given a list, preselects its moderator; any failure, such as a remote error or a
		/// moderator missing from the dropdown, is swallowed and leaves the controls as they were.
		/// </summary>
		private void SetModeratorInputControls(MailingList settings)
		{
            try
            {
                // Fetches the user list again instead of reusing the one from Page_Load.
                if (HelperClasses.RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.Domain).Length > ModeratorDropdownMax)
                {
                    txtModeratorUsername.Visible = true;
                    lstListAdmin.Visible = false;

                    if (settings != null)
                    {
                        txtModeratorUsername.Text = settings.ModeratorAddress;
                        lstListAdmin.SelectedValue = settings.ModeratorAddress;
                    }
                }
                else
                {
                    txtModeratorUsername.Visible = false;
                    lstListAdmin.Visible = true;

                    if (settings != null)
                    {
                        lstListAdmin.SelectedValue = settings.ModeratorAddress;
                    }
                }
            }
            catch
            {
            }
		}

        /// <summary>
        /// Copies the loaded list into the controls; the dropdowns must already be filled, because
        /// setting SelectedValue needs a matching item.
        /// </summary>
        private void LoadSettings()
        {
            txtListName.Text = _theList.ListAddress;
            txtDescription.Text = _theList.Description;
			SetModeratorInputControls(_theList);
            chkAllowUnsubscribeFromSubject.Checked = _theList.AllowUnsubscribeViaSubject;
            chkEnableListCommand.Checked = !_theList.DisableListCommand;
            chkEnableSubscriptions.Checked = !_theList.DisableSubscriptions;
            chkEnableDigestMode.Checked = _theList.EnableDigest;
            chkEnablePostersList.Checked = _theList.EnablePosterList;
            txtMaxMessageSize.Enabled = _domainSettings.AllowDomainToOverrideMaximumMessageSize;
            // Shows the list's own size only when the domain allows overrides; otherwise the
            // domain limit is displayed in a disabled box.
            txtMaxMessageSize.Text = _domainSettings.AllowDomainToOverrideMaximumMessageSize ? _theList.MaxMessageSize.ToString() : _domainSettings.MailingListMaxMessageSize.ToString();
            txtPassword.Text = _theList.Password;
            lstPostOption.SelectedValue = ((int)_theList.PostingPermissions).ToString();
            txtSubjectPrefix.Checked = _theList.PrependSubject;
            txtMaxMessagesPerHour.Checked = _theList.MaxMessagesSentPerHourEnabled;
            txtMaxMessagesPerHour.Text = _theList.MaxMessagesSentPerHour.ToString();
            txtMaxBandwidthPerHour.Checked = _theList.MaxSmtpOutBandwidthPerHourEnabled;
            txtMaxBandwidthPerHour.Text = _theList.MaxSmtpOutBandwidthPerHour.ToString();
            txtPassword.Checked = _theList.RequirePassword;
            txtSubjectPrefix.Text = _theList.Subject;
            chkEnableHeader.Checked = _theList.UseHeader;
            chkEnableFooter.Checked = _theList.UseTrailer;
            chkDisableList.Checked = _theList.Disabled;
            chkSendSubscribe.Checked = _theList.SendSubscribeEmail;
            chkSendUnsubscribe.Checked = _theList.SendUnsubscribeEmail;
            chkEnableDoubleOptIn.Checked = _theList.DoubleOptIn;

            txtUnsubscribeText.Checked = _theList.CustomUnsubscribe;
            txtUnsubscribeText.Text = _theList.UnsubscribeText;

            // DateTime.MinValue is treated as "never sent" and shown as not available.
            lblDigestLastSendDate.Text = _theList.DigestLastSendDate == DateTime.MinValue
                                             ? HelperClasses.GlobalStrings.NA
                                             : _theList.DigestLastSendDate.ToString();
		    txtDigestSubject.Text = _theList.DigestSubject;
            lstDigestTriggerTypes.SelectedValue = ((int)_theList.DigestSendTriggerType).ToString();
		    txtDigestTriggerSize.Text = _theList.DigestSendTriggerSize.ToString();
            lstDigestSendTypes.SelectedValue = ((int)_theList.DigestSendType).ToString();
		    chkDigestStripNonTextAtts.Checked = _theList.DigestStripNonTextAttachments;
		    chkDigestUseHeader.Checked = _theList.DigestUseHeader;
		    chkDigestUseSeparator.Checked = _theList.DigestUseSeparator;
		    chkDigestUseTrailer.Checked = _theList.DigestUseTrailer;
            chkDisableListErrorReplies.Checked = _theList.DisableListErrorReplies;
            lstListReplyToAddress.SelectedValue = _theList.ListReplyToAddress;
            lstListToAddress.SelectedValue = _theList.ListToAddress;
            lstListFromAddress.SelectedValue = _theList.ListFromAddress;
        }

	    /// <summary>
	    /// Adds a placeholder with an empty value at index 0, followed by one entry per user with
	    /// the username as text and the email address as value, and selects the placeholder.
	    /// </summary>
	    private void PopulateUsers(IEnumerable<UserData> users)
        {
            lstListAdmin.Items.Clear();
            lstListAdmin.Items.Add(new ListItem(HelperClasses.Strings.DomainAdmin.frmListSettings.ChooseModerator, ""));

            foreach (var user in users)
            {
                lstListAdmin.Items.Add(new ListItem(user.UserName, user.EmailAddress));
            }

            lstListAdmin.SelectedIndex = 0;
        }

		/// <summary>
		/// The values 0, 1 and 2 are cast to MailingListPostingPermissions on save; new lists
		/// default to the third option, value 2.
		/// </summary>
		private void PopulatePostOptions()
		{
			lstPostOption.Items.Clear();
            lstPostOption.Items.Add(HelperClasses.GlobalStrings.Anyone, 0);
            lstPostOption.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.PostOption_Subscribers, 1);
            lstPostOption.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.PostOption_Moderator, 2);
			lstPostOption.SelectedIndex = 2;
		}

        /// <summary>
        /// Entries are listed in display order, not by value, so the default index 0 selects the
        /// monthly entry, whose value is 3.
        /// </summary>
        private void PopulateDigestTriggerTypes()
        {
            lstDigestTriggerTypes.Items.Clear();

            lstDigestTriggerTypes.Items.Add(HelperClasses.GlobalStrings.Monthly, 3);
            lstDigestTriggerTypes.Items.Add(HelperClasses.GlobalStrings.Biweekly, 2);
            lstDigestTriggerTypes.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.Weekly, 1);
            lstDigestTriggerTypes.Items.Add(HelperClasses.GlobalStrings.Daily, 0);
            lstDigestTriggerTypes.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.Trigger_Manual, 6);
            lstDigestTriggerTypes.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.Trigger_Days, 5);
            lstDigestTriggerTypes.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.Trigger_Size, 4);
            lstDigestTriggerTypes.SelectedIndex = 0;
        }

        /// <summary>
        /// The values 0, 1 and 2 are cast to MailingListDigestSendType on save; the first option,
        /// value 0, is the default.
        /// </summary>
        private void PopulateDigestSendTypes()
        {
            lstDigestSendTypes.Items.Clear();

            lstDigestSendTypes.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.SendBoth, 0);
            lstDigestSendTypes.Items.Add(HelperClasses.GlobalStrings.HTML, 1);
            lstDigestSendTypes.Items.Add(HelperClasses.Strings.DomainAdmin.frmListSettings.SendPlainText, 2);
            lstDigestSendTypes.SelectedIndex = 0;
        }
	}
}

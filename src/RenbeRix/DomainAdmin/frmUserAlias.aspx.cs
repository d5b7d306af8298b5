/*
 * Adds or edits one alias of the current domain from a popup. On first load in edit mode, the page
 * reads the alias named in the query string and shows its targets one per line. It also shows the
 * greylist bypass option only when greylisting is on globally and the domain does not already
 * bypass it. On save it normalises the name, checks every target line, then adds, updates or
 * renames the alias on the server. Errors are mapped to messages, and on success the parent grid
 * is refreshed and the popup closed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using System.Text;

using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;
using EvbeDex.Web.Controls;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using static RenbeRix.HelperClasses.Strings;
using static RenbeRix.HelperClasses.Strings.DomainAdmin;
using AliasStrings = RenbeRix.HelperClasses.Strings.DomainAdmin.frmUserAlias;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Exceptions;

namespace RenbeRix.DomainAdmin
{
	public class frmUserAlias : CustomPage
	{
		protected ButtonBarIcon btnCancel;
		protected ButtonBarIcon SaveTextImageButton;
		
		protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.TextSetting txtName;
		protected EvbeDex.HyperControls.CheckBoxSetting chkBypassGreylist;
		protected EvbeDex.HyperControls.CheckBoxSetting chkEnableForXmpp;

		protected EvbeDex.HyperControls.SettingsContainer SettingsContainer2;
        protected EvbeDex.HyperControls.MultiLineTextSetting txtEmails;

		protected override void OnInit(System.EventArgs e)
		{
			this.SaveTextImageButton.Click += new EventHandler(this.SaveTextImageButton_Click);
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit (e);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		    ZallaLio.Config.GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
		    ZallaLio.RemoteInterface.DataClasses.DomainSettingsData domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            chkEnableForXmpp.Visible = CustomMailPage.HasEnterpriseFunctionality;
			
		    // The bypass checkbox has no use when greylisting is off globally, or when the whole
		    // domain already bypasses it, so it is hidden in both cases.
		    if (settings.greyList.Enabled && !domainSettings.bypassGreyListing)
		        chkBypassGreylist.Visible = true;
		    else
		        chkBypassGreylist.Visible = false;

			//If impersonating, show domain name in title
			if( IsPostBack == false && Global.IsImpersonating )
			{
				Title = GlobalStrings.Aliases + " [" + Global.CurrentUser.domain + "]";
			} 
			else
			{
				Title = GlobalStrings.Aliases;
			}
            
			if( !this.IsPostBack )
			{
				string mode= "Add";				
				if( Request.QueryString["mode"] != null )
				{
					mode = Request.QueryString["mode"];
				}

                // Any mode other than "edit", including a missing one, is treated as an add, so
                // the form stays empty.
                if (mode.ToLowerInvariant() == "edit")
                {
                    txtName.Text = Request.QueryString["Alias"];
                    StringBuilder targetString = new StringBuilder();
                    // ASP.NET query string lookups ignore case, so "alias" here reads the same
                    // value as "Alias" above.
                    ZallaLio.Config.Alias.Alias alias = RemoteWrapper.GetAlias(Global.CurrentUser, Global.CurrentUser.domain, Request.QueryString["alias"]);
                    // An unknown alias disables the form and hides Save, so nothing can be written
                    // under a name that doesn't exist.
                    if (alias == null)
                    {
                        ResultFailure = String.Format(AliasStrings.ErrorUnknownAlias, EvbeDex.Common.XSS.XSSHelper.SanitizeForHtml(Request.QueryString["alias"]));
                        this.txtName.Text = "";
                        this.txtName.Enabled = false;
                        this.txtEmails.Enabled = false;
                        this.SaveTextImageButton.Visible = false;
                        return;
                    }
                    chkBypassGreylist.Checked = alias.BypassGreylist;
                    chkEnableForXmpp.Checked = alias.EnableForXmpp;
                    foreach (string targ in alias.AliasTargetList)
                    {
                        targetString.Append(targ + "\r\n");
                    }

                    // Each target is followed by CRLF, and Trim removes the last one. For example,
                    // targets a and b become "a\r\nb".
                    this.txtEmails.Text = targetString.ToString().Trim();
                }
			} 
		}

		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
            // removing extra information.  We only want the username part.
            txtName.Text = txtName.Text.Split('@')[0];
            string currentEmailAddress = txtName.Text + "@" + Global.CurrentUser.domain;
			
			if (!ValidateSettings())
				return;

            // This check runs after ValidateSettings and rejects a name with any whitespace, even
            // inside it.
            if (Regex.Match(txtName.Text, @"\s").Success)
            {
                ResultFailure = AliasStrings.ErrorNameCannotHaveWhitespace;
                return;
            }

			try
			{
			    List<string> validEmails = new List<string>();
			    List<string> invalidEmails = new List<string>();
			    // Lines split on '\n' keep a trailing '\r' from CRLF input, and Trim removes it
			    // along with other spaces. Blank lines are skipped.
			    foreach (string thisEmail in txtEmails.Text.Split('\n'))
			    {
			        string emailAddress = thisEmail.Trim();
			        if (emailAddress.Length <= 0)
			            continue;
			        
			        // A target equal to the alias's own address, ignoring case, would make the
			        // alias forward to itself, so saving stops at once.
			        if (String.Compare(emailAddress, currentEmailAddress, true, CultureInfo.InvariantCulture) == 0)
			        {
			            ResultFailure = AliasStrings.ErrorRecursiveAlias;
			            return;
			        }

                    if (EvbeDex.Common.Parser.VerifyEmail(emailAddress))
			            validEmails.Add(emailAddress);
			        else
			            invalidEmails.Add(emailAddress);
			    }

                // One bad address rejects the whole save. Nothing is sent to the server unless
                // every non-blank line is a valid address.
                if (invalidEmails.Count > 0)  
                {
			        ResultFailure = AliasStrings.ErrorInvalidEmails;
			        return;
			    }
	
			    if (validEmails.Count <= 0)
			    {
			        ResultFailure = AliasStrings.ErrorNoEmails;
			        return;
			    }

			    string requestResult = "";
			    ZallaLio.Config.GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

			    if (Request.QueryString["mode"] != null && Request.QueryString["mode"].ToLowerInvariant() == "edit")
			    {
			        // Read from the query string, not the form, so this is the name the alias had
			        // when the page was opened.
			        string oldAlias = Request.QueryString["alias"].Trim();
			        string newName = txtName.Text.Trim().ToLower(CultureInfo.InvariantCulture);
			        string oldName = oldAlias.ToLower(CultureInfo.InvariantCulture);
			        // Names are compared in lowercase, so a change of case alone counts as the
			        // same alias and goes through UpdateAlias.
			        if (newName == oldName)
			        {
			            // Updating the alias with the same name
			            requestResult = RemoteWrapper.UpdateAlias(Global.CurrentUser, Global.CurrentUser.domain, new ZallaLio.Config.Alias.Alias(txtName.Text, validEmails.ToArray(), chkBypassGreylist.Checked, chkEnableForXmpp.Checked));
                        // Entries are written only when the log level is exactly -1000. The same
                        // test guards each write below.
                        if (settings.LogSettings.webMailLogLevel != 1000 && settings.LogSettings.webMailLogLevel == -1000)
                            Utility.AddDomainSettingsLog(Global.CurrentUser, Global.CurrentUser.domain, requestResult);
			        }
			        else
			        {
			            // Changing alias name, add new one and then remove the old one
			            requestResult = RemoteWrapper.AddAlias(Global.CurrentUser, Global.CurrentUser.domain, new ZallaLio.Config.Alias.Alias(txtName.Text.Trim(), validEmails.ToArray(), chkBypassGreylist.Checked, chkEnableForXmpp.Checked));
                        if (settings.LogSettings.webMailLogLevel != 1000 && settings.LogSettings.webMailLogLevel == -1000)
                            Utility.AddDomainSettingsLog(Global.CurrentUser, Global.CurrentUser.domain, requestResult);
			            // AddAlias runs first. If it throws, for example because the new name is
			            // taken, DeleteAlias is never reached and the old alias stays in place.
			            requestResult = RemoteWrapper.DeleteAlias(Global.CurrentUser, Global.CurrentUser.domain, oldName);
                        if (settings.LogSettings.webMailLogLevel != 1000 && settings.LogSettings.webMailLogLevel == -1000)
                            Utility.AddDomainSettingsLog(Global.CurrentUser, Global.CurrentUser.domain, requestResult);
			        }
			    }
			    else
			    {
                    requestResult = RemoteWrapper.AddAlias(Global.CurrentUser, Global.CurrentUser.domain, new ZallaLio.Config.Alias.Alias(txtName.Text, validEmails.ToArray(), chkBypassGreylist.Checked, chkEnableForXmpp.Checked));
                    if (settings.LogSettings.webMailLogLevel != 1000 && settings.LogSettings.webMailLogLevel == -1000)
                        Utility.AddDomainSettingsLog(Global.CurrentUser, Global.CurrentUser.domain, requestResult);
			    }

			    // The alias list changed, so the cached auto-complete data for this user is
			    // dropped.
			    UserCache.InvalidateAutoComplete(Global.CurrentUser);
			}
			catch (ForwardNotAllowedException)
			{
				ResultFailure = AliasStrings.ErrorForwardNotAllowed;
				return;
			}
			catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
			{
				ResultFailure = AliasStrings.ErrorAlreadyTaken;
				return;
			}
			catch (EvbeDex.ZallaLio.MailStore.NameReservedException)
			{
				ResultFailure = GlobalStrings.UsernameReserved;
				return;
			}
			catch (DomainLimitExceededException)
			{
				ResultFailure = AliasStrings.ErrorDomainLimitReached;
				return;
			}
			catch(Exception ex)
			{	
				// Other exceptions are logged and turned into a generic failure message.
				Utility.LogError(ex, "Failed to save an alias");
				ResultFailure = AliasStrings.ErrorFailedToSave;
				return;
			}

			//Call parent's update script to update alias list
			ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "if (parent.UpdateGrid) { parent.UpdateGrid(); } ClosePopup();", true);
		}
	}
}

/*
 * Runs a four-step popup wizard that imports mail from a remote account into the current user's
 * mailbox, and for some account types also contacts, calendars, tasks and notes. Each request
 * rebuilds the step-to-buttons and step-to-panel maps. The step number, chosen account type,
 * selected items, captured password, migration id and last import status are kept in view state
 * between requests. Next and Back move the step counter and call UpdateView, which hides
 * everything and then shows only what the current step needs; on the settings step, Next returns
 * only after a successful connection test. Finish builds a one-time retrieval config and starts
 * the import remotely, after which a timer polls the status every five seconds to redraw the
 * summary.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Common.Config.ConnectedServices;
using ZallaLio.Config;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Config.PopRetrieval;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.GoogleAccess;
using RenbeRix.HelperClasses.Misc;
using static RenbeRix.HelperClasses.Strings;
using static RenbeRix.HelperClasses.Strings.Main;
using RenbeRix.HelperClasses.Users;
using Utility = RenbeRix.HelperClasses.Misc.Utility;

#endregion

namespace RenbeRix.Main
{
    /// <summary>
    /// Inherits ResultSuccess, ResultFailure and ValidateSettings from its base page. The result
    /// properties are both written and, after a connection test, read back to decide whether Next
    /// may show.
    /// </summary>
    public class frmAccountImport : CustomPage
    {
        /// <summary>
        /// Holds the left-panel instruction text for each step and is filled on every OnInit. The
        /// page object is new for each request, so the Add calls never meet an existing key.
        /// </summary>
        private readonly Dictionary<WizardStep, string> explanationText = new Dictionary<WizardStep, string>();

        /// <summary>
        /// Used only for its length: NavigateButtonClick stops Next at index Length - 1, so with
        /// four entries the counter never passes 3 (Summary). The order matches the WizardStep enum
        /// values 0 to 3, which UpdateView relies on when it casts the counter.
        /// </summary>
        private readonly WizardStep[] stepOrder = new[]
                                                      {
                                                          WizardStep.ChooseAccountType, WizardStep.ChooseWhatToImport,
                                                          WizardStep.EnterSettings, WizardStep.Summary
                                                      };

        /// <summary>
        /// Maps each step to a function rather than to a panel, so the EnterSettings choice reads
        /// CurrentSettingsType at the moment UpdateView runs, after the account type step has set
        /// it.
        /// </summary>
        private Dictionary<WizardStep, Func<Panel>> panelMap;

        protected UpdatePanel ButtonUpdatePanel;
        protected ButtonBarIcon BackButton;
        protected ButtonBarIcon HelpButton;
        protected ButtonBarIcon FinishButton;
        protected ButtonBarIcon CancelButton;
        protected ButtonBarIcon NextButton;
        protected ButtonBarIcon TestSettingsButton;
        protected ButtonBarIcon btnSkip;
        protected UpdatePanel LeftUpdatePanel;
        protected Literal InstructionalText;
        /// <summary>
        /// Polls the import status while the summary step shows a running import. UpdateView and
        /// the Finish handler enable it, and Page_Load turns it off on postbacks while the size
        /// warning is shown.
        /// </summary>
        protected Timer RefreshSummaryTimer;
        protected UpdatePanel MainUpdatePanel;
        protected Panel ChooseAccountTypePanel;
        protected SettingsContainer ChooseAccountTypeSettingsContainer;
        protected DropDownSetting AccountTypeDropdown;
        protected CheckBoxSetting RemoveEverythingSetting;
        protected Panel ChooseWhatToImportPanel;
        protected SettingsContainer ChooseWhatToImportSettingsContainer;
        protected SettingsHeader SettingsHeader1;
        protected CheckBoxSetting ImportEmailSetting;
        protected CheckBoxSetting ImportContactsSetting;
        protected CheckBoxSetting ImportCalendarsSetting;
        protected CheckBoxSetting ImportTasksSetting;
        protected CheckBoxSetting ImportNotesSetting;
        protected Panel NonExchangeServerSettings;
        protected SettingsContainer InputNonExchangeSettingsContainer;
        protected SettingsHeader SettingsHeader2;
        protected DropDownSetting ImportType;
        protected TextSetting ServerAddressSetting;
        protected NumberSetting ServerPortSetting;
        protected TextSetting UsernameSetting;
        protected PasswordSetting PasswordSetting;
        protected CheckBoxSetting UserSslSetting;
        protected Panel ExchangeServerSettings;
        protected SettingsContainer InputExchangeSettingsContainer;
        protected SettingsHeader SettingsHeader3;
        protected TextSetting ExchangeServerAddressSetting;
        protected TextSetting ExchangeUserNameSetting;
        protected PasswordSetting ExchangePasswordSetting;
        protected TextSetting ExchangeDomainSetting;
        protected CheckBoxSetting ExchangeUseSslSetting;
        protected Panel GmailServerSettings;
        protected SettingsContainer InputGmailSettingsContainer;
        protected SettingsHeader SettingsHeader4;
        protected TextSetting GmailUsernameSetting;
        protected PasswordSetting GmailPasswordSetting;
        protected SettingsContainer GoogleAccessContainer;
        protected SettingsHeader RequiresGoogleAccess;
        protected SettingsHeader GoogleAuthSuccess;
        protected HyperButton AccessGoogleButton;
        protected Panel SummaryPanel;
        protected WarningMessage SizeWarningMessage;
        protected Literal SummaryLiteral;

        /// <summary>
        /// Id of the one-time retrieval that Finish started from this page, stored in view state.
        /// It is empty until then, and CancelButton_Click treats empty as a page reopened during an
        /// import.
        /// </summary>
        protected string MigrationGuid
        {
            get
            {
                if (ViewState["frmAccountImport_MigrationGuid"] == null)
                {
                    ViewState["frmAccountImport_MigrationGuid"] = "";
                }
                return ViewState["frmAccountImport_MigrationGuid"].ToString();
            }
            set
            {
                ViewState["frmAccountImport_MigrationGuid"] = value;
            }
        }

        /// <summary>
        /// Index of the current wizard step, cast straight to WizardStep, so 0 is ChooseAccountType
        /// and 3 is Summary. It starts at 0 unless CheckCurrentStatus finds a running import on
        /// first load.
        /// </summary>
        protected int CurrentStepNumber
        {
            get
            {
                if (ViewState["frmAccountImport_CurrentStepNumber"] == null)
                {
                    ViewState["frmAccountImport_CurrentStepNumber"] = 0;
                }
                return (int) ViewState["frmAccountImport_CurrentStepNumber"];
            }
            set
            {
                ViewState["frmAccountImport_CurrentStepNumber"] = value;
            }
        }

        /// <summary>
        /// Account kind chosen on the first step, read from the dropdown value when UpdateView
        /// enters ChooseWhatToImport; it defaults to Other before any choice is made. It selects
        /// the settings panel, the validation group and the config type that Finish builds.
        /// </summary>
        protected SettingsType CurrentSettingsType
        {
            get
            {
                if (ViewState["frmAccountImport_SettingsType"] == null)
                {
                    ViewState["frmAccountImport_SettingsType"] = SettingsType.Other;
                }
                return (SettingsType) ViewState["frmAccountImport_SettingsType"];
            }
            set
            {
                ViewState["frmAccountImport_SettingsType"] = value;
            }
        }

        /// <summary>
        /// ID of the connected Google account that CheckGoogleAuth found authorized; empty until
        /// such an account is found.
        /// </summary>
        protected string GoogleAccessAuth
        {
            get
            {
                if (ViewState["frmAccountImport_GoogleAccessAuth"] == null)
                {
                    ViewState["frmAccountImport_GoogleAccessAuth"] = "";
                }
                return ViewState["frmAccountImport_GoogleAccessAuth"].ToString();
            }
            set
            {
                ViewState["frmAccountImport_GoogleAccessAuth"] = value;
            }
        }

        /// <summary>
        /// Password copied from whichever settings panel was active when Next left the settings
        /// step. Finish runs on a later postback from the summary step and builds the config from
        /// this value.
        /// </summary>
        protected string PasswordToUse
        {
            get
            {
                if (ViewState["frmAccountImport_PasswordToUse"] == null)
                {
                    ViewState["frmAccountImport_PasswordToUse"] = string.Empty;
                }
                return (string) ViewState["frmAccountImport_PasswordToUse"];
            }
            set
            {
                ViewState["frmAccountImport_PasswordToUse"] = value;
            }
        }

        /// <summary>
        /// Bit flags of the item kinds chosen on the ChooseWhatToImport step. They are rebuilt from
        /// the checkboxes each time Next leaves that step and used to re-check the boxes when the
        /// step is shown again. The value starts as None, which is what a page reopened during an
        /// import still holds.
        /// </summary>
        public MailboxImportItem WhatToImport
        {
            get
            {
                if (ViewState["frmAccountImport_WhatToImport"] == null)
                {
                    ViewState["frmAccountImport_WhatToImport"] = MailboxImportItem.None;
                }
                return (MailboxImportItem) ViewState["frmAccountImport_WhatToImport"];
            }
            set
            {
                ViewState["frmAccountImport_WhatToImport"] = value;
            }
        }

        /// <summary>
        /// Last status read from the server for the running import. Null means this page knows of
        /// no running import, so the summary shows the plan instead of progress. The timer replaces
        /// it only with non-null results.
        /// </summary>
        public MailboxImportStatus CurrentMailImportStatus
        {
            get
            {
                if (ViewState["frmAccountImport_CurrentMailImportStatus"] == null)
                {
                    ViewState["frmAccountImport_CurrentMailImportStatus"] = null;
                }
                return (MailboxImportStatus) ViewState["frmAccountImport_CurrentMailImportStatus"];
            }
            set
            {
                ViewState["frmAccountImport_CurrentMailImportStatus"] = value;
            }
        }

        /// <summary>
        /// Buttons to show for each step; built with panelMap in InitializeWizard and read by
        /// UpdateView after HideEverything has hidden all of them.
        /// </summary>
        private Dictionary<WizardStep, List<ButtonBarIcon>> stepButtonMap;

        /// <summary>
        /// Handlers are attached again on every request because the page object is new each time.
        /// The wizard maps are built here so that they exist before Page_Load or any postback event
        /// handler calls UpdateView.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The page state carries the remote account password between wizard steps.
            ViewStateEncryptionMode = ViewStateEncryptionMode.Always;

            // The help link gets a page parameter appended to the base help address.
            HelpButton.NavigateURL = Utility.GetHelpUrl() + "&page=main/frmmailboxmigration";

            NextButton.Click += NavigateButtonClick;
            TestSettingsButton.Click += TestSettingsButtonOnClick;
            BackButton.Click += NavigateButtonClick;
            FinishButton.Click += FinishButtonOnClick;
            btnSkip.Click += btnSkip_Click;
            CancelButton.Click += CancelButton_Click;
            AccessGoogleButton.Click += AccessGoogleButton_Click;

            AccessGoogleButton.Text = GlobalStrings.GoogleAuthorize;

            ImportType.SelectedIndexChanged += ImportTypeOnSelectedIndexChanged;
            RefreshSummaryTimer.Tick += RefreshSummaryTimerOnTick;

            FillExplanationText();

            // Both maps are instance fields of a page created anew for each request, so this check
            // finds them null and builds them on every request.
            if (stepButtonMap == null || panelMap == null)
            {
                InitializeWizard();
            }

            // The Skip button is shown only when the page is opened with wizard=true in the query
            // string.
            if (Request.QueryString["wizard"] == "true")
            {
                btnSkip.Visible = true;
            }
            
            // OnInit runs before Page_Load, so a step number set here by CheckCurrentStatus is the
            // step that the first UpdateView in Page_Load renders.
            if(!IsPostBack)
            {
                CheckCurrentStatus();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            //Stops mailbox migration; a page reopened during the import has no guid of its own and
            //stops the running import it shows
            var running = string.IsNullOrEmpty(MigrationGuid) ? RemoteWrapper.GetMailboxImportStatus(Global.CurrentUser, Global.CurrentUser.EmailAddress) : null;
            RemoteWrapper.KillMigration(Global.CurrentUser, running != null ? running.AccountGuid : MigrationGuid);
            // Clearing the status and the step keeps a later postback on this page from showing
            // the stopped import as running. The startup script then asks the browser to close the
            // popup.
            CurrentMailImportStatus = null;
            CurrentStepNumber = 0;
            ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "close", "ClosePopup();", true);
        }

        /// <summary>
        /// Only registers a call to the client-side Spawn function for the next render. The
        /// authorization result is not read here; CheckGoogleAuth reads it from the user's
        /// connected service accounts when the settings step is shown or tested.
        /// </summary>
        private void AccessGoogleButton_Click(object sender, EventArgs e)
        {
            ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "spawn", "Spawn();", true);
        }

        private void btnSkip_Click(object sender, EventArgs e)
        {
            GoToUsersStartPage();
        }

        /// <summary>
        /// The one-argument Response.Redirect ends the response, so the rest of the page cycle does
        /// not run.
        /// </summary>
        private void GoToUsersStartPage()
        {
            Response.Redirect(WebPath.VirtualAppPath + "Default.aspx");
        }

        /// <summary>
        /// Timer postback. It refreshes the stored status by the current user's address rather than
        /// by MigrationGuid, keeps the previous status when the server returns null, and redraws
        /// the summary. Until the first non-null status arrives, BuildSummaryTextForRunningImport
        /// falls back to the plan summary.
        /// </summary>
        private void RefreshSummaryTimerOnTick(object sender, EventArgs args)
        {
            var status = RemoteWrapper.GetMailboxImportStatus(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            if (status != null)
            {
                CurrentMailImportStatus = status;
            }

            // Reset on every tick to the same five-second value in milliseconds that UpdateView
            // and the Finish handler set.
            RefreshSummaryTimer.Interval = 5000;
            BuildSummaryTextForRunningImport();
        }

        /// <summary>
        /// Reports whether the Google part of a Gmail import is authorized. It returns true at once
        /// when the authorize button is hidden, either because no Google-based item was chosen or
        /// because an earlier call succeeded and hid it. Otherwise it checks each connected Google
        /// account in turn. The first one the access provider reports as authorized switches the UI
        /// to the success header and, with jumpStep, advances the wizard one step.
        /// </summary>
        private bool CheckGoogleAuth(bool jumpStep = false)
        {
            if(!AccessGoogleButton.Visible)
            {
                return true;
            }

            var existing = RemoteWrapper.GetUsersConnectedServiceAccounts(Global.CurrentUser);
            // No connected accounts at all, or none of type Google, means the user has not
            // authorized yet, so the result is false and no message is set.
            if (existing == null || existing.Length == 0)
            {
                return false;
            }

            var existingGoogle = existing.Where(i => i.Type == ServiceAccountType.Google).ToArray();
            if (existingGoogle == null || existingGoogle.Length == 0)
            {
                return false;
            }

            foreach (var i in existingGoogle)
            {
                if(new GoogleAccessProvider().IsAuthed(i.ID.ToString()))
                {
                    //This just marks for the UI to switch to the green
                    GoogleAccessAuth = i.ID.ToString();
                    AccessGoogleButton.Visible = false;
                    GoogleAuthSuccess.Visible = true;

                    // UpdateView passes true when email is not being imported: with no mail
                    // settings to test, authorization alone moves the wizard from EnterSettings to
                    // Summary. The nested UpdateView call redraws the page for the new step.
                    if (jumpStep)
                    {
                        CurrentStepNumber++;
                        UpdateView(false);
                    }

                    return true;
                }
                else
                {
                    // An account the provider does not accept is removed, so the user must
                    // authorize again. The loop goes on in case another Google account is
                    // authorized.
                    RemoteWrapper.RemoveConnectedServiceAccounts(Global.CurrentUser, new[] { i.ID.ToString() });
                    ResultFailure = GlobalStrings.GoogleAuthError;
                }
            }

            // Reached when every Google account was removed above; ResultFailure then holds the
            // authorization error.
            return false;
        }

        /// <summary>
        /// Runs only on the first load. If the server still reports an import for the user's
        /// address, a finished import is declared complete and the wizard stays at step 0. A
        /// running import makes the page resume at the Summary step (3) with that status. A status
        /// with an empty Status dictionary counts as finished, because All is true on an empty
        /// sequence.
        /// </summary>
        private void CheckCurrentStatus()
        {
            var result = RemoteWrapper.GetMailboxImportStatus(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            
            if(result != null)
            {
                //We'll consider it done if everything done when they refresh 
                if (result.Status.All(s => s.Value.Done))
                {
                    RemoteWrapper.DeclareMailboxImportComplete(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                }
                else
                {
                    CurrentMailImportStatus = result;
                    CurrentStepNumber = 3;
                }
            }
        }

        /// <summary>
        ///     Assigns all the text that will be shown on the left panel of the migration wizard for a given wizard step.
        /// </summary>
        private void FillExplanationText()
        {
            explanationText.Add(WizardStep.ChooseAccountType, Strings.Main.frmAccountImport.ChooseAccountTypeText);
            explanationText.Add(WizardStep.ChooseWhatToImport, Strings.Main.frmAccountImport.ChooseWhatToImportText);
            explanationText.Add(WizardStep.EnterSettings, Strings.Main.frmAccountImport.EnterAccountSettingsText);
            explanationText.Add(WizardStep.Summary, Strings.Main.frmAccountImport.SummaryLeftText);
        }

        /// <summary>
        /// Puts the standard default port into the port box when the protocol changes: 110 for POP3
        /// and 143 for IMAP. A value outside these two members throws.
        /// </summary>
        private void ImportTypeOnSelectedIndexChanged(object sender, EventArgs args)
        {
            var selectedValue = (MailImportType) ImportType.SelectedValueInt.Value;
            switch (selectedValue)
            {
                case MailImportType.POP:
                    ServerPortSetting.Text = "110";
                    break;
                case MailImportType.IMAP:
                    ServerPortSetting.Text = "143";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Draws progress for a running import, or the plan when no status is known. Cancel stays
        /// visible while any item is unfinished, and Finish is enabled only when all are done. For
        /// example, with email done and contacts still running, Cancel shows and Finish stays
        /// disabled. An empty status dictionary counts as all done. Each item kind adds one list
        /// line through GetListItem, and the lines fill the running-import format with the account
        /// type the server reported.
        /// </summary>
        private void BuildSummaryTextForRunningImport()
        {
            if (CurrentMailImportStatus == null)
            {
                BuildSummaryText();
                return;
            }
            CancelButton.Visible = !CurrentMailImportStatus.Status.All(s => s.Value.Done);
            FinishButton.Enabled = CurrentMailImportStatus.Status.All(s => s.Value.Done);
            BackButton.Visible = false;
            var statuses = new StringBuilder();
            statuses.Append(GetListItem("email", GlobalStrings.Email, Strings.Main.frmAccountImport.MessagesImported,
                                        MailboxImportItem.Email));
            statuses.Append(GetListItem("contacts", GlobalStrings.Contacts,
                                        Strings.Main.frmAccountImport.ContactsImported, MailboxImportItem.Contacts));
            statuses.Append(GetListItem("tasks", GlobalStrings.Tasks, Strings.Main.frmAccountImport.TasksImported,
                                        MailboxImportItem.Tasks));
            statuses.Append(GetListItem("notes", GlobalStrings.Notes, Strings.Main.frmAccountImport.NotesImported,
                                        MailboxImportItem.Notes));
            statuses.Append(GetListItem("calendar", GlobalStrings.Calendar,
                                        Strings.Main.frmAccountImport.CalendarItemsImported, MailboxImportItem.Calendar));
            var summaryString = new StringBuilder();
            summaryString.AppendFormat(Strings.Main.frmAccountImport.SummaryFormatForRunningImport,
                                       CurrentMailImportStatus.AccountType, statuses);

            SummaryLiteral.Text = summaryString.ToString();
        }

        /// <summary>
        /// Builds one list line for an item kind, looked up in the server status by its lowercase
        /// key. A finished item gives the name, the done text and the count in brackets. A running
        /// item gives the name and the current count, such as 45. An unreported item shows a count
        /// of 0 if WhatToImport selects it and nothing otherwise. A page reopened during an import
        /// has WhatToImport at None, so only reported items appear.
        /// </summary>
        private string GetListItem(string itemType, string itemString, string processingString,
                                   MailboxImportItem importItem)
        {
            var items = CurrentMailImportStatus.Status;
            if (items.ContainsKey(itemType))
            {
                if (items[itemType].Done)
                {
                    return (string.Format("<li>{0} - {1} ({2} {3})</li>", itemString, GlobalStrings.Done,
                                          items[itemType].NumberImported, processingString));
                }
                return (string.Format("<li>{0} - {1} {2}</li>", itemString, items[itemType].NumberImported,
                                      processingString));
            }
            if ((WhatToImport & importItem) != importItem)
            {
                return string.Empty;
            }
            return string.Format("<li>{0} - {1} {2}</li>", itemString, 0, processingString);
        }

        /// <summary>
        /// Draws the plan shown on the summary step before any import starts. The account label is
        /// the dropdown text, except that the other-Exchange-version entry reads as the generic
        /// Other label when the settings type is Other. Other and PopOnly list only email, matching
        /// UpdateView enabling only the email box for them. The other types list each selected item
        /// by its checkbox text, and the delete-first warning is added in red when that box is
        /// checked.
        /// </summary>
        private void BuildSummaryText()
        {
            var accountType = AccountTypeDropdown.SelectedItem.Text;
            if (accountType.EqualsInvariant(Strings.Main.frmAccountImport.OtherExchangeVersion) &&
                CurrentSettingsType == SettingsType.Other)
            {
                accountType = GlobalStrings.Other;
            }

            var importedItems = new StringBuilder();
            if (CurrentSettingsType == SettingsType.Other || CurrentSettingsType == SettingsType.PopOnly)
            {
                importedItems.AppendFormat("<li>{0}</li>", GlobalStrings.Email);
            }
            else
            {
                if ((WhatToImport & MailboxImportItem.Email) == MailboxImportItem.Email)
                {
                    importedItems.AppendFormat("<li>{0}</li>", ImportEmailSetting.Text);
                }
                if ((WhatToImport & MailboxImportItem.Contacts) == MailboxImportItem.Contacts)
                {
                    importedItems.AppendFormat("<li>{0}</li>", ImportContactsSetting.Text);
                }
                if ((WhatToImport & MailboxImportItem.Tasks) == MailboxImportItem.Tasks)
                {
                    importedItems.AppendFormat("<li>{0}</li>", ImportTasksSetting.Text);
                }
                if ((WhatToImport & MailboxImportItem.Notes) == MailboxImportItem.Notes)
                {
                    importedItems.AppendFormat("<li>{0}</li>", ImportNotesSetting.Text);
                }
                if ((WhatToImport & MailboxImportItem.Calendar) == MailboxImportItem.Calendar)
                {
                    importedItems.AppendFormat("<li>{0}</li>", ImportCalendarsSetting.Text);
                }
            }

            var summaryString = new StringBuilder();
            summaryString.AppendFormat(Strings.Main.frmAccountImport.SummaryFormat, accountType, importedItems);

            if (RemoveEverythingSetting.Checked)
            {
                summaryString.Append("<p style='color: red'>" +
                                     Strings.Main.frmAccountImport.SummaryFormatDeletionWarning + "</p>");
            }
            SummaryLiteral.Text = summaryString.ToString();
        }

        /// <summary>
        /// Next checks and stores what the current step collected before it advances; Back steps
        /// down without validation. Next is ignored at the last step and Back at step 0.
        /// </summary>
        private void NavigateButtonClick(object sender, EventArgs e)
        {
            if (sender == NextButton && CurrentStepNumber < stepOrder.Length - 1)
            {
                var validationGroup = GetCurrentValidationGroup();

                if (validationGroup.EqualsInvariant("ChooseWhatToImportGroup"))
                {
                    if (!ImportCalendarsSetting.Checked && !ImportContactsSetting.Checked &&
                        !ImportEmailSetting.Checked && !ImportNotesSetting.Checked && !ImportTasksSetting.Checked)
                    {
                        ResultFailure = Strings.Main.frmAccountImport.MustSelectOneThingToImport;
                        return;
                    }
                    // Starts from None so that a box unchecked after going back is dropped. The
                    // flags must be stored before UpdateView runs, because
                    // DisableAllImportFeatures unchecks every box.
                    WhatToImport = MailboxImportItem.None;
                    if (ImportCalendarsSetting.Checked)
                    {
                        WhatToImport |= MailboxImportItem.Calendar;
                    }
                    if (ImportContactsSetting.Checked)
                    {
                        WhatToImport |= MailboxImportItem.Contacts;
                    }
                    if (ImportTasksSetting.Checked)
                    {
                        WhatToImport |= MailboxImportItem.Tasks;
                    }
                    if (ImportNotesSetting.Checked)
                    {
                        WhatToImport |= MailboxImportItem.Notes;
                    }
                    if (ImportEmailSetting.Checked)
                    {
                        WhatToImport |= MailboxImportItem.Email;
                    }
                }
                else if (validationGroup.EqualsInvariant("ExchangeSettings"))
                {
                    // The password is kept in view state because Finish runs on a later postback
                    // from the Summary step and reads PasswordToUse, not the password boxes. It is
                    // stored before validation, so it stays set even when validation fails.
                    PasswordToUse = ExchangePasswordSetting.Text;
                }
                else if (validationGroup.EqualsInvariant("NonExchangeSettings"))
                {
                    PasswordToUse = PasswordSetting.Text;
                }
                else if (validationGroup.EqualsInvariant("GmailSettings"))
                {
                    PasswordToUse = GmailPasswordSetting.Text;
                }

                // The account type step has no validation group and advances unchecked. A failing
                // group stops the move and leaves the step unchanged.
                if (validationGroup != string.Empty && !ValidateSettings(validationGroup, true, false))
                {
                    return;
                }

                CurrentStepNumber++;
                UpdateView();
            }
            if (sender == BackButton && CurrentStepNumber > 0)
            {
                CurrentStepNumber--;
                // Passing true tells UpdateView not to re-run the Google check. Without it, going
                // back from Summary when email is not imported could jump straight back to
                // Summary.
                UpdateView(true);
            }
        }

        /// <summary>
        /// Redraws the page for the step in CurrentStepNumber. It first hides every button and
        /// panel and disables and unchecks every import box. It then shows the step's buttons and
        /// panel from the two maps, applies the step-specific setup and sets the left-panel text.
        /// Callers must set CurrentStepNumber first and store what the checkboxes hold, because the
        /// reset clears them.
        /// </summary>
        private void UpdateView(bool clickedBack = false)
        {
            HideEverything();
            DisableAllImportFeatures();
            var nextStep = (WizardStep) CurrentStepNumber;

            stepButtonMap[nextStep].ForEach(b => b.Visible = true);
            panelMap[nextStep]().Visible = true;

            switch (nextStep)
            {
                case WizardStep.ChooseWhatToImport:
                    // The dropdown values are SettingsType values: 1 Exchange, 2 Gmail, 3 Other, 4
                    // PopOnly. An entry listed with value 3 therefore enables only the email box
                    // here and later offers both POP and IMAP.
                    CurrentSettingsType = (SettingsType) AccountTypeDropdown.SelectedValueInt.Value;
                    if (CurrentSettingsType == SettingsType.Exchange)
                    {
                        EnableImportFeatures(ExchangeAccountConfig.ImportCapabilities);
                    }
                    else if (CurrentSettingsType == SettingsType.Gmail)
                    {
                        EnableImportFeatures(GmailAccountConfig.ImportCapabilities);
                    }
                    else
                    {
                        EnableImportFeatures(ImportEmailSetting);
                    }
                    // Re-checks the boxes from the stored flags, so going back to this step shows
                    // the earlier choice.
                    ImportCalendarsSetting.Checked = (WhatToImport & MailboxImportItem.Calendar) == MailboxImportItem.Calendar;
                    ImportContactsSetting.Checked = (WhatToImport & MailboxImportItem.Contacts) == MailboxImportItem.Contacts;
                    ImportTasksSetting.Checked = (WhatToImport & MailboxImportItem.Tasks) == MailboxImportItem.Tasks;
                    ImportNotesSetting.Checked = (WhatToImport & MailboxImportItem.Notes) == MailboxImportItem.Notes;
                    ImportEmailSetting.Checked = (WhatToImport & MailboxImportItem.Email) == MailboxImportItem.Email;
                    break;
                case WizardStep.Summary:
                    // A null status means nothing has started, so the plan is shown. Otherwise a
                    // running import is shown and polling is switched on.
                    if (CurrentMailImportStatus == null)
                    {
                        BuildSummaryText();
                    }
                    else
                    {
                        // User clicked finish migration, and it hasn't completed yet.
                        FinishButton.ResourceIDGlobal = "@Close";
                        BackButton.Visible = false;
                        BuildSummaryTextForRunningImport();
                        RefreshSummaryTimer.Enabled = true;
                        RefreshSummaryTimer.Interval = 5000;
                    }
                    break;
                case WizardStep.EnterSettings:
                    // PopOnly offers only POP, added with value 1 so that it casts back to
                    // MailImportType.POP. Other offers every MailImportType member with its
                    // numeric value. Exchange and Gmail use their own panels and leave the list as
                    // it is.
                    if (CurrentSettingsType == SettingsType.PopOnly)
                    {
                        ImportType.Items.Clear();
                        ImportType.Items.Add(MailImportType.POP.ToString(), 1);
                    }
                    else if (CurrentSettingsType == SettingsType.Other)
                    {
                        ImportType.Items.Clear();
                        foreach (MailImportType importType in Enum.GetValues(typeof (MailImportType)))
                        {
                            ImportType.Items.Add(importType.ToString(), (int) importType);
                        }
                    }

                    if (CurrentSettingsType == SettingsType.Gmail)
                    {
                        // Calendar, tasks and contacts from Gmail need Google authorization, so
                        // the authorize button and its notice appear only when one of them is
                        // selected.
                        if ((WhatToImport & MailboxImportItem.Calendar) == MailboxImportItem.Calendar ||
                            (WhatToImport & MailboxImportItem.Tasks) == MailboxImportItem.Tasks ||
                            (WhatToImport & MailboxImportItem.Contacts) == MailboxImportItem.Contacts)
                        {
                            AccessGoogleButton.Visible = true;
                            RequiresGoogleAccess.Visible = true;
                            if(!clickedBack)
                            {
                                //Google access message assumes everything fails, we haven't checked yet, so jump step if Google is the only thing we can move forward without
                                CheckGoogleAuth(!((WhatToImport & MailboxImportItem.Email) == MailboxImportItem.Email));
                            }
                        }
                        else
                        {
                            AccessGoogleButton.Visible = false;
                            RequiresGoogleAccess.Visible = false;
                        }
                        // Hidden first and shown only for email imports. With no email selected,
                        // the Gmail step shows only the Google authorization part.
                        InputGmailSettingsContainer.Visible = false;
                        if ((WhatToImport & MailboxImportItem.Email) == MailboxImportItem.Email)
                        {
                            //Only show the password section if we are actually importing Email.
                            InputGmailSettingsContainer.Visible = true;
                        }
                    }
                    // Next is listed for this step in stepButtonMap but is hidden here.
                    // TestSettingsButtonOnClick shows it again only after a successful connection
                    // test.
                    if (NextButton.Visible)
                    {
                        NextButton.Visible = false;
                    }
                    break;
            }
            InstructionalText.Text = explanationText[nextStep];
        }

        /// <summary>
        /// Enables each import box whose flag is set in the capability mask.
        /// DisableAllImportFeatures has already disabled and unchecked every box, so boxes with
        /// unset flags stay off.
        /// </summary>
        private void EnableImportFeatures(MailboxImportItem capabilities)
        {
            ImportCalendarsSetting.Enabled = (capabilities & MailboxImportItem.Calendar) == MailboxImportItem.Calendar;
            ImportContactsSetting.Enabled = (capabilities & MailboxImportItem.Contacts) == MailboxImportItem.Contacts;
            ImportTasksSetting.Enabled = (capabilities & MailboxImportItem.Tasks) == MailboxImportItem.Tasks;
            ImportNotesSetting.Enabled = (capabilities & MailboxImportItem.Notes) == MailboxImportItem.Notes;
            ImportEmailSetting.Enabled = (capabilities & MailboxImportItem.Email) == MailboxImportItem.Email;
        }

        /// <summary>
        /// Names the validation group for the step being left. The account type and summary steps
        /// return an empty string, which NavigateButtonClick treats as no validation. On the
        /// settings step the group follows the settings type, with Other and PopOnly sharing the
        /// non-Exchange group. Any value outside the enums throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetCurrentValidationGroup()
        {
            switch ((WizardStep) CurrentStepNumber)
            {
                case WizardStep.ChooseAccountType:
                    return string.Empty;
                case WizardStep.ChooseWhatToImport:
                    return "ChooseWhatToImportGroup";
                case WizardStep.EnterSettings:
                    switch (CurrentSettingsType)
                    {
                        case SettingsType.Exchange:
                            return "ExchangeSettings";
                        case SettingsType.Gmail:
                            return "GmailSettings";
                        case SettingsType.Other:
                        case SettingsType.PopOnly:
                            return "NonExchangeSettings";
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                case WizardStep.Summary:
                    return string.Empty;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Disables and unchecks every import box. UpdateView calls it before each redraw and then
        /// re-enables and re-checks what the step needs.
        /// </summary>
        private void DisableAllImportFeatures()
        {
            ImportContactsSetting.Enabled = ImportContactsSetting.Checked = false;
            ImportCalendarsSetting.Enabled = ImportCalendarsSetting.Checked = false;
            ImportEmailSetting.Enabled = ImportEmailSetting.Checked = false;
            ImportTasksSetting.Enabled = ImportTasksSetting.Checked = false;
            ImportNotesSetting.Enabled = ImportNotesSetting.Checked = false;
        }

        /// <summary>
        /// Enables only the boxes passed in; used for account types whose capabilities are not
        /// given as a flag mask.
        /// </summary>
        private static void EnableImportFeatures(params CheckBoxSetting[] setting)
        {
            setting.Each(c => c.Enabled = true);
        }

        /// <summary>
        /// Hides the button bar and every step panel. Cancel and Skip are not part of this reset,
        /// and UpdateView switches the Gmail Google parts separately.
        /// </summary>
        private void HideEverything()
        {
            NextButton.Visible = BackButton.Visible = TestSettingsButton.Visible =
                                                      HelpButton.Visible = FinishButton.Visible = false;
            ChooseAccountTypePanel.Visible = ChooseWhatToImportPanel.Visible = ExchangeServerSettings.Visible =
                                                                               GmailServerSettings.Visible =
                                                                               NonExchangeServerSettings.Visible =
                                                                               SummaryPanel.Visible = false;
        }

        /// <summary>
        /// Handles both ends of the import. With a known status, it declares a finished import
        /// complete and closes the popup, or only closes the popup while the import keeps running.
        /// Otherwise it builds the one-time retrieval config for the chosen settings type, checks
        /// the mailbox size limit, starts the retrieval and switches the page to polling mode.
        /// </summary>
        private void FinishButtonOnClick(object sender, EventArgs args)
        {
            // Check to see if there is enough room in the users account to actually store the migration
            var user = RemoteWrapper.GetUser(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            // A MaxSize of 0 is taken as no size limit, and then CheckMigrationSize is not called.
            var hasLimit = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, user.EmailAddress).MaxSize != 0;

            if (CurrentMailImportStatus != null && CurrentMailImportStatus.Status.All(s => s.Value.Done))
            {
                RemoteWrapper.DeclareMailboxImportComplete(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "close", "ClosePopup();", true);
                return;
            }
            if (CurrentMailImportStatus != null && !CurrentMailImportStatus.Status.All(s => s.Value.Done))
            {
                ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "close", "ClosePopup();", true);
                return;
            }

            if (CurrentSettingsType == SettingsType.Exchange)
            {
                // Each config gets a fresh id in the N format, 32 hex digits without hyphens. The
                // chained assignment also stores the id in MigrationGuid so that Cancel can target
                // this import.
                var exchangeConfig = new ExchangeAccountConfig
                {
                    Domain = ExchangeDomainSetting.Text,
                    EnableSpamFilter = false,
                    Guid = MigrationGuid = Guid.NewGuid().ToString("N"),
                    IsManualRetrieval = true,
                    ItemsToImport = WhatToImport,
                    Password = PasswordToUse,
                    ServerAddress = ExchangeServerAddressSetting.Text,
                    UseOnlyOnce = true,
                    UserDisplayed = false,
                    Username = ExchangeUserNameSetting.Text,
                    UseSsl = ExchangeUseSslSetting.Checked,
                    DownloadToFolder = string.Empty,
                    ServerPort = 80,
                    DeleteEverythingBeforeImport = RemoveEverythingSetting.Checked,
                    AccountTypeDescription = AccountTypeDropdown.SelectedItem.Text
                };

                // The size check runs only when the mailbox has a limit. When the check fails, the
                // retrieval is not started and the size warning is shown instead.
                if (!hasLimit || RemoteWrapper.CheckMigrationSize(Global.CurrentUser, Global.CurrentUser.EmailAddress, exchangeConfig))
                {
                    RemoteWrapper.DoOneTimeExchangeRetrieval(Global.CurrentUser, Global.CurrentUser.EmailAddress,
                                                             exchangeConfig);
                }
                else
                {
                    SizeWarningMessage.Visible = true;
                    RefreshSummaryTimer.Enabled = false;
                }
            }
            else if (CurrentSettingsType == SettingsType.Gmail)
            {
                var gmailConfig = new GmailAccountConfig
                {
                    EnableSpamFilter = false,
                    Guid = MigrationGuid = Guid.NewGuid().ToString("N"),
                    IsManualRetrieval = true,
                    ItemsToImport = WhatToImport,
                    Password = PasswordToUse,
                    UseOnlyOnce = true,
                    UserDisplayed = false,
                    Username = GmailUsernameSetting.Text,
                    DownloadToFolder = string.Empty,
                    DeleteEverythingBeforeImport = RemoveEverythingSetting.Checked,
                    AccountTypeDescription = AccountTypeDropdown.SelectedItem.Text
                };
                // When email is not imported, the size limit is ignored and the Gmail config gets
                // no size check.
                if((WhatToImport & MailboxImportItem.Email) != MailboxImportItem.Email)
                {
                    hasLimit = false;
                }
                if (!hasLimit || RemoteWrapper.CheckMigrationSize(Global.CurrentUser, Global.CurrentUser.EmailAddress, gmailConfig))
                {
                    RemoteWrapper.DoOneTimeGmailRetrieval(Global.CurrentUser, Global.CurrentUser.EmailAddress,
                                                          gmailConfig);
                }
                else
                {
                    SizeWarningMessage.Visible = true;
                    RefreshSummaryTimer.Enabled = false;
                }
            }

            else if (CurrentSettingsType == SettingsType.Other || CurrentSettingsType == SettingsType.PopOnly)
            {
                // The protocol list value is converted back to MailImportType. Both POP and IMAP
                // read their server details from the non-Exchange panel, and Convert.ToInt32
                // throws if the port text is not an integer.
                var selectedType = (MailImportType) Convert.ToInt32(ImportType.SelectedValue);
                if (selectedType == MailImportType.POP)
                {
                    var popConfig = new PopAccountConfig
                    {
                        ServerAddress = ServerAddressSetting.Text,
                        ServerPort = Convert.ToInt32(ServerPortSetting.Text),
                        Password = PasswordToUse,
                        Username = UsernameSetting.Text,
                        UseSsl = UserSslSetting.Checked,
                        EnableSpamFilter = false,
                        Guid = MigrationGuid = Guid.NewGuid().ToString("N"),
                        IsManualRetrieval = true,
                        LeaveMailOnServer = true,
                        UserDisplayed = false,
                        UseOnlyOnce = true,
                        DeleteEverythingBeforeImport = RemoveEverythingSetting.Checked,
                        AccountTypeDescription = AccountTypeDropdown.SelectedItem.Text
                    };
                    if (!hasLimit || RemoteWrapper.CheckMigrationSize(Global.CurrentUser, Global.CurrentUser.EmailAddress, popConfig))
                    {
                        RemoteWrapper.DoOneTimePopRetrieval(Global.CurrentUser, Global.CurrentUser.EmailAddress, popConfig);
                    }
                    else
                    {
                        SizeWarningMessage.Visible = true;
                        RefreshSummaryTimer.Enabled = false;
                    }
                }
                else if (selectedType == MailImportType.IMAP)
                {
                    var imapConfig = new ImapAccountConfig
                    {
                        ServerAddress = ServerAddressSetting.Text,
                        ServerPort = Convert.ToInt32(ServerPortSetting.Text),
                        Password = PasswordToUse,
                        Username = UsernameSetting.Text,
                        UseSsl = UserSslSetting.Checked,
                        EnableSpamFilter = false,
                        Guid = MigrationGuid = Guid.NewGuid().ToString("N"),
                        IsManualRetrieval = true,
                        UserDisplayed = false,
                        UseOnlyOnce = true,
                        DeleteEverythingBeforeImport = RemoveEverythingSetting.Checked,
                        AccountTypeDescription = AccountTypeDropdown.SelectedItem.Text
                    };
                    if (!hasLimit || RemoteWrapper.CheckMigrationSize(Global.CurrentUser, Global.CurrentUser.EmailAddress, imapConfig))
                    {
                        RemoteWrapper.DoOneTimeImapRetrieval(Global.CurrentUser, Global.CurrentUser.EmailAddress, imapConfig);
                    }
                    else
                    {
                        SizeWarningMessage.Visible = true;
                        RefreshSummaryTimer.Enabled = false;
                    }
                }
            }
            // From here the page is in polling mode: Finish becomes a Close button that also
            // closes the window on the client, Back is hidden and the timer starts.
            // CurrentMailImportStatus is still null at this point, so the first draw shows the
            // plan, and progress appears after the first tick.
            FinishButton.ResourceIDGlobal = "@Close";
            FinishButton.ClientSideScriptOnClick = "javascript:window.close();";
            BackButton.Visible = false;
            RefreshSummaryTimer.Enabled = true;
            RefreshSummaryTimer.Interval = 5000;
            // User finished account migration, begin polling for status.
            BuildSummaryTextForRunningImport();
        
            // Clears the cached calendar data for the current user after the import has been
            // requested.
            UserCache.InvalidateUsersCalendar(Global.CurrentUser,Global.CurrentUser.Domain,Global.CurrentUser.UserName, "");
        }

        /// <summary>
        /// Validates the current settings group, then tries a connection for the chosen settings
        /// type. It uses the values in the boxes, not PasswordToUse. Success shows Next and hides
        /// the test button, and a thrown exception is reported with its message.
        /// </summary>
        private void TestSettingsButtonOnClick(object sender, EventArgs args)
        {
            if(!ValidateSettings(GetCurrentValidationGroup(), true, false))
            {
                return;
            }

            try
            {
                if (CurrentSettingsType == SettingsType.Exchange)
                {
                    var exchangeConfig = new ExchangeAccountConfig
                    {
                        ServerAddress = ExchangeServerAddressSetting.Text,
                        Username = ExchangeUserNameSetting.Text,
                        Password = ExchangePasswordSetting.Text,
                        Domain = ExchangeDomainSetting.Text,
                        UseSsl = ExchangeUseSslSetting.Checked
                    };
                    if (RemoteWrapper.TestExchangeWebServiceConnection(Global.CurrentUser, Global.CurrentUser.EmailAddress,
                                                                       exchangeConfig))
                    {
                        ResultSuccess = GlobalStrings.TestWasSuccessful;
                    }
                    else
                    {
                        ResultFailure = GlobalStrings.ConnectionFailed;
                    }
                }
                else if (CurrentSettingsType == SettingsType.Gmail)
                {
                    var gmailConfig = new GmailAccountConfig
                                          {
                                              Username = GmailUsernameSetting.Text,
                                              Password = GmailPasswordSetting.Text
                                          };
                    var emailOk = true;
                    // emailOk starts true, so when email is not imported only the Google check
                    // decides. For example, with email and contacts selected and a failed email
                    // test, a later Google success still sets no success message.
                    if ((WhatToImport & MailboxImportItem.Email) == MailboxImportItem.Email)
                    {
                        emailOk = false;
                        if (RemoteWrapper.TestGmailWebServiceConnection(Global.CurrentUser, Global.CurrentUser.EmailAddress, gmailConfig))
                        {
                            ResultSuccess = GlobalStrings.TestWasSuccessful;
                            emailOk = true;
                        }
                        else
                        {
                            ResultFailure = GlobalStrings.ConnectionFailed;
                        }
                    }
                    if ((WhatToImport & MailboxImportItem.Calendar) == MailboxImportItem.Calendar ||
                        (WhatToImport & MailboxImportItem.Tasks) == MailboxImportItem.Tasks ||
                        (WhatToImport & MailboxImportItem.Contacts) == MailboxImportItem.Contacts)
                    {
                        // With the authorize button disabled, the Google part counts as passed.
                        // Otherwise CheckGoogleAuth decides. A failure turns the notice red, and a
                        // later success hides the red notice and leaves the success header that
                        // CheckGoogleAuth shows.
                        if(!AccessGoogleButton.Enabled)
                        {
                            ResultSuccess = GlobalStrings.TestWasSuccessful;
                        }
                        else if(CheckGoogleAuth())
                        {
                            if(emailOk)
                            {
                                ResultSuccess = GlobalStrings.TestWasSuccessful;
                            }

                            if (RequiresGoogleAccess.ForeColor == Color.Red)
                            {
                                RequiresGoogleAccess.Visible = false;
                            }
                        }
                        else
                        {
                            // The Google error is set only when email passed, so an email failure
                            // message is not overwritten.
                            if (emailOk)
                            {
                                ResultFailure = GlobalStrings.GoogleAuthError;
                            }
                            RequiresGoogleAccess.ForeColor = Color.Red;
                        }
                    }
                }
                else
                {
                    var selectedType = (MailImportType) Convert.ToInt32(ImportType.SelectedValue);
                    if (selectedType == MailImportType.POP)
                    {
                        var popConfig = new PopAccountConfig
                        {
                            ServerAddress = ServerAddressSetting.Text,
                            ServerPort = Convert.ToInt32(ServerPortSetting.Text),
                            Password = PasswordSetting.Text,
                            Username = UsernameSetting.Text,
                            UseSsl = UserSslSetting.Checked
                        };
                        if (RemoteWrapper.TestPopConnection(Global.CurrentUser, Global.CurrentUser.EmailAddress, popConfig))
                        {
                            ResultSuccess = GlobalStrings.TestWasSuccessful;
                        }
                        else
                        {
                            ResultFailure = GlobalStrings.ConnectionFailed;
                        }
                    }
                    else if (selectedType == MailImportType.IMAP)
                    {
                        var imapConfig = new ImapAccountConfig
                        {
                            ServerAddress = ServerAddressSetting.Text,
                            ServerPort = Convert.ToInt32(ServerPortSetting.Text),
                            Password = PasswordSetting.Text,
                            Username = UsernameSetting.Text,
                            UseSsl = UserSslSetting.Checked
                        };
                        if (RemoteWrapper.TestImapConnection(Global.CurrentUser, Global.CurrentUser.EmailAddress, imapConfig))
                        {
                            ResultSuccess = GlobalStrings.TestWasSuccessful;
                        }
                        else
                        {
                            ResultFailure = GlobalStrings.ConnectionFailed;
                        }
                    }
                }

                // Next reappears only if the success text was set during this test. Apart from the
                // Google jump in UpdateView, this is the only way forward from the settings step.
                if (ResultSuccess == GlobalStrings.TestWasSuccessful)
                {
                    NextButton.Visible = true;
                    TestSettingsButton.Visible = false;
                }
            }
            catch (Exception exp)
            {
                // Any exception from the remote test or from parsing the port ends up here as a
                // failure message.
                ResultFailure = GlobalStrings.ErrorDuringConnectionTest + "  " + exp.Message;
            }
        }

        /// <summary>
        ///     Builds the two dictionaries that control the visibility of the correct panels and buttons per wizard step.
        /// </summary>
        private void InitializeWizard()
        {
            // Summary has no Next button, and Help appears only on the first step.
            stepButtonMap = new Dictionary<WizardStep, List<ButtonBarIcon>>
                                {
                                    //button used per wizard step
                                    {WizardStep.ChooseAccountType, new List<ButtonBarIcon> {NextButton, HelpButton}},
                                    {WizardStep.ChooseWhatToImport, new List<ButtonBarIcon> {NextButton, BackButton}},
                                    {WizardStep.EnterSettings, new List<ButtonBarIcon> {NextButton, BackButton, TestSettingsButton}},
                                    {WizardStep.Summary, new List<ButtonBarIcon> {BackButton, FinishButton}}
                                };

            //panel used per wizard step
            panelMap = new Dictionary<WizardStep, Func<Panel>>
                           {
                               {WizardStep.ChooseAccountType, () => ChooseAccountTypePanel},
                               {WizardStep.ChooseWhatToImport, () => ChooseWhatToImportPanel},
                               {
                                   WizardStep.EnterSettings, () =>
                                                                 {
                                                                     // Runs each time the settings panel is shown. A
                                                                     // missing protocol value counts as 1 (POP), so the
                                                                     // port box resets to 110, and any other value sets
                                                                     // 143; either way, a port typed earlier is replaced.
                                                                     ServerPortSetting.Text = (ImportType.SelectedValueInt ?? 1) == 1 ? "110" : "143";
                                                                     if (CurrentSettingsType == SettingsType.Exchange)
                                                                     {
                                                                         return ExchangeServerSettings;
                                                                     }
                                                                     if (CurrentSettingsType == SettingsType.Gmail)
                                                                     {
                                                                        return GmailServerSettings;
                                                                     }
                                                                     return NonExchangeServerSettings;
                                                                 }
                                   },
                               {WizardStep.Summary, () => SummaryPanel}
                           };
        }

        /// <summary>
        /// On first load, fills the account type list and renders the current step. Later postbacks
        /// leave rendering to the event handlers and only keep the polling timer off while the size
        /// warning is visible.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = Strings.MENU.AccountImport;


            if (!IsPostBack)
            {
                SizeWarningMessage.Visible = false;

                // Each entry's value is a SettingsType: 1 Exchange, 2 Gmail, 3 Other, 4 PopOnly.
                // Several labels share a value, so UpdateView treats them alike. The label itself
                // is used only in the summary text and as the config's AccountTypeDescription.
                AccountTypeDropdown.Items.Add(Strings.Main.frmAccountImport.Exchange2007Sp1OrLater, 1);
                AccountTypeDropdown.Items.Add(Strings.Main.frmAccountImport.OtherExchangeVersion, 3);
                AccountTypeDropdown.Items.Add("Gmail", 2);
                AccountTypeDropdown.Items.Add("Yahoo! Mail Plus", 4);
                AccountTypeDropdown.Items.Add("Windows Live Hotmail Plus", 4);
                AccountTypeDropdown.Items.Add("Zimbra", 3);
                AccountTypeDropdown.Items.Add("Open-Xchange", 3);
                AccountTypeDropdown.Items.Add("Kerio", 3);
                AccountTypeDropdown.Items.Add("CommuniGate", 3);
                AccountTypeDropdown.Items.Add("IceWarp", 3);
                AccountTypeDropdown.Items.Add("Mdaemon", 3);
                AccountTypeDropdown.Items.Add("IMail", 3);
                AccountTypeDropdown.Items.Add("MailEnable", 3);
                AccountTypeDropdown.Items.Add(GlobalStrings.Other, 3);
                UpdateView();
            }
            else
            {
                // Finish sets the size warning on the previous request when no import was started,
                // so keeping the timer off here stops polling for that import.
                if (SizeWarningMessage.Visible)
                {
                    RefreshSummaryTimer.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The values match the ImportType list item values, so casting SelectedValueInt or the
        /// converted SelectedValue gives the protocol.
        /// </summary>
        protected enum MailImportType
        {
            POP = 1,
            IMAP = 2
        }

        /// <summary>
        /// The values match the AccountTypeDropdown item values added in Page_Load.
        /// </summary>
        protected enum SettingsType
        {
            Exchange = 1,
            Gmail = 2,
            Other = 3,
            PopOnly = 4,
        }

        /// <summary>
        /// The implicit values 0 to 3 match CurrentStepNumber and the positions in stepOrder.
        /// </summary>
        protected enum WizardStep
        {
            ChooseAccountType,
            ChooseWhatToImport,
            EnterSettings,
            Summary
        }
    }
}

/*
 * Adds reserved domain names or renames a single one in the server's reservedDomainNames list. The
 * list entry to edit is chosen by a base64 "item" query value. Lazy properties read the settings,
 * the decoded edit name and the edit-mode flag once per page instance. Page_Load shows either a
 * single-name box (edit) or a multi-line box (add). The save handler changes the cached settings
 * object, writes it back whole, and closes the popup.
 */
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using ZallaLio.Config.GlobalSettings;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Main codebehind for the frmReservedDomainName page.
    /// </summary>
    public partial class frmReservedDomainName : CustomPage
    {
        /// <summary>
        /// Null means not yet read; an empty string means decoding of the query value threw.
        /// </summary>
        private string _editDomainName;
        private GlobalMailSettingsData _globalSettings;
        private bool? _isEditMode;

        #region Properties

        /// <summary>
        /// Fetched once per page instance; btnSave_Click changes this same object and then passes
        /// it to SetGlobalMailSettings.
        /// </summary>
        private GlobalMailSettingsData GlobalSettings
        {
            get
            {
                if (_globalSettings == null)
                {
                    _globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                }
                return _globalSettings;
            }
        }

        /// <summary>
        /// Flag to know if the page is in edit mode or not.
        /// </summary>
        private bool IsEditMode
        {
            get
            {
                if (!_isEditMode.HasValue)
                {
                    // Computed once and then cached for the rest of the request.
                    _isEditMode = EditDomainName.HasValue();
                }
                return _isEditMode.Value;
            }
        }

        /// <summary>
        /// Name of the item to want to edit
        /// </summary>
        private string EditDomainName
        {
            get
            {
                if (_editDomainName == null)
                {
                    try
                    {
                        string itemBase64 = Request.QueryString["item"] ?? "";
                        // With no item parameter the field stays null, and the query string is
                        // read again on each access.
                        if (itemBase64.HasValue())
                            _editDomainName = FromBase64String(itemBase64);
                    }
                    catch
                    {
                        // A decoding failure caches an empty string, which is not null and so is
                        // not retried.
                        _editDomainName = "";
                    }
                }
                return _editDomainName;
            }
        }
        #endregion

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            Load += Page_Load;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.ReservedDomainName;
            if (!IsPostBack)
            {
                // Edit mode shows the single-name box; add mode shows the multi-line box for
                // several names.
                txtName.Visible = IsEditMode;
                txtNames.Visible = !IsEditMode;
                if (IsEditMode)
                {
                    string editNameLow = EditDomainName.Trim().ToLowerInvariant();
                    // Matching trims the stored entries and compares them with the trimmed,
                    // lowercased decoded name; for example " Example.com " becomes "example.com".
                    // The first match is shown as it is stored.
                    List<string> matchedNames = GlobalSettings.ServerSettings.reservedDomainNames.Where(d => d.Trim().EqualsInvariant(editNameLow)).ToList();
                    if (matchedNames.Count > 0)
                        txtName.Text = matchedNames[0];
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Nothing is changed or saved when validation fails.
            if (!ValidateSettingsAndResize()) return;

                if (IsEditMode)
                {
                    string olddomain = EditDomainName.Trim().ToLowerInvariant();
                    var domainslist = GlobalSettings.ServerSettings.reservedDomainNames;
                    // Only the first matching entry is replaced. If none matches, the list is
                    // unchanged but the settings are still written back.
                    for (int i = 0; i < domainslist.Count; i++)
                    {
                        if (domainslist[i].Trim().EqualsInvariant(olddomain))
                        {
                            domainslist[i] = txtName.Text.Trim();
                            break;
                        }
                    }
                }
                else
                {
                    // CRLF is normalized to LF before splitting. For example "a.com\r\n\r\nb.com"
                    // gives "a.com", "" and "b.com", and the blank line is skipped below.
                    string[] domains = txtNames.Text.Replace("\r\n", "\n").Split('\n');
                    foreach (string d in domains)
                    {
                        string newdomain = d.Trim().ToLowerInvariant();
                        // The duplicate check runs against the live list, which includes names
                        // added earlier in this loop, so a repeated line is added once. The entry
                        // is stored trimmed but with its original casing.
                        if (newdomain.Length > 0 && GlobalSettings.ServerSettings.reservedDomainNames.Where(dom => dom.Trim().EqualsInvariant(newdomain)).ToList().Count == 0)
                        {
                            GlobalSettings.ServerSettings.reservedDomainNames.Add(d.Trim());
                        }
                    }
                }


                // The whole settings object is written, not only the domain list.
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, GlobalSettings);

                ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
            
        }
    }
}

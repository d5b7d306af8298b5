/*
 * Lets an administrator add or edit an IP address, a comma-separated set of addresses, or an
 * address range in the per-service blacklists and whitelists that a remote server keeps. The "add"
 * or "edit" query value sets the mode, and whether that value contains "black" or "white" sets the
 * list type; both are parsed on first use and cached in two int fields. On first load in edit
 * mode, the decoded "item" query value is looked up in each service's list to tick the checkboxes
 * and fill the description. On save, each checked service gets the entry added or its description
 * updated, and each unchecked service has the entry removed; edit mode first removes the old value
 * from every service. Every list change reads the whole service list through RemoteWrapper and
 * writes the whole list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ZallaLio.Config.Security;
using ZallaLio.RemoteInterface.DataClasses;
using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using EvbeDex.Web.Forms;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// The protected control fields are bound by ASP.NET to the controls in the page markup with
    /// the same IDs.
    /// </summary>
    public class frmBlackListAdd : CustomPage
    {
        protected ButtonBarIcon CancelTextImageButton;
        protected ButtonBarIcon SaveTextImageButton;
        protected UpdatePanel UpdatePanel1;
        protected SettingsContainer SettingsContainer1;
        /// <summary>
        /// In add mode the text of this box is split on commas into separate entries; AddIPRange
        /// holds the range start in Text and the range end in Text2.
        /// </summary>
        protected IPSettingMulti AddIPAddress;
        protected TextSetting lblOr;
        protected IPSettingRange AddIPRange;
        protected TextSetting lblEmptyLine;
        protected CheckBoxSetting AddSMTPBox;
        protected CheckBoxSetting AddPOPBox;
        protected CheckBoxSetting AddIMAPBox;
        protected CheckBoxSetting AddXMPPBox;
        protected CheckBoxSetting AddGreyListBox;
        protected TextSetting txtDescription;

        /// <summary>
        /// -1 means the query has not been parsed yet. For _entryType, 0 is whitelist and 1 is
        /// blacklist; for _pageMode, 0 is add and 1 is edit. If the query has neither "add" nor
        /// "edit", both stay -1, SetPageType runs again on every property read, and all four flags
        /// are false.
        /// </summary>
        private int _entryType = -1;
        private int _pageMode = -1;

        public string ManyIPWarning
        {
            get
            {
                // The localized warning is HTML-encoded so that its characters cannot be read as
                // markup where the page places it.
                return HttpUtility.HtmlEncode(GlobalStrings.Warning_ManyIPAddresses);
            }
        }

        private bool IsAddMode
        {
            get
            {
                // Mode and type come from the same parse, so a read of any of these four
                // properties fills both fields.
                if (_pageMode == -1) SetPageType();
                return _pageMode == 0;
            }
        }

        private bool IsEditMode
        {
            get
            {
                if (_pageMode == -1) SetPageType();
                return _pageMode == 1;
            }
        }

        private bool IsWhiteListEntry
        {
            get
            {
                if (_entryType == -1) SetPageType();
                return _entryType == 0;
            }
        }

        private bool IsBlackListEntry
        {
            get
            {
                if (_entryType == -1) SetPageType();
                return _entryType == 1;
            }
        }

        private string _itemIpVal;

        private string ItemIpVal
        {
            get
            {
                // An empty string also marks the value as already computed, so a missing or
                // undecodable "item" is handled only once per page instance.
                if (_itemIpVal != null) return _itemIpVal;
                _itemIpVal = "";
                var itemIpQueryString = Request.QueryString["item"] ?? "";
                if (!itemIpQueryString.HasValue()) return _itemIpVal;

                // If decoding throws, the value stays empty, so edit mode shows blank address
                // fields and compares against an empty address.
                try
                {
                    _itemIpVal = FromBase64String(itemIpQueryString);
                }
                catch
                {
                    //continue like nothing happened
                }
                return _itemIpVal;
            }
        }

        private void SetPageType()
        {
            // "add" is checked before "edit", so it wins when both are present. The type check is
            // a substring match on the lowercased value: "Blacklist" gives 1 and "whitelist" gives
            // 0. A value containing both words counts as black because that test runs first, and a
            // value containing neither leaves _entryType at -1.
            var createWhitelistQueryStringValue = Request.QueryString["add"];
            var editWhitelistQueryStringValue = Request.QueryString["edit"];
            var querystringValidateValue = "";

            if (!string.IsNullOrEmpty(createWhitelistQueryStringValue))
            {
                _pageMode = 0;
                querystringValidateValue = createWhitelistQueryStringValue.ToLowerInvariant();
            }
            else if (!string.IsNullOrEmpty(editWhitelistQueryStringValue))
            {
                _pageMode = 1;
                querystringValidateValue = editWhitelistQueryStringValue.ToLowerInvariant();
            }

            if (querystringValidateValue.Contains("black"))
            {
                _entryType = 1;
            }
            else if (querystringValidateValue.Contains("white"))
            {
                _entryType = 0;
            }
        }

        protected override void OnInit(System.EventArgs e)
        {
            // frmBlackList_Load runs in the Load phase of every request, postbacks included.
            Load += frmBlackList_Load;
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A "mode" query value switches the page to a prefill path. It hides the range input
            // and its "or" label, copies "ip" into the address box and ticks the named service.
            // Any unrecognised value ticks POP, SMTP and IMAP, but not XMPP. This runs after Load
            // and the click handlers, on every request that carries the value.
            if (Request.QueryString["mode"] != null)
            {
                lblOr.Visible = false;
                AddIPRange.Visible = false;
                if (!string.IsNullOrEmpty(Request.QueryString["ip"]))
                {
                    AddIPAddress.Text = Request.QueryString["ip"];
                }
                switch (Request.QueryString["mode"])
                {
                    case "POP":
                        AddPOPBox.Checked = true;
                        break;
                    case "SMTP":
                        AddSMTPBox.Checked = true;
                        break;
                    case "IMAP":
                        AddIMAPBox.Checked = true;
                        break;
                    case "XMPP":
                        AddXMPPBox.Checked = true;
                        break;
                    default:
                        AddPOPBox.Checked = true;
                        AddSMTPBox.Checked = true;
                        AddIMAPBox.Checked = true;
                        break;
                }
            }
        }

        private void frmBlackList_Load(object sender, EventArgs e)
        {
            // The title is set on every request. An unknown type gets the blacklist title because
            // only the whitelist test is made.
            Title = IsWhiteListEntry ? GlobalStrings.Whitelist : GlobalStrings.Blacklist;

            // Control setup happens only on the first request; on a postback the controls keep the
            // values the browser posted.
            if (IsPostBack) return;
            if (IsAddMode)
            {
                ShowAddIfRequested();
            }
            else if (IsEditMode)
            {
                ShowEditIfRequested();
            }
        }

        private void ShowAddIfRequested()
        {
            CancelTextImageButton.Visible = true;

            AddSMTPBox.Text = GlobalStrings.SMTP;
            AddPOPBox.Text = GlobalStrings.POP;
            AddIMAPBox.Text = GlobalStrings.IMAP;
            AddXMPPBox.Text = GlobalStrings.XMPP;
            if (IsBlackListEntry)
            {
                // The greylist box is hidden for blacklists, and AddIpEntry never writes a
                // GreyList blacklist entry.
                AddGreyListBox.Visible = false;
            }
        }

        private void ShowEditIfRequested()
        {
            CancelTextImageButton.Visible = true;

            if (ItemIpVal.IndexOf('-') == -1)
            {
                AddIPAddress.Text = ItemIpVal.Trim();
            }
            else
            {
                AddIPRange.Text = ItemIpVal.Substring(0, ItemIpVal.IndexOf('-')).Trim();
                AddIPRange.Text2 = ItemIpVal.Substring(ItemIpVal.IndexOf('-') + 1).Trim();
            }

            AddSMTPBox.Text = GlobalStrings.SMTP;
            AddPOPBox.Text = GlobalStrings.POP;
            AddIMAPBox.Text = GlobalStrings.IMAP;
            AddXMPPBox.Text = GlobalStrings.XMPP;
            if (IsBlackListEntry)
            {
                AddGreyListBox.Visible = false;
                // Each InList call fetches a whole service list remotely, so these five lookups
                // and the description lookup make six remote reads. GreyList is still queried for
                // blacklists even though its box is hidden. The untrimmed ItemIpVal must equal the
                // stored Address exactly.
                AddSMTPBox.Checked = InList(ItemIpVal, ServiceType.Smtp, IPAccessDataType.BlackList);
                AddPOPBox.Checked = InList(ItemIpVal, ServiceType.Pop, IPAccessDataType.BlackList);
                AddIMAPBox.Checked = InList(ItemIpVal, ServiceType.Imap, IPAccessDataType.BlackList);
                AddXMPPBox.Checked = InList(ItemIpVal, ServiceType.XMPP, IPAccessDataType.BlackList);
                AddGreyListBox.Checked = InList(ItemIpVal, ServiceType.GreyList, IPAccessDataType.BlackList);

                // The description comes from the first checked service, in the order SMTP, POP,
                // IMAP, XMPP, GreyList. If the services hold different descriptions for the
                // address, only that one is shown, and saving writes it to every checked service.
                if (AddSMTPBox.Checked)
                    txtDescription.Text = GetDescription(ItemIpVal, ServiceType.Smtp, IPAccessDataType.BlackList);
                else if (AddPOPBox.Checked)
                    txtDescription.Text = GetDescription(ItemIpVal, ServiceType.Pop, IPAccessDataType.BlackList);
                else if (AddIMAPBox.Checked)
                    txtDescription.Text = GetDescription(ItemIpVal, ServiceType.Imap, IPAccessDataType.BlackList);
                else if (AddXMPPBox.Checked)
                    txtDescription.Text = GetDescription(ItemIpVal, ServiceType.XMPP, IPAccessDataType.BlackList);
                else if (AddGreyListBox.Checked)
                    txtDescription.Text = GetDescription(ItemIpVal, ServiceType.GreyList, IPAccessDataType.BlackList);
                else
                    txtDescription.Text = "";
            }
            else
            {
                AddSMTPBox.Checked = InList(ItemIpVal, ServiceType.Smtp, IPAccessDataType.WhiteList);
                AddPOPBox.Checked = InList(ItemIpVal, ServiceType.Pop, IPAccessDataType.WhiteList);
                AddIMAPBox.Checked = InList(ItemIpVal, ServiceType.Imap, IPAccessDataType.WhiteList);
                AddXMPPBox.Checked = InList(ItemIpVal, ServiceType.XMPP, IPAccessDataType.WhiteList);
                AddGreyListBox.Checked = InList(ItemIpVal, ServiceType.GreyList, IPAccessDataType.WhiteList);
                if (AddSMTPBox.Checked)
                    txtDescription.Text = GetDescription(ItemIpVal, ServiceType.Smtp, IPAccessDataType.WhiteList);
                else if (AddPOPBox.Checked)
                    txtDescription.Text = GetDescription(ItemIpVal, ServiceType.Pop, IPAccessDataType.WhiteList);
                else if (AddIMAPBox.Checked)
                    txtDescription.Text = GetDescription(ItemIpVal, ServiceType.Imap, IPAccessDataType.WhiteList);
                else if (AddXMPPBox.Checked)
                    txtDescription.Text = GetDescription(ItemIpVal, ServiceType.XMPP, IPAccessDataType.WhiteList);
                else if (AddGreyListBox.Checked)
                    txtDescription.Text = GetDescription(ItemIpVal, ServiceType.GreyList, IPAccessDataType.WhiteList);
                else
                    txtDescription.Text = "";
            }
        }

        private bool InList(string itemval, ServiceType st, IPAccessDataType dt)
        {
            var security = RemoteWrapper.GetIpAccess(RenbeRix.Global.CurrentUser, st);
            var item = security.FirstOrDefault(p => p.Address == itemval && p.DataType == dt);

            return (item != null);
        }

        private string GetDescription(string itemval, ServiceType st, IPAccessDataType dt)
        {
            // This does its own remote fetch; it does not reuse the one made by InList.
            var security = RemoteWrapper.GetIpAccess(RenbeRix.Global.CurrentUser, st);
            var item = security.FirstOrDefault(p => p.Address == itemval && p.DataType == dt);

            return item != null ? item.Description : "";
        }

        private void RemoveBlackWhitelistItem(string itemval, ServiceType st, IPAccessDataType dt)
        {
            try
            {
                // The value arrives as a plain address or range, as the form shows it. A remote
                // failure is caught below, so the lists stay as they were and the caller is not
                // told.
                var ipFilterService = RemoteWrapper.GetIpAccess(RenbeRix.Global.CurrentUser, st);
                // Only the first matching entry is removed, so any duplicates stay. The list is
                // written back even when nothing matched.
                var items = ipFilterService.ToList();
                var item = items.FirstOrDefault(p => p.Address == itemval && p.DataType == dt);
                if (item != null && item.Address != null)
                {
                    items.Remove(item);
                }
                RemoteWrapper.SetIpAccess(RenbeRix.Global.CurrentUser, items.ToArray(), st);
            }
            catch (Exception)
            {
            }
        }

        private void RemoveBlacklist(string itemval, ServiceType st)
        {
            RemoveBlackWhitelistItem(itemval, st, IPAccessDataType.BlackList);
        }

        private void RemoveWhitelist(string itemval, ServiceType st)
        {
            RemoveBlackWhitelistItem(itemval, st, IPAccessDataType.WhiteList);
        }

        /// <summary>
        /// Every entry that matches on address and type gets the new description. Example: a list
        /// of 3 with no match grows to 4; the count differs, so the list is written. A match whose
        /// description is already equal leaves the count at 3 and the flag false, so nothing is
        /// written.
        /// </summary>
        private void AddBlackWhitelistItem(string itemval, string itemDesc, ServiceType st, IPAccessDataType dt)
        {
            var alreadyExists = false;
            var shouldUpdateDescription = false;
            var security = RemoteWrapper.GetIpAccess(RenbeRix.Global.CurrentUser, st);
            var securityList = new List<IPAccessData>(security.Length);
            foreach (var item in security)
            {
                if (item.Address == itemval && item.DataType == dt)
                {
                    alreadyExists = true;
                    if (item.Description != itemDesc)
                    {
                        shouldUpdateDescription = true;
                        item.Description = itemDesc;
                    }
                }
                securityList.Add(item);
            }

            if (!alreadyExists)
            {
                securityList.Add(new IPAccessData { Address = itemval, Description = itemDesc, DataType = dt });
            }

            if (securityList.Count != security.Length || shouldUpdateDescription)
            {
                security = securityList.ToArray();
                RemoteWrapper.SetIpAccess(RenbeRix.Global.CurrentUser, security, st);
                // DisconnectFromXmpp is called with the address only when an XMPP blacklist write
                // actually happened, so re-saving an unchanged entry does not call it.
                if (st == ServiceType.XMPP  && dt == IPAccessDataType.BlackList )
                    RemoteWrapper.DisconnectFromXmpp(RenbeRix.Global.CurrentUser, itemval);
            }
        }

        void AddBlacklist(string itemval, string itemDesc, ServiceType st)
        {
            AddBlackWhitelistItem(itemval, itemDesc, st, IPAccessDataType.BlackList);
        }

        void AddWhitelist(string itemval, string itemDesc, ServiceType st)
        {
            AddBlackWhitelistItem(itemval, itemDesc, st, IPAccessDataType.WhiteList);
        }

        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // The handler stops as soon as control validation fails.
            if (!ValidateSettingsAndResize()) return;

            // A blacklist, or an unknown type, needs one of the four service boxes ticked, and
            // GreyList is not counted. A whitelist is also accepted with GreyList alone.
            if ((!IsWhiteListEntry && !AddSMTPBox.Checked && !AddPOPBox.Checked && !AddIMAPBox.Checked && !AddXMPPBox.Checked) || (IsWhiteListEntry && !AddGreyListBox.Checked && !AddSMTPBox.Checked && !AddPOPBox.Checked && !AddIMAPBox.Checked && !AddXMPPBox.Checked))
            {
                ResultFailure = RenbeRix.HelperClasses.Strings.SystemAdmin.frmBlackListAdd.MustSelectOneOption;
                // The resizeWin() startup script is registered only with this error, not with the
                // invalid-IP error below.
                ScriptManager.RegisterStartupScript(this, GetType(), "resizeScript", "resizeWin()", true);
                return;
            }

            var isSingleIp = AddIPAddress.HasIP();
            var isIpRange = AddIPRange.HasIP();
            if (!isSingleIp && !isIpRange)
            {
                ResultFailure = GlobalStrings.ErrorEnterValidIpOrIpRange;
                return;
            }

            var addEntry = isSingleIp ?
                AddIPAddress.Text.Trim() : AddIPRange.Text.Trim() + "-" + AddIPRange.Text2.Trim();

            // This is the old value from the query string; edit mode removes it before adding the
            // new value.
            var itemValue = ItemIpVal;

            if (IsAddMode)
            {
                var multipleIps = addEntry.Split(new [] {','},StringSplitOptions.RemoveEmptyEntries);
                foreach (var ip in multipleIps)
                {
                    AddIpEntry(ip);
                }
            }
            else
            {
                // The old value is removed before the new one is added, so an unchanged value ends
                // up only in the checked services. Removal errors are swallowed, but an exception
                // from the add step reaches the page.
                RemoveIpEntry(itemValue);
                AddIpEntry(addEntry);
            }

            if (IsBlackListEntry)
            {
                // Additions are logged at Error level and edits at Information level. The message
                // names the administrator but not the address.
                if (IsAddMode) AdministrativeLog.Instance.Log(string.Format("Blacklist item added by '{0}'", RenbeRix.Global.CurrentAdmin), LogLevels.Error);
                else AdministrativeLog.Instance.Log(string.Format("Blacklist item edited by '{0}'", RenbeRix.Global.CurrentAdmin), LogLevels.Information);
            }
            if (IsWhiteListEntry)
            {
                if (IsAddMode) AdministrativeLog.Instance.Log(string.Format("Whitelist item added by '{0}'", RenbeRix.Global.CurrentAdmin), LogLevels.Error);
                else AdministrativeLog.Instance.Log(string.Format("Whitelist item edited by '{0}'", RenbeRix.Global.CurrentAdmin), LogLevels.Information);
            }
            // The popup is closed only after all list writes finish.
            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
        }

        private void AddIpEntry(string entry)
        {
            // The same description goes to every checked service.
            var description = txtDescription.Text;
            if (IsBlackListEntry)
            {
                // Unticking a service removes the entry from that service's list, so after a save
                // this address's services match the checkboxes. Each call is a separate remote
                // read and write: four calls for a blacklist, five for a whitelist, and none for
                // an unknown type.
                if (AddSMTPBox.Checked)
                {
                    AddBlacklist(entry, description, ServiceType.Smtp);
                }
                else
                {
                    RemoveBlacklist(entry, ServiceType.Smtp);
                }
                if (AddPOPBox.Checked)
                {
                    AddBlacklist(entry, description, ServiceType.Pop);
                }
                else
                {
                    RemoveBlacklist(entry, ServiceType.Pop);
                }
                if (AddIMAPBox.Checked)
                {
                    AddBlacklist(entry, description, ServiceType.Imap);
                }
                else
                {
                    RemoveBlacklist(entry, ServiceType.Imap);
                }
                if (AddXMPPBox.Checked)
                {
                    AddBlacklist(entry, description, ServiceType.XMPP);
                }
                else
                {
                    RemoveBlacklist(entry, ServiceType.XMPP);
                }
            }
            else if (IsWhiteListEntry)
            {
                if (AddSMTPBox.Checked)
                {
                    AddWhitelist(entry, description, ServiceType.Smtp);
                }
                else
                {
                    RemoveWhitelist(entry, ServiceType.Smtp);
                }
                if (AddPOPBox.Checked)
                {
                    AddWhitelist(entry, description, ServiceType.Pop);
                }
                else
                {
                    RemoveWhitelist(entry, ServiceType.Pop);
                }
                if (AddIMAPBox.Checked)
                {
                    AddWhitelist(entry, description, ServiceType.Imap);
                }
                else
                {
                    RemoveWhitelist(entry, ServiceType.Imap);
                }
                if (AddXMPPBox.Checked)
                {
                    AddWhitelist(entry, description, ServiceType.XMPP);
                }
                else
                {
                    RemoveWhitelist(entry, ServiceType.XMPP);
                }
                if (AddGreyListBox.Checked)
                {
                    AddWhitelist(entry, description, ServiceType.GreyList);
                }
                else
                {
                    RemoveWhitelist(entry, ServiceType.GreyList);
                }
            }
        }

        /// <summary>
        /// Removes the edited entry from every service that applies to the list type, whatever the
        /// checkboxes say. The value passed in is the decoded "item" query value.
        /// </summary>
        private void RemoveIpEntry(string entry)
        {
            // The blacklist branch has no GreyList step, matching the greylist box that is hidden
            // for blacklists.
            if (IsBlackListEntry)
            {
                RemoveBlacklist(entry, ServiceType.Smtp);
                RemoveBlacklist(entry, ServiceType.Pop);
                RemoveBlacklist(entry, ServiceType.Imap);
                RemoveBlacklist(entry, ServiceType.XMPP);
            }
            else if (IsWhiteListEntry)
            {
                RemoveWhitelist(entry, ServiceType.Smtp);
                RemoveWhitelist(entry, ServiceType.Pop);
                RemoveWhitelist(entry, ServiceType.Imap);
                RemoveWhitelist(entry, ServiceType.XMPP);
                RemoveWhitelist(entry, ServiceType.GreyList);
            }
        }
    }
}

/*
 * Presents a popup form for adding or editing one abuse-detection rule, then writes the whole rule
 * list back through the remote wrapper. On first load, the query-string id decides whether the
 * form is filled from the matching stored rule or from fixed defaults. FillAbuseDetectionItemForm
 * rebuilds the three drop-downs and calls SetFieldVisibility so that only the fields relevant to
 * the chosen detection type show. When the detection type changes, ItemChanged re-runs the
 * visibility step. Saving reads the controls into a new rule, replaces the stored rule with the
 * same id or appends it, sends the full list back, logs the change and closes the popup through
 * client script.
 */
namespace RenbeRix.SystemAdmin
{
    using ZallaLio.Config.Security;
    using ZallaLio.RemoteInterface.DataClasses;
    using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
    using TemporaryIPBlocking = ZallaLio.RemoteInterface.DataClasses.TemporaryIPBlockingData;
    using EvbeDex.Web.Controls;
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class frmIntrusionDetectionAdd : HelperClasses.CustomPage
    {
        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;
        protected UpdatePanel tblAdd;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.DropDownSetting ddAbuseDetectionTypes;
        protected EvbeDex.HyperControls.DropDownSetting ddServiceType;
        protected EvbeDex.HyperControls.DropDownSetting ddActionType;
        protected EvbeDex.HyperControls.NumberSetting txtTimeFrame;
        protected EvbeDex.HyperControls.NumberSetting txtTriggerItemCount;
        protected EvbeDex.HyperControls.NumberSetting txtBlockTime;
        protected EvbeDex.HyperControls.TextSetting txtNotifyEmail;
        protected EvbeDex.HyperControls.TextSetting txtDescription;
        /// <summary>
        /// Carries the edited rule's id across postbacks so Save can find and replace that rule
        /// instead of adding a new one.
        /// </summary>
        protected Label lblHiddenID;

        private void frmIntrusionDetection_Load(object sender, EventArgs e)
        {
            base.Title = HelperClasses.GlobalStrings.AbuseDetection;
            // The form is filled only on the first request, so postbacks keep the values the user
            // typed.
            if (!base.IsPostBack)
            {
                string str = base.Request.QueryString["id"];
                if (str.HasValue())
                {
                    // The id from the query string is matched against the stored rules, and every
                    // form field is taken from that rule.
                    TemporaryIPBlocking editItem = this.GetEditItem(str);
                    this.FillAbuseDetectionItemForm(editItem.DetectionType, editItem.Service, editItem.Action, editItem.TempBlockWatchPeriod, editItem.TempBlockConnectionThreshold, editItem.TempBlockPeriod, editItem.NotifyEmail, editItem.Description, editItem.UniqueId);
                }
                else
                {
                    // A new rule starts as denial-of-service on SMTP with Notify, zero numbers and
                    // an empty id, so saving it appends rather than replaces.
                    this.FillAbuseDetectionItemForm(IntrusionDetectionType.DenialOfService, ServiceType.Smtp, IntrusionDetectionActionType.Notify, 0, 0, 0, string.Empty, string.Empty, string.Empty);
                }
            }
        }

        /// <summary>
        /// Maps each detection type to its display label; a value not listed in the switch gets an
        /// empty label in the drop-down.
        /// </summary>
        private string GetDetectionTypeName(IntrusionDetectionType detectionType)
        {
            switch (detectionType)
            {
                case IntrusionDetectionType.DenialOfService:
                    return HelperClasses.GlobalStrings.DenialOfService;

                case IntrusionDetectionType.EmailHarvesting:
                    return HelperClasses.Strings.SystemAdmin.frmIntrusionDetectionAdd.EmailHarvesting;

                case IntrusionDetectionType.InternalSpammer:
                    return HelperClasses.Strings.SystemAdmin.frmIntrusionDetectionAdd.InternalSpammer;

                case IntrusionDetectionType.PasswordBruteForce:
                    return HelperClasses.GlobalStrings.PasswordBruteForceByIp;

                case IntrusionDetectionType.BouncesIndicateSpammer:
                    return HelperClasses.GlobalStrings.BouncesIndicateSpammer;
            }
            return "";
        }

        private void FillAbuseDetectionItemForm(IntrusionDetectionType type, ServiceType service, IntrusionDetectionActionType actionType, int timeFrame, int triggerCount, int blockTime, string notifyEmail, string description, string id)
        {
            this.ddAbuseDetectionTypes.Items.Clear();
            // Every enum value becomes an item whose value is its integer text, for example a type
            // with value 3 gets item value "3". Save casts that number straight back with
            // Convert.ToInt32.
            foreach (IntrusionDetectionType type2 in Enum.GetValues(typeof(IntrusionDetectionType)))
            {
                this.ddAbuseDetectionTypes.Items.Add(new System.Web.UI.WebControls.ListItem(this.GetDetectionTypeName(type2), ((int) type2).ToString()));
            }
            this.ddAbuseDetectionTypes.SelectedValue = ((int) type).ToString();
            // Called here so the first render already shows the fields that match the selected
            // type.
            this.SetFieldVisibility(type);
            this.ddServiceType.Items.Clear();
            // Items store enum names such as "Smtp", which Save turns back into the enum with
            // Enum.TryParse.
            this.ddServiceType.Items.Add(HelperClasses.GlobalStrings.SMTP, ServiceType.Smtp.ToString());
            this.ddServiceType.Items.Add(HelperClasses.GlobalStrings.IMAP, ServiceType.Imap.ToString());
            this.ddServiceType.Items.Add(HelperClasses.GlobalStrings.POP, ServiceType.Pop.ToString());
            this.ddServiceType.Items.Add(HelperClasses.GlobalStrings.XMPP, ServiceType.XMPP.ToString());
            this.ddServiceType.Items.Add(HelperClasses.GlobalStrings.LDAP, ServiceType.LDAP.ToString());
            // Assigning a SelectedValue that is not in the list throws, so the empty catch keeps
            // the first item selected when the stored service is not one of the five listed.
            try
            {
                this.ddServiceType.SelectedValue = service.ToString();
            }
            catch
            {
            }
            this.ddActionType.Items.Clear();
            this.ddActionType.Items.Add(HelperClasses.GlobalStrings.Notify, IntrusionDetectionActionType.Notify.ToString());
            // The item labelled Block stores the Tarpit action.
            this.ddActionType.Items.Add(HelperClasses.GlobalStrings.Block, IntrusionDetectionActionType.Tarpit.ToString());
            this.ddActionType.Items.Add(HelperClasses.GlobalStrings.Quarantine, IntrusionDetectionActionType.Quarantine.ToString());
            try
            {
                this.ddActionType.SelectedValue = actionType.ToString();
            }
            catch
            {
            }
            // Numbers are shown as decimal text; Save converts them back and fails on text that is
            // not a number.
            this.txtTimeFrame.Text = timeFrame.ToString();
            this.txtTriggerItemCount.Text = triggerCount.ToString();
            this.txtBlockTime.Text = blockTime.ToString();
            // Descriptions are stored HTML-encoded by Save, so they are decoded for editing, for
            // example "a &amp; b" is shown as "a & b".
            this.txtDescription.Text = HttpUtility.HtmlDecode(description);
            this.txtNotifyEmail.Text = notifyEmail;
            this.lblHiddenID.Text = id;
        }

        private TemporaryIPBlocking GetEditItem(string id)
        {
            // Loads the full list for the current user and keeps the entries whose UniqueId
            // matches; the first match is returned, or null when none matches.
            TemporaryIPBlocking[] source = HelperClasses.RemoteWrapper.GetTemporaryIPBlockingList(Global.CurrentUser).Where<TemporaryIPBlocking>((Func<TemporaryIPBlocking, bool>)(i => i.UniqueId.EqualsInvariant(id))).ToArray<TemporaryIPBlocking>();
            return source.Length == 0 ? null : source[0];
        }

        protected override void OnInit(EventArgs e)
        {
            // Handlers are attached in code before base.OnInit runs, so the Load handler is
            // registered before the page's load stage.
            base.Load += new EventHandler(this.frmIntrusionDetection_Load);
            this.ddAbuseDetectionTypes.SelectedIndexChanged += new EventHandler(this.ItemChanged);
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            base.OnInit(e);
        }

        protected void Save()
        {
            // Type, watch period and threshold are set for every rule; the other fields are filled
            // only when the selected type uses them.
            TemporaryIPBlocking b = new TemporaryIPBlocking
            {
                DetectionType = (IntrusionDetectionType) Convert.ToInt32(this.ddAbuseDetectionTypes.SelectedValue),
                TempBlockWatchPeriod = Convert.ToInt32(this.txtTimeFrame.Text),
                TempBlockConnectionThreshold = Convert.ToInt32(this.txtTriggerItemCount.Text)
            };
            // Service is read only for the two types whose form shows the service drop-down.
            // TryParse writes into the field directly and leaves its default when parsing fails.
            if ((b.DetectionType == IntrusionDetectionType.DenialOfService) || (b.DetectionType == IntrusionDetectionType.PasswordBruteForce))
            {
                Enum.TryParse<ServiceType>(this.ddServiceType.SelectedValue, out b.service);
            }
            // Action is parsed only for the spam types, the same ones for which SetFieldVisibility
            // shows the action drop-down.
            if ((b.DetectionType == IntrusionDetectionType.BouncesIndicateSpammer) || (b.DetectionType == IntrusionDetectionType.InternalSpammer))
            {
                b.Action = (IntrusionDetectionActionType) Enum.Parse(typeof(IntrusionDetectionActionType), this.ddActionType.SelectedValue, true);
            }
            if ((b.DetectionType == IntrusionDetectionType.InternalSpammer) || (b.DetectionType == IntrusionDetectionType.BouncesIndicateSpammer))
            {
                b.NotifyEmail = this.txtNotifyEmail.Text;
            }
            // Block time is converted with ToUInt16, so values outside 0 to 65535 make the
            // conversion throw before anything is saved.
            b.TempBlockPeriod = Convert.ToUInt16(this.txtBlockTime.Text);
            // The description is trimmed and HTML-encoded, matching the decode in
            // FillAbuseDetectionItemForm.
            b.Description = HttpUtility.HtmlEncode(this.txtDescription.Text.Trim());
            if (this.lblHiddenID.Text.Length > 0)
            {
                b.UniqueId = this.lblHiddenID.Text;
            }
            // A fresh copy of the stored list is fetched at save time, and a matching rule is
            // overwritten in place in that array.
            TemporaryIPBlocking[] temporaryIPBlockingList = HelperClasses.RemoteWrapper.GetTemporaryIPBlockingList(Global.CurrentUser);
            TemporaryIPBlocking[] temporaryIPList = temporaryIPBlockingList;
            bool edited = false;
            if (b.UniqueId.Length > 0)
            {
                // Only the first rule with a matching id is replaced; the loop stops there.
                for (int i = 0; i < temporaryIPBlockingList.Length; i++)
                {
                    if (temporaryIPBlockingList[i].UniqueId.EqualsInvariant(b.UniqueId))
                    {
                        temporaryIPBlockingList[i] = b;
                        edited = true;
                        break;
                    }
                }
                temporaryIPList = temporaryIPBlockingList;
            }
            // When there is no id or no rule matches it, the rule is appended: a list of 4 rules
            // is copied into a 5-slot array and the new rule goes at index 4.
            if (!edited)
            {
                temporaryIPList = new TemporaryIPBlocking[temporaryIPBlockingList.Length + 1];
                Array.Copy(temporaryIPBlockingList, 0, temporaryIPList, 0, temporaryIPBlockingList.Length);
                temporaryIPList[temporaryIPList.Length - 1] = b;
            }
            // The whole list is sent back, so the stored rules become exactly this array.
            HelperClasses.RemoteWrapper.SetTemporaryIPBlockingList(Global.CurrentUser, temporaryIPList);
            // Edits are logged at Warning level and additions at Information level, both with the
            // current admin's name.
            if (edited)
            {
                HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("Intrusion detection rule edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Warning);
            }
            else
            {
                HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("Intrusion detection rule added by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            }
        }

        /// <summary>
        /// Each case sets the label resource for the trigger count and which optional controls
        /// show. Block time is visible for all five types, while time frame and description are not
        /// touched. A value outside the switch leaves the previous layout unchanged.
        /// </summary>
        private void SetFieldVisibility(IntrusionDetectionType intrusionDetectionType)
        {
            switch (intrusionDetectionType)
            {
                case IntrusionDetectionType.DenialOfService:
                    this.txtTriggerItemCount.LabelResourceID = "ConnectionsBeforeBlock_DoS";
                    this.ddServiceType.Visible = true;
                    this.ddActionType.Visible = false;
                    this.txtNotifyEmail.Visible = false;
                    this.txtBlockTime.Visible = true;
                    return;

                case IntrusionDetectionType.EmailHarvesting:
                    this.txtTriggerItemCount.LabelResourceID = "ConnectionsBeforeBlock_EmailHarvesting";
                    this.ddServiceType.Visible = false;
                    this.ddActionType.Visible = false;
                    this.txtNotifyEmail.Visible = false;
                    this.txtBlockTime.Visible = true;
                    return;

                case IntrusionDetectionType.InternalSpammer:
                    this.txtTriggerItemCount.LabelResourceID = "ConnectionsBeforeBlock_InternalSpam";
                    this.ddServiceType.Visible = false;
                    this.ddActionType.Visible = true;
                    this.txtBlockTime.Visible = true;
                    this.txtNotifyEmail.Visible = true;
                    return;

                case IntrusionDetectionType.PasswordBruteForce:
                    this.txtTriggerItemCount.LabelResourceID = "AuthFailureBeforeBlock";
                    this.ddServiceType.Visible = true;
                    this.ddActionType.Visible = false;
                    this.txtNotifyEmail.Visible = false;
                    this.txtBlockTime.Visible = true;
                    return;

                case IntrusionDetectionType.BouncesIndicateSpammer:
                    this.ddServiceType.Visible = false;
                    this.ddActionType.Visible = true;
                    this.txtNotifyEmail.Visible = true;
                    this.txtBlockTime.Visible = true;
                    this.txtTriggerItemCount.LabelResourceID = "BounceThreshold";
                    return;
            }
			
        }

        protected void ItemChanged(object sender, EventArgs e)
        {
            try
            {
                int val;
                // A selected value that is not an integer leaves the layout as it was, and the
                // empty catch discards any exception thrown while it is applied.
                if (int.TryParse(this.ddAbuseDetectionTypes.SelectedValue, out val))
                {
                    this.SetFieldVisibility((IntrusionDetectionType) val);
                }
            }
            catch
            {
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // The page saves only when settings validation passes, and the ClosePopup startup
            // script is registered only after Save returns without throwing, so a failed save
            // leaves the popup open.
            if (base.ValidateSettings())
            {
                this.Save();
                ScriptManager.RegisterStartupScript(this, base.GetType(), "closewindow", "ClosePopup();", true);
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// One row of a <see cref="SettingsContainer"/>: a label cell (colLabel) and a setting cell
    /// (colSetting) that the subclasses fill. Resolves its texts from resources, validates on the
    /// server and registers its client validation modules when it renders.
    /// </summary>
    public abstract class BaseSetting : TableRow
    {
        protected bool isFocused;
        protected bool _initialized = false;

        public bool RecentlyValidated; // used for client side modules

        public TableCell colLabel = new TableCell();
        public TableCell colSetting = new TableCell();

        public static string BaseNamespace = "RenbeRix.";

        private bool _showLabelColumn = true;

        [Bindable(true), Category("Behavior"), DefaultValue("")]
        public string ValidationGroup { get; set; }

        [Bindable(true), Category("Behavior"), DefaultValue("")]
        public string LabelText { get; set; }

        [Bindable(true), Category("Behavior"), DefaultValue("")]
        public string LabelResourceID { get; set; }

        [Bindable(true), Category("Behavior"), DefaultValue(false)]
        public virtual bool ReadOnly
        {
            get { return (bool)(ViewState["__readOnly"] ?? false); }
            set { ViewState["__readOnly"] = value; }
        }

        [Bindable(true), Category("Behavior"), DefaultValue(true)]
        public virtual bool ShowLabelColumn
        {
            get { return _showLabelColumn; }
            set { _showLabelColumn = value; }
        }

        public bool ShortLabelColumn { get; set; }

        public bool ShortLabelColumnIndented { get; set; }

        /// <summary>
        /// Assigns the client validation modules of this setting.
        /// </summary>
        protected abstract void RegisterClientModules(ValidationSettings settings);

        /// <summary>
        /// True when the setting's value is acceptable; otherwise false with the reason to show.
        /// </summary>
        public virtual bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            return true;
        }

        /// <summary>
        /// Marks the setting to take the focus when its client module starts.
        /// </summary>
        public override void Focus()
        {
            isFocused = true;
        }

        public bool IsInValidationGroup(string validationGroup)
        {
            if (validationGroup.IsNullOrEmpty()) return true;
            if (ValidationGroup.IsNullOrEmpty()) return false;
            foreach (string group in ValidationGroup.SplitAndTrim(','))
            {
                if (group.EqualsInvariant(validationGroup))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The label column, then the setting column; subclasses add their inputs to colSetting.
        /// </summary>
        protected virtual void CreateControls()
        {
            colLabel.ID = ID + "_Label";
            colLabel.CssClass = "Indent Fixed";
            colLabel.Text = LabelString;
            Controls.Add(colLabel);

            colSetting.ID = ID + "_Setting";
            Controls.Add(colSetting);
        }

        private string LabelString
        {
            get { return LabelResourceID.HasValue() ? GlobalString(LabelResourceID) : LabelText; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            CreateControls();
            _initialized = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The container sets the label options in its own pre-render, just before this one.
            // Settings that lay out their own row (no label cell) get a setting cell across both
            // columns.
            bool hasLabelCell = Controls.Contains(colLabel);
            if (hasLabelCell)
            {
                string label = LabelString;
                if (label.HasValue() && !colLabel.HasControls())
                    colLabel.Text = label;
                colLabel.Visible = ShowLabelColumn;
            }
            if (hasLabelCell && ShowLabelColumn)
            {
                colSetting.CssClass = "Setting";
            }
            else
            {
                colSetting.CssClass = ShortLabelColumn ? "Setting" : "Indent Setting NoLabelColumn";
                colSetting.ColumnSpan = 2;
            }
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            var settings = new ValidationSettings();
            settings.lt = LabelString;
            if (!ReadOnly && Page != null)
            {
                RegisterClientModules(settings);
                if (RecentlyValidated)
                {
                    ClientScriptProxy.Current.RegisterStartupScript(Page, Page.GetType(), "SelectTab",
                       "Sys.Application.add_init(function() {if (self.valSwitchTab) self.valSwitchTab();});", true);
                    ClientScriptProxy.Current.RegisterStartupScript(Page, Page.GetType(), "ValidationSettingsPostback",
                        "modules['isPostBack']=" + Page.IsPostBack.ToString().ToLower() + ";", true);
                }
                if (settings.vcID.HasValue() && settings.VMs.Count > 0)
                {
                    foreach (var vfm in settings.VMs.ToList())
                    {
                        ClientScriptProxy.Current.RegisterStartupScript(Page, Page.GetType(), vfm,
                            "modules['" + vfm + "_txt']='" + GlobalString("~~Validation_" + vfm) + "';\r\n", true);
                    }
                    string metadata = new JavaScriptSerializer().Serialize(settings);
                    ClientScriptProxy.Current.RegisterStartupScript(Page, Page.GetType(), ClientID + "_startup",
                        "$(function() {$vc(" + metadata + "," + isFocused.ToString().ToLower() + ");});\r\n", true);
                }
            }
            base.Render(writer);
        }

        //-------Resource Methods-----//
        /// <summary>
        /// "@" IDs are global and looked up as they are, "~" IDs are global without the tilde,
        /// other IDs belong to the page ("Login_Name" for the ID "Name" on RenbeRix.Login).
        /// </summary>
        protected string GlobalString(string id)
        {
            if (id.IsNullOrEmpty()) return "";
            if (id.StartsWithInvariant("@"))
                return ResourceManager.GetGlobalResourceString(id);
            if (id.StartsWithInvariant("~"))
                return ResourceManager.GetGlobalResourceString(id.Substring(1));
            string prefix = Page.GetType().BaseType.ToString();
            if (prefix.StartsWith(BaseNamespace))
                prefix = prefix.Substring(BaseNamespace.Length);
            return ResourceManager.GetGlobalResourceString(string.Format("{0}_{1}", prefix, id), string.Format("{0}_", prefix));
        }
    }
}

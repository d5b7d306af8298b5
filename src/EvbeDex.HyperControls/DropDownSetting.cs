using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Setting with one drop down list; in read-only mode the selected text shows in a label.
    /// </summary>
    [ToolboxData("<{0}:DropDownSetting runat=\"server\" />")]
    public class DropDownSetting : BaseSetting
    {
        public DropDownList DropDownList { get; private set; }

        public Label LabelForReadOnlyMode { get; private set; }

        public DropDownSetting()
        {
            DropDownList = new DropDownList();
            LabelForReadOnlyMode = new Label();
        }

        public event EventHandler SelectedIndexChanged
        {
            add { DropDownList.SelectedIndexChanged += value; }
            remove { DropDownList.SelectedIndexChanged -= value; }
        }

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public ListItemCollection Items
        {
            get { return DropDownList.Items; }
        }

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public string SelectedValue
        {
            get { return DropDownList.SelectedValue; }
            set { DropDownList.SelectedValue = value; }
        }

        /// <summary>
        /// The selected value as a number; null when nothing is selected or it is not a number.
        /// </summary>
        public int? SelectedValueInt
        {
            get
            {
                int number;
                if (Int32.TryParse(DropDownList.SelectedValue, out number))
                    return number;
                return null;
            }
        }

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public ListItem SelectedItem
        {
            get { return DropDownList.SelectedItem; }
        }

        [Bindable(true), Category("Appearance"), DefaultValue(-1)]
        public int SelectedIndex
        {
            get { return DropDownList.SelectedIndex; }
            set { DropDownList.SelectedIndex = value; }
        }

        [Bindable(true), Category("Behavior"), DefaultValue(false)]
        public bool AutoPostBack
        {
            get { return DropDownList.AutoPostBack; }
            set { DropDownList.AutoPostBack = value; }
        }

        protected override void CreateControls()
        {
            base.CreateControls();

            DropDownList.ID = ID + "_SettingDropDown";
            colSetting.Controls.Add(DropDownList);
            LabelForReadOnlyMode.ID = ID + "_ReadOnlyLabel";
            colSetting.Controls.Add(LabelForReadOnlyMode);
        }

        public override void Focus()
        {
            base.Focus();
            DropDownList.Focus();
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            return true;
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            settings.vcID = DropDownList.ClientID;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            DropDownList.Visible = !ReadOnly;
            LabelForReadOnlyMode.Visible = ReadOnly;
            if (ReadOnly && DropDownList.SelectedItem != null)
                LabelForReadOnlyMode.Text = HttpUtility.HtmlEncode(DropDownList.SelectedItem.Text);
            base.Render(writer);
        }
    }
}

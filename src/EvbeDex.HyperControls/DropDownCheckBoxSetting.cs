/*
 * Extends the drop-down setting by appending a check box after the base controls in the setting
 * column. The box's caption comes from a resource string, and Checked passes straight through to
 * it. Validation and client registration defer to the drop-down setting.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Setting with a drop down list and a check box.  Check box would typically toggle between using the value in the
    /// check box or the drop down list.
    /// </summary>
    public class DropDownCheckBoxSetting : DropDownSetting
    {
        public CheckBox CheckBox { get; set; }

        [Category("Behavior")]
        [Bindable(true)]
        [DefaultValue("")]
        public string CheckBoxResourceID { get; set; }

        public DropDownCheckBoxSetting() : base()
        {
            CheckBox = new CheckBox();
        }

        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public bool Checked
        {
            get { return CheckBox.Checked; }
            set { CheckBox.Checked = value; }
        }

        protected override void CreateControls()
        {
            base.CreateControls();
            // The caption is read when the controls are built, so CheckBoxResourceID must be set
            // before CreateControls runs.
            CheckBox.Text = GlobalString(CheckBoxResourceID);
            colSetting.Controls.Add(CheckBox);
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;

            // Hidden, read-only or out-of-group settings pass before the base check runs;
            // otherwise the base result and reason are returned unchanged.
            if (!base.Validate(validationGroup, out reason))
                return false;

            return true;
        }
    }
}

/*
 * Number setting with a check box appended after the number box, where the check box can make the
 * number required or stand in for it. RegisterClientModules adds vmRequiredIfChecked when
 * RequireValueIfChecked is set. Validate applies the check-box rules first and then defers to the
 * NumberSetting checks.
 */
using System.ComponentModel;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Creates a NumberCheckBoxSetting which inherits from <see cref="NumberSetting">Number Setting</see>.
    /// </summary>
    public class NumberCheckBoxSetting : NumberSetting
    {
        public CheckBox CheckBox { get; set; }

        [Bindable(true), Category("Behavior"), DefaultValue("")]
        public string CheckBoxResourceID { get; set; }

        [Bindable(true), Category("Behavior"), DefaultValue("")]
        public bool RequireValueIfChecked { get; set; }

        [Bindable(true), Category("Behavior"), DefaultValue("")]
        public bool RequireEitherValueOrChecked { get; set; }

        public NumberCheckBoxSetting()
        {
            // Created in the constructor, so Checked can be read or set before CreateControls adds
            // the box to the setting column.
            CheckBox = new CheckBox();
        }

        [Category("Appearance"), Bindable(true), DefaultValue("")]
        public bool Checked
        {
            get { return CheckBox.Checked; }
            set { CheckBox.Checked = value; }
        }

        protected override void CreateControls()
        {
            base.CreateControls();

            // The caption is looked up from CheckBoxResourceID on every build.
            this.CheckBox.Text = GlobalString(CheckBoxResourceID);
            this.CheckBox.CssClass = "numbered";
            this.colSetting.Controls.Add(CheckBox);
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
            if (RequireValueIfChecked)
                settings.VMs.Add("vmRequiredIfChecked");
            // The check box's client ID is stored under the vmRequiredCheckbox key whether or not
            // the module above was added.
            settings.VPs["vmRequiredCheckbox"] = CheckBox.ClientID;
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;

            //allow MANDATORY CheckBoxList and TextBox fields to not be mandatory when either option is filled
            if (RequireEitherValueOrChecked)
            {
                if (this.CheckBox.Checked || this.TextBox.Text.HasValue())
                {
                    if (!this.TextBox.Text.HasValue())
                        return true;
                    return base.Validate(validationGroup, out reason);
                }
            }

            // Under RequireValueIfChecked, an unchecked box passes whatever is typed. A checked
            // box with empty text fails with the RequireValueIfChecked message.
            if (RequireValueIfChecked && !CheckBox.Checked)
                return true;

            if (RequireValueIfChecked && CheckBox.Checked && TextBox.Text.IsNullOrEmpty())
            {
                reason = string.Format(GlobalString("@Validation_RequireValueIfChecked"), GlobalString(LabelResourceID));
                return false;
            }

            if (RequireValueIfChecked && !RequiresValue && TextBox.Text.IsNullOrEmpty())
                return true;

            if (!base.Validate(validationGroup, out reason))
                return false;

            return true;
        }
    }
}

/*
 * Setting that wraps a single RadioButton. Its Checked, AutoPostBack, GroupName and Text are
 * exposed through proxy properties, and the button is placed in the base setting column during
 * CreateControls. It takes no part in validation: Validate accepts every case and
 * RegisterClientModules adds nothing.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Creates a RadioSetting which inherits from <see cref="BaseSetting">Base Setting</see>.
    /// </summary>
    public class RadioSetting : BaseSetting
    {
        /// <summary>
        /// Created once in the constructor behind a private setter, so the proxy properties work
        /// before CreateControls runs.
        /// </summary>
        public RadioButton RadioButton { get; private set; }

        public RadioSetting()
            : base()
        {
            RadioButton = new RadioButton();

        }
        [Bindable(true), Category("Behavior"), DefaultValue("")]
        public string RadioButtonResourceID { get; set; }

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public bool Checked
        {
            get { return RadioButton.Checked; }
            set { RadioButton.Checked = value; }
        }

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public bool AutoPostBack
        {
            get { return RadioButton.AutoPostBack; }
            set { RadioButton.AutoPostBack = value; }
        }

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public string GroupName
        {
            get { return RadioButton.GroupName; }
            set { RadioButton.GroupName = value; }
        }

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public string Text
        {
            get { return RadioButton.Text; }
            set { RadioButton.Text = value; }
        }

        protected override void CreateControls()
        {
            base.CreateControls();

            this.RadioButton.ID = this.ID + "_SettingRadio";
            // A resource ID, when set, overrides any Text assigned directly. Without one, the
            // assigned Text stays.
            if (RadioButtonResourceID.HasValue())
                this.RadioButton.Text = GlobalString(RadioButtonResourceID);
            this.colSetting.Controls.Add(this.RadioButton);

        }

        public override void Focus()
        {
            RadioButton.Focus();
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            // The trailing "|| true" makes the whole expression true in every case, so reason
            // stays empty.
            return Visible && !ReadOnly && IsInValidationGroup(validationGroup) || true;
        }

        /// <summary>
        /// Does not call the base registration, so no client modules are registered for this
        /// control.
        /// </summary>
        protected override void RegisterClientModules(ValidationSettings settings)
        {
        }
    }
}

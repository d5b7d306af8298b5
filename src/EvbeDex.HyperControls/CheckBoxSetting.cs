/*
 * Wraps a single CheckBox in a setting row. Checked, AutoPostBack and Text are passed straight
 * through to that checkbox. CreateControls names the checkbox, can replace its caption with a
 * resource string, and adds it to colSetting. ValidatedTextBox looks a CheckBoxSetting up by ID
 * and reads Checked and CheckBox.ClientID to apply its RequiredIfChecked rule.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace EvbeDex.HyperControls
{
    public class CheckBoxSetting : BaseSetting
    {
        public CheckBox CheckBox { get; private set; }
        
        public CheckBoxSetting()
        {
            // The checkbox is created in the constructor, so Checked, Text and AutoPostBack can be
            // set from markup before CreateControls runs.
            this.CheckBox = new CheckBox();
        }

        #region Properties
        
        [Category("Behavior")]
        [Bindable(true)]
        [DefaultValue("")]
        public string CheckBoxResourceID { get; set; }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public bool Checked
        {
            get { return CheckBox.Checked; }
            set { CheckBox.Checked = value; }
        }

        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public bool AutoPostBack
        {
            get { return CheckBox.AutoPostBack; }
            set { CheckBox.AutoPostBack = value; }
        }

        [Bindable(true)]
        [DefaultValue("")]
        [Category("Appearance")]
        public string Text
        {
            get { return CheckBox.Text; }
            set { CheckBox.Text = value; }
        } 
        #endregion

        protected override void CreateControls()
        {
            // The base runs first, and the checkbox is then added to colSetting.
            base.CreateControls();

            //Initialize the control in the most plain way
            CheckBox.ID = this.ID + "_SettingCheck";

            // Override the resource text with text if we have it
            if (CheckBoxResourceID.HasValue())
                    CheckBox.Text = GlobalString(CheckBoxResourceID);
            
            // Add the webcontrols
            colSetting.Controls.Add(CheckBox);
        }
        
        /// <summary>
        /// Focus goes only to the inner checkbox, and base.Focus is not called.
        /// </summary>
        public override void Focus()
        {
            CheckBox.Focus();
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = String.Empty;
            if (Visible && !ReadOnly && IsInValidationGroup(validationGroup))
                return true;
            else
                return true;
        }

        /// <summary>
        /// No client validation modules or vcID are registered for this control.
        /// </summary>
        protected override void RegisterClientModules(ValidationSettings settings)
        {
        }
    }
}

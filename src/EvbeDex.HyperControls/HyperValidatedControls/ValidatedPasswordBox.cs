using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web.UI;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls.HyperValidatedControls
{
    public class ValidatedPasswordBox : ValidatedTextBox
    {
        /// <summary>
        /// Used to provide a validation for instances where you need to verify the user put in the password right the first time.
        /// Just put in the control id of the original password box.
        /// </summary>
        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public string RequiresMatchField { get; set; }

        /// <summary>
        /// Used to specify if the password textbox should support (or be prevented from)dealing with autocomplete. By default, it does NOT
        /// support autocomplete, since most web usages dont want this.
        /// </summary>
        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public bool AutoComplete { get; set; }

        public ValidatedPasswordBox()
        {
            this.TextBox.TextMode = TextBoxMode.Password;
        }

        /// <summary>
        /// The password is written back into the field by a startup script, since a password-mode
        /// text box renders without its value after a postback; the text is sanitized before going
        /// into the script string.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            string script = String.Format("$('#{0}').val('{1}');\r\n", TextBox.ClientID, XSSHelper.SanitizeForScript(TextBox.Text));
            // The script key includes the client ID so several password boxes on one page each
            // register their own script.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "setPword" + TextBox.ClientID, script, true);
            
            // AutoComplete defaults to false, so autocomplete is turned off unless set to true.
            if (!AutoComplete)
                TextBox.Attributes["autocomplete"] = "off";
            base.OnPreRender(e);
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            // The base adds "vmOptional" for non-required boxes; it is then removed, so a password
            // box is never marked optional in the browser.
            base.RegisterClientModules(settings);

            //Undo the optional module added by the base class
            if (settings.VMs.Contains("vmOptional"))
                settings.VMs.Remove("vmOptional");
            
            #region We need to find the other password/text field so we can force equality.
            if (RequiresMatchField.HasValue())
            {
                ValidatedTextBox otherField  = this.Parent.FindControl(RequiresMatchField) as ValidatedTextBox;

                if (otherField != null)
                {
                    settings.VMs.Add("vmMustMatch");
                    // The other field's label text is passed so the browser message can name the
                    // field to match.
                    settings.VPs["vmMustMatch"] = otherField.LabelText;
                    settings.VPs["vmMustMatchField"] = otherField.TextBox.ClientID;
                }
            }
            #endregion
        }

        public override bool Validate(string validationGroup)
        {
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;
            else
            {
                // Base checks run first; the match check only runs when they all pass.
                if(!base.Validate(validationGroup))
                    return false;

                if (RequiresMatchField.HasValue())
                {
                    ValidatedTextBox otherField = this.Parent.FindControl(RequiresMatchField) as ValidatedTextBox;

                    if (otherField != null)
                    {
                        // Compares the Text properties, which in read-only mode come from the
                        // labels instead of the text boxes.
                        if (otherField.Text != this.Text)
                            return false;
                    }
                    
                }
                return true;
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web.UI;
using EvbeDex.Common.Text;

namespace EvbeDex.HyperControls.HyperValidatedControls
{
    [ToolboxData("<{0}:ValidatedTextBox runat=\"server\" />")]
    public class ValidatedTextBox : ValidatedControlBase
    {
        /// <summary>
        /// The textbox control
        /// </summary>
        public TextBox TextBox { get; private set; }
        
        /// <summary>
        /// Label for readonly mode
        /// </summary>
        public Label LabelForReadOnlyMode { get; private set; }
        #region Constants

        private static char[] InvalidChars = new char[] { '/', ':', '*', '?', '|', '<', '>', '"' };

        private static char[] InvalidCharsPlusBackslash = new char[] { '/', ':', '*', '?', '|', '<', '>', '"', '\\'};
        
        /// <summary>
        /// Lowercase only; Validate lowers each input char before the lookup, so "ABC1" passes.
        /// </summary>
        private static char[] AlphaNumericChars = "abcdefghijklmnopqrstuvwxyz1234567890".ToCharArray();

        /// <summary>
        /// Includes the extra 2 chars we allow for DNS names and for logon names
        /// </summary>
        private static char[] AlphaNumericCharsDnsOk = "abcdefghijklmnopqrstuvwxyz1234567890-_".ToCharArray();
        #endregion

        #region Properties

        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public string Text
        {
            // In read-only mode the value comes from the label, since the text box is hidden then.
            get
            {
                if (!ReadOnly)
                    return TextBox.Text;
                else
                    return LabelForReadOnlyMode.Text;
            }
            // Both the text box and the label get the value so either mode shows the same text.
            set
            {
                TextBox.Text = value;
                LabelForReadOnlyMode.Text = value;
            }
        }

        [DefaultValue(0)]
        [Category("Behavior")]
        [Bindable(true)]
        public int MaxLength
        {
            get { return TextBox.MaxLength; }
            set { TextBox.MaxLength = value; }
        }
        #endregion

        #region "Required value validation Properties"
        
        /// <summary>
        /// Forces this field to have SOME value. A value consisting of nothing but spaces is not valid.
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(false)]
        public bool RequiresValue { get; set; }
        #endregion

        #region "Validating Invalid Characters"

        /// <summary>
        /// Forces this field to have NO invalid chars in it. Invalid chars are / : * ? | &lt; &gt; and ".
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(false)]
        public bool RequiresNoInvalidChars { get; set; }

        /// <summary>
        /// Used to validate a field. Just like RequiresNoInvalidChars, but ALSO doesnt allow the backslash character.
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool RequiresNoInvalidCharsOrBackslash { get; set; }
        #endregion

        #region "Validating AlphaNumeric Properties"
        /// <summary>
        /// Used to force AlphaNumeric on a field, for instance if you have a username that cannot contain special characters.
        /// </summary>
        [DefaultValue(false)]
        [Category("Appearance")]
        [Bindable(true)]
        public bool RequiresAlphaNumeric { get; set; }

        /// <summary>
        /// Same as RequiresAlphaNumeric but also allows for the chars "-" and "_"
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(false)]
        public bool RequiresAlphaNumericDnsOk { get; set; }
        #endregion

        #region "Validating Min/Max Length"

        /// <summary>
        /// Used to force the length to be at a certain minimum.
        /// </summary>
        [DefaultValue(0)]
        [Category("Behavior")]
        [Bindable(true)]
        public int MinLength { get; set; }
        #endregion

        #region "Validation Email"

        /// <summary>
        /// Used to force the textbox to have no spaces.
        /// </summary>
        [Bindable(true)]
        [DefaultValue(false)]
        [Category("Appearance")]
        public bool RequiresNoSpaces { get; set; }

        /// <summary>
        /// Asserts that this textbox must NOT have an at sign in it.
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(false)]
        public bool RequiresNotEmail { get; set; }

        /// <summary>
        /// This asserts that this textbox MUST have a valid email address. Since this also forces the "RequiresValue" check, you must use RequiresValue: false
        /// if you wish to allow the text to be emptpy.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        [Bindable(true)]
        public bool RequiresEmail { get; set; }

        /// <summary>
        /// This asserts that this textbox MUST have a valid email address with only a single address. Since this also forces the "RequiresValue" check, you must use RequiresValue: false
        /// if you wish to allow the text to be emptpy.
        /// </summary>
        [Bindable(true)]
        [DefaultValue(false)]
        [Category("Appearance")]
        public bool RequiresSingleEmail { get; set; }
        #endregion

        #region "Conditional Required property"

        /// <summary>
        /// Used to force a required value only if the named CheckBoxSetting next to this control is checked.
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public string RequiredIfChecked { get; set; }

        #endregion
        
        #region Standard web properties

        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue(AutoCompleteType.None)]
        public AutoCompleteType AutoCompleteType
        {
            get { return TextBox.AutoCompleteType; }
            set { TextBox.AutoCompleteType = value; }
        }
        #endregion

        /// <summary>
        /// Child controls are built here rather than in their declarations so the password subclass
        /// can set the text mode in its own constructor.
        /// </summary>
        public ValidatedTextBox()
        {
            this.TextBox = new TextBox();
            this.LabelForReadOnlyMode = new Label();
            this.TextBox.Columns = 14;
        }
        
        /// <summary>
        /// The "text" CSS class is set on every text box; child IDs take this control's ID plus
        /// "_text" and "_readonly".
        /// </summary>
        protected override void CreateControls(){
            base.CreateControls();
            
            TextBox.ID = this.ID + "_text";
            TextBox.CssClass = "text";
            Controls.Add(TextBox);

            LabelForReadOnlyMode.ID = this.ID + "_readonly";
            Controls.Add(LabelForReadOnlyMode);
        } 


        /// <summary>
        /// We override the getIDForFocus since we are such a one off without going to settingsControl directly
        /// </summary>
        public override string GetClientIDForFocus()
        {
            return TextBox.ClientID;
        }

        public override void Focus()
        {
            DoFocus(TextBox);
        }

        /// <summary>
        /// Order matters only for cost: character rules run before the required check, so a blank
        /// value with a character rule still reaches the required test.
        /// </summary>
        public override bool Validate(string validationGroup)
        {
            if (ReadOnly || !IsInValidationGroup(validationGroup) || !Visible)
                return true;
            else
            {
                #region Validating specific chars
                if (RequiresAlphaNumeric && TextBox.Text.Any(p => !AlphaNumericChars.Contains(char.ToLowerInvariant(p))))
                    return false;
                if (RequiresAlphaNumericDnsOk && TextBox.Text.Any(p => !AlphaNumericCharsDnsOk.Contains(char.ToLowerInvariant(p))))
                    return false;
                if (RequiresNoInvalidChars && TextBox.Text.IndexOfAny(InvalidChars) != -1)
                    return false;
                if (RequiresNoSpaces && TextBox.Text.IndexOf(' ') != -1)
                    return false;
                if (RequiresNoInvalidCharsOrBackslash && TextBox.Text.IndexOfAny(InvalidCharsPlusBackslash) != -1)
                    return false;
                #endregion

                // Trim means a value of only spaces counts as empty here, while the later length
                // and conditional checks use the untrimmed text.
                if (RequiresValue && TextBox.Text.Trim().IsNullOrEmpty()) //If this is an empty check, no need to check anymore
                    return false;

                // Email rules are applied to any non-empty value; with RequiresValue off an empty
                // value is allowed.
                if (RequiresEmail && !TextBox.Text.IsNullOrEmpty() && !EmailParser.IsValidEmail(TextBox.Text))
                    return false;
                if (RequiresSingleEmail && !TextBox.Text.IsNullOrEmpty() && !EmailParser.IsValidSingleEmail(TextBox.Text))
                    return false;
                if (RequiresNotEmail && TextBox.Text.Contains("@"))
                    return false;

                #region Checking conditional required value
                if (RequiredIfChecked.HasValue())
                {
                    // The checkbox is looked up among this control's siblings only; if it is
                    // missing or not a CheckBoxSetting the rule is silently skipped.
                    CheckBoxSetting chk = this.Parent.FindControl(RequiredIfChecked) as CheckBoxSetting;

                    // Unlike RequiresValue, this uses the untrimmed text, so a value of spaces
                    // passes when the box is checked.
                    if (chk != null && chk.Checked && TextBox.Text.IsNullOrEmpty())
                        return false;
                }
                #endregion

                // A MaxLength of 0 means no limit; e.g. MaxLength 5 rejects "abcdef" (6 chars).
                if (MaxLength != 0 && TextBox.Text.Length > MaxLength)
                    return false;

                // A MinLength of 0 means no minimum; e.g. MinLength 3 rejects "ab" but an empty
                // value also fails unless MinLength is 0.
                if (MinLength != 0 && TextBox.Text.Length < MinLength)
                    return false;
            }
            return true;
        }

        protected override void Render(HtmlTextWriter output)
        {   
            TextBox.Visible = !ReadOnly;
            LabelForReadOnlyMode.Visible = ReadOnly;

            base.Render(output);
        }
        
        /// <summary>
        /// Optional fields get "vmOptional" first; the password subclass removes it by that name,
        /// so the name must stay as is.
        /// </summary>
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            if (!RequiresValue)
                settings.VMs.Add("vmOptional");
            
            settings.vcID = TextBox.ClientID;
            if (RequiresValue)
                settings.VMs.Add("vmNotBlank");
            if (RequiresAlphaNumeric)
                settings.VMs.Add("vmAlphaNumeric");
            if (RequiresAlphaNumericDnsOk)
                settings.VMs.Add("vmAlphaNumericDnsOk");
            if (MinLength != 0)
            {
                settings.VMs.Add("vmMinLength");
                // The minimum is passed as a parameter keyed by the module name so the browser
                // rule can read it.
                settings.VPs["vmMinLength"] = MinLength;
            }
            if (RequiresNotEmail)
                settings.VMs.Add("vmNotEmail");
            if (RequiresEmail)
                settings.VMs.Add("vmEmail");
            if (RequiresSingleEmail)
                settings.VMs.Add("vmSingleEmail");
            if (RequiresNoInvalidChars)
                settings.VMs.Add("vmNoInvalidChars");
            if (RequiresNoInvalidCharsOrBackslash)
                settings.VMs.Add("vmNoInvalidCharsOrBackslash");
            if (RequiresNoSpaces)
                settings.VMs.Add("vmNoSpaces");

            #region RequiresIfChecked processing
            if (RequiredIfChecked.HasValue())
            {
                // We are assuming that the check box is inside of a settingcontrol
                CheckBoxSetting chk = this.Parent.FindControl(RequiredIfChecked) as CheckBoxSetting;

                if (chk != null)
                {
                    settings.VMs.Add("vmRequiredIfChecked");
                    // The checkbox's client ID is sent so the browser rule can read its state;
                    // this needs the checkbox to be a sibling, as on the server.
                    settings.VPs["vmRequiredCheckbox"] = chk.CheckBox.ClientID;
                }
            }
            #endregion
            // Always sent, even when false, so browser rules can tell whether the field is
            // required.
            settings.VPs["vmRequired"] = RequiresValue;
        }
    }
}

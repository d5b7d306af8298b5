using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Setting with one text box; in read-only mode its text shows in a label instead.
    /// </summary>
    [ToolboxData("<{0}:TextSetting runat=\"server\" />")]
    public class TextSetting : BaseSetting
    {
        public TextBox TextBox { get; private set; }

        public Label LabelForReadOnlyMode { get; private set; }

        public TextSetting()
        {
            TextBox = new TextBox();
            LabelForReadOnlyMode = new Label();
        }

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public string Text
        {
            get { return TextBox.Text; }
            set { TextBox.Text = value; }
        }

        [Bindable(true), Category("Appearance"), DefaultValue(0)]
        public int Columns
        {
            get { return TextBox.Columns; }
            set { TextBox.Columns = value; }
        }

        [Bindable(true), Category("Behavior"), DefaultValue(false)]
        public bool RequiresValue { get; set; }

        /// <summary>
        /// Texts shown after the text box, such as a unit.
        /// </summary>
        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public string RightLabelResourceID { get; set; }

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public string RightLabelResourceID2 { get; set; }

        protected override void CreateControls()
        {
            base.CreateControls();

            TextBox.ID = ID + "_SettingText";
            TextBox.CssClass = "text";
            colSetting.Controls.Add(TextBox);
            if (RightLabelResourceID.HasValue())
                colSetting.Controls.Add(new LiteralControl(" " + GlobalString(RightLabelResourceID)));
            if (RightLabelResourceID2.HasValue())
                colSetting.Controls.Add(new LiteralControl(" " + GlobalString(RightLabelResourceID2)));

            LabelForReadOnlyMode.ID = ID + "_ReadOnlyLabel";
            colSetting.Controls.Add(LabelForReadOnlyMode);
        }

        public override void Focus()
        {
            base.Focus();
            TextBox.Focus();
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;
            if (RequiresValue && !TextBox.Text.HasValueTrimmed())
            {
                reason = string.Format(GlobalString("@Validation_NotBlank"), LabelResourceID.HasValue() ? GlobalString(LabelResourceID) : LabelText);
                return false;
            }
            return true;
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            settings.vcID = TextBox.ClientID;
            if (RequiresValue)
                settings.VMs.Add("vmNotBlank");
        }

        /// <summary>
        /// The text the read-only label shows.
        /// </summary>
        protected virtual string ReadOnlyText
        {
            get { return TextBox.Text; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            TextBox.Visible = !ReadOnly;
            LabelForReadOnlyMode.Visible = ReadOnly;
            if (ReadOnly)
                LabelForReadOnlyMode.Text = HttpUtility.HtmlEncode(ReadOnlyText);
            base.Render(writer);
        }
    }
}

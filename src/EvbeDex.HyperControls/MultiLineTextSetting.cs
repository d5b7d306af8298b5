/*
 * Setting that shows a multi-line text box under its label, inside one cell that spans both
 * columns, in place of a separate label column. The constructor switches the box to multi-line
 * with 12 rows and 50 columns and turns the label column off. CreateControls builds that cell
 * without calling the base version, and OnPreRender then sets the cell's CSS class from
 * ShortLabelColumn.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Creates a MultiLineTextSetting which inherits from <see cref="TextSetting">Text Setting</see>.
    /// </summary>
    public class MultiLineTextSetting : TextSetting
    {
        bool _disableBrowserSpellCheck = false;

        [Bindable(true), Category("Appearance"), DefaultValue(12)]
        public int Rows
        {
            get { return TextBox.Rows; }
            set { TextBox.Rows = value; }
        }

        [Category("Appearance"), Bindable(true), DefaultValue(false)]
        public bool DisableBrowserSpellCheck
        {
            get { return _disableBrowserSpellCheck; }
            set
            {
                _disableBrowserSpellCheck = value;
                // True writes spellcheck="false" onto the text box. False removes the attribute,
                // which leaves the browser's default behaviour.
                if (_disableBrowserSpellCheck)
                    TextBox.Attributes["spellcheck"] = "false";
                else
                    TextBox.Attributes.Remove("spellcheck");
            }
        }

        public MultiLineTextSetting()
            : base()
        {
            Columns = 50;
            TextBox.Rows = 12;
            TextBox.TextMode = TextBoxMode.MultiLine;
            ShowLabelColumn = false;
        }

        protected override void CreateControls()
        {
            this.colSetting.ID = this.ID + "_Setting";
            // Spans two columns because the constructor turns the label column off, so the label
            // is drawn inside this cell.
            this.colSetting.ColumnSpan = 2;
            if (this.LabelResourceID.HasValue())
                this.colSetting.Controls.Add(new LiteralControl("<span class='Label'>" + GlobalString(this.LabelResourceID)));
            else
                this.colSetting.Controls.Add(new LiteralControl("<span class='Label'>" + LabelText));
            if (RightLabelResourceID.HasValue())
                this.colSetting.Controls.Add(new LiteralControl(" " + GlobalString(RightLabelResourceID)));
            if (RightLabelResourceID2.HasValue())
                this.colSetting.Controls.Add(new LiteralControl(" " + GlobalString(RightLabelResourceID2)));
            colSetting.Controls.Add(new LiteralControl("<br /></span>"));
            
            TextBox.ID = this.ID + "_SettingText";
            TextBox.CssClass = "text";
            TextBox.Width = this.Width;
            this.colSetting.Controls.Add(TextBox);

            LabelForReadOnlyMode.ID = this.ID + "_ReadOnlyLabel";
            this.colSetting.Controls.Add(LabelForReadOnlyMode);

            // The cell is added to the control only after it is fully filled, since the base
            // CreateControls is not called.
            this.Controls.Add(this.colSetting);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs after base.OnPreRender, so this class replaces any class set there.
            this.colSetting.CssClass = this.ShortLabelColumn ? "Setting" : "Indent Setting NoLabelColumn";
        }

        public override void Focus()
        {
            TextBox.Focus();
        }
    }
}

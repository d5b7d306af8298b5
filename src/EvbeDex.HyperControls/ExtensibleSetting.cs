/*
 * Builds a setting whose label cell is created here, while the setting cell is left for content
 * the page supplies. During init, each existing child cell gets the Setting class first. The
 * optional label cell is inserted at the front afterwards, so it does not receive that class.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Setting with a label column whose setting column is left for custom content.
    /// </summary>
    public class ExtensibleSetting : BaseSetting
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Each child must be a TableCell, since the foreach casts every control and throws
            // otherwise.
            foreach (TableCell c in Controls)
                c.CssClass += " Setting";

            CreateControls();
            this._initialized = true;
        }

        protected override void CreateControls()
        {
            if (!ShowLabelColumn)
                return;

            colLabel.ID = ID + "_Label";
            colLabel.CssClass = DontApplyFixed ? "Indent" : "Indent Fixed";
            // Zero leaves the width unset; 150 gives a 150-pixel label cell.
            if (FixedLabelWidth != 0)
                colLabel.Width = Unit.Pixel(FixedLabelWidth);
            // The resource string takes precedence over LabelText. With neither set, the cell
            // keeps any Text assigned through the property below.
            if (LabelResourceID.HasValue())
                colLabel.Text = GlobalString(LabelResourceID);
            else if(LabelText.HasValue())
                colLabel.Text = LabelText;
            Controls.AddAt(0, colLabel);
        }


        /// <summary>
        /// Text content in this setting.
        /// </summary>
        public string Text
        {
            get { return colLabel.Text; }
            set { colLabel.Text = value; }
        }


        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(false)]
        public bool DontApplyFixed { get; set; }

        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(0)]
        public int FixedLabelWidth { get; set; }


        /// <summary>
        /// This setting creates no input control of its own, so there is nothing to focus.
        /// </summary>
        public override void Focus() { }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!ShowLabelColumn)
                colLabel.Visible = ShowLabelColumn;
            base.Render(writer);
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;
            return true;
        }
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            // Do nothing
        }
    }
}

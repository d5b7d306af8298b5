using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A heading row between settings: one cell across both columns with the label text.
    /// </summary>
    [ToolboxData("<{0}:SettingsHeader runat=\"server\" />")]
    public class SettingsHeader : BaseSetting
    {
        public enum Modes
        {
            Header,
            Subheader
        }

        public Modes Mode { get; set; }

        /// <summary>
        /// The heading text; a set LabelResourceID wins over it.
        /// </summary>
        public string Text
        {
            get { return LabelText; }
            set { LabelText = value; }
        }

        protected override void CreateControls()
        {
            colSetting.ID = ID + "_Setting";
            Controls.Add(colSetting);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            colSetting.CssClass = Mode == Modes.Subheader ? "SettingsSubheader" : "SettingsHeader";
            colSetting.Text = LabelResourceID.HasValue() ? GlobalString(LabelResourceID) : LabelText;
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
        }
    }
}

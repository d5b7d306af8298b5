using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Text setting with the label above the text box
    /// </summary>
    public class VerticalTextSetting: TextSetting
    {
        /// <summary>
        /// This setting's label
        /// </summary>
        public Label Label { get; set; }

        /// <summary>
        /// Creates the setting and its label
        /// </summary>
        public VerticalTextSetting()
        {
            Label = new Label();
        }

        /// <summary>
        /// Determines whether or not the Label column for this setting is displayed on render
        /// </summary>
        public override bool ShowLabelColumn { get { return false; } }

        /// <summary>
        /// Create controls override for the VerticalTextSetting
        /// </summary>
        protected override void CreateControls()
        {
            base.CreateControls();
            var cWrapper = new HtmlGenericControl("div");
            var dLabelWrapper = new HtmlGenericControl("div");
            // Child IDs derive from this setting's ID: an ID of "Port" gives "Port_SettingLabel"
            // here and "Port_SettingText" for the text box below.
            Label.ID = this.ID + "_SettingLabel";
            Label.Text = GlobalString(LabelResourceID);
            Label.AssociatedControlID = TextBox.ID;
            dLabelWrapper.Controls.Add(Label);
            TextBox.ID = this.ID + "_SettingText";
            TextBox.CssClass = "text";
            // The box stretches to the full width of the setting column.
            TextBox.Style.Add("width", "100%");
            cWrapper.Controls.Add(TextBox);
            // The label's div is added before the text box's div, so the caption renders stacked
            // above the box. Swapping these two lines would put the caption below it.
            colSetting.Controls.Add(dLabelWrapper);
            colSetting.Controls.Add(cWrapper);
        }
    }
}

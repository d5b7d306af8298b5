using System.Web.UI;

namespace EvbeDex.Web.WebControls
{
    /// <summary>
    /// The colour setting of <see cref="EvbeDex.HyperControls.ColorPickerSetting"/>, read and set
    /// as an HTML colour ("#3366cc"), with the colour the picker offers to go back to.
    /// </summary>
    public class ColorPickerSetting : EvbeDex.HyperControls.ColorPickerSetting
    {
        public string Color
        {
            get { return TextBox.Text; }
            set { TextBox.Text = value; }
        }

        /// <summary>
        /// The default colour, handed to the picker's script; an empty box reads it.
        /// </summary>
        public string DefaultColorValue { get; set; }

        protected override void Render(HtmlTextWriter output)
        {
            if (!string.IsNullOrEmpty(DefaultColorValue))
                TextBox.Attributes["data-default"] = DefaultColorValue;
            base.Render(output);
        }
    }
}

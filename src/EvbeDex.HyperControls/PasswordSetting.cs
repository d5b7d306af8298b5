using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Text setting with a password input. The value set by the page is written into the input,
    /// so a form posted back unchanged keeps the password; read-only shows a mask.
    /// </summary>
    [ToolboxData("<{0}:PasswordSetting runat=\"server\" />")]
    public class PasswordSetting : TextSetting
    {
        public PasswordSetting()
        {
            TextBox.TextMode = TextBoxMode.Password;
        }

        protected override string ReadOnlyText
        {
            get { return TextBox.Text.HasValue() ? "********" : string.Empty; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            TextBox.Attributes["value"] = TextBox.Text;
            base.Render(writer);
        }
    }
}

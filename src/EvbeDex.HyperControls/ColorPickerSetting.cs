/*
 * Shows a short text box for an HTML color value, followed by preview and picker divs, and
 * registers a startup script that attaches a jQuery colorPicker to the setting's element. On the
 * client the value is checked as a hex color and as required. On the server an empty box is the
 * only value rejected.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Contains a text box that allows user to pick any HTML compatible RGB value.
    /// </summary>
    public class ColorPickerSetting : BaseSetting
    {
        public TextBox TextBox { get; private set; }
        public ColorPickerSetting()
        {
            TextBox = new TextBox();
        }

        protected override void CreateControls()
        {
            base.CreateControls();

            // IDs are built from the setting's ID, so a setting with ID "Color" gets a text box
            // named "Color_SettingText".
            TextBox.ID = ID + "_SettingText";
            TextBox.CssClass = "text";
            TextBox.Columns = 8;
            colSetting.Controls.Add(new LiteralControl("<div class='ColorPickerText'>"));
            colSetting.Controls.Add(TextBox);
            // This literal closes the ColorPickerText div opened above, after the preview div, so
            // the text box and its preview sit in one wrapper.
            colSetting.Controls.Add(new LiteralControl("<div class='ColorPickerPreview'></div></div><div class='ColorPickerGrey'></div><div class='ColorPicker'></div>"));
        }
        public override void Focus()
        {
            TextBox.Focus();
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;

            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;

            if (TextBox.Text.IsNullOrEmpty())
                return false;

            return true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The script key includes ID so each picker registers its own script, and the doubled
            // braces format to an empty options object: $('#...').colorPicker({});.
            ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), ID + "_startup",
                                string.Format("$('#{0}').colorPicker({{}});", ClientID), true);

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter output)
        {
            base.Render(output);
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            settings.vcID = TextBox.ClientID;
            settings.VMs.Add("vmIsHexColor");
            settings.VPs["vmRequired"] = true;
        }
    }
}

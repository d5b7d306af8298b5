/*
 * Two-box form of the IP setting for entering an address range, with TextBox2 placed after the
 * base text box behind a " - " separator. The client side adds vmIP and vmIPRange and passes the
 * second box's client ID to vmIPRange. On the server, Validate runs the base checks and then tests
 * each box on its own with the four-part IPv4 test. HasIP is true only when both boxes hold an
 * address.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    public class IPSettingRange : TextSetting
    {
        /// <summary>
        /// Created with the control, so Text2 and Columns can be set before CreateControls assigns
        /// its ID and CSS class.
        /// </summary>
        public TextBox TextBox2 = new TextBox();

        public IPSettingRange()
        {
            Columns = 15;
            TextBox2.Columns = 15;
        }

        [Category("Appearance"), DefaultValue(""), Bindable(true)]
        public string Text2
        {
            get
            {
                return TextBox2.Text;
            }
            set
            {
                TextBox2.Text = value;
            }
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
            settings.VMs.Add("vmIP");
            settings.VMs.Add("vmIPRange");
            // The second box's ClientID is the vmIPRange parameter, so the client module can reach
            // that box.
            settings.VPs["vmIPRange"] = TextBox2.ClientID;
        }

        protected override void CreateControls()
        {
            base.CreateControls();
            // Throws away whatever the base put in the setting column and rebuilds it as first
            // box, separator, second box, then the optional right-hand labels.
            colSetting.Controls.Clear();
            colSetting.Controls.Add(TextBox);
            colSetting.Controls.Add(new LiteralControl(" - "));
            TextBox2.ID = ID + "_SettingText2";
            TextBox2.CssClass = "text";
            colSetting.Controls.Add(TextBox2);
            if (RightLabelResourceID.HasValue())
                colSetting.Controls.Add(new LiteralControl(" " + GlobalString(RightLabelResourceID)));
            if (!RightLabelResourceID2.HasValue())
                return;
            colSetting.Controls.Add(new LiteralControl(" " + GlobalString(RightLabelResourceID2)));
        }

        public bool HasIP()
        {
            System.Net.IPAddress address;
            if (TextBox.Text.Split('.').Length != 4 || !System.Net.IPAddress.TryParse(TextBox.Text, out address))
                return false;
            if (TextBox2.Text.Split('.').Length != 4 || !System.Net.IPAddress.TryParse(TextBox2.Text, out address))
                return false;
            return true;
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;
            if (!base.Validate(validationGroup, out reason))
                return false;
            System.Net.IPAddress address;
            if (RequiresValue || !TextBox.Text.IsNullOrEmpty())
            {
                if (TextBox.Text.Split('.').Length != 4 || !System.Net.IPAddress.TryParse(TextBox.Text, out address))
                {
                    reason = string.Format(GlobalString("@Validation_IP"), GlobalString(LabelResourceID));
                    return false;
                }
            }
            // Each box is checked independently. When no value is required, an empty box passes
            // even if the other one holds an address, and a failure in either box gives the same
            // IP message keyed on LabelResourceID.
            if (RequiresValue || !TextBox2.Text.IsNullOrEmpty())
            {
                if (TextBox2.Text.Split('.').Length != 4 || !System.Net.IPAddress.TryParse(TextBox2.Text, out address))
                {
                    reason = string.Format(GlobalString("@Validation_IP"), GlobalString(LabelResourceID));
                    return false;
                }
            }
            return true;
        }
    }
}

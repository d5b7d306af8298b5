/*
 * Text setting that accepts only a four-part dotted IPv4 address. The client side adds the vmIP
 * module to the base modules, and Validate runs the same address test on the server once the base
 * checks pass. HasIP applies that test with no visibility, group or required-value gates.
 */
using System;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Creates an IPSetting which inherits from <see cref="TextSetting">Text Setting</see>.
    /// </summary>
    public class IPSetting : TextSetting
    {
        public IPSetting()
        {
            Columns = 15;
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
            settings.VMs.Add("vmIP");
        }

        public bool HasIP()
        {
            System.Net.IPAddress address;
            // TryParse alone also accepts short forms such as "10.1" and IPv6 text such as "::1".
            // Requiring exactly four dot-separated parts rejects both, since they split into 2
            // parts and 1 part.
            if (TextBox.Text.Split('.').Length != 4 || !System.Net.IPAddress.TryParse(TextBox.Text, out address))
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
            // An empty box is tested only when a value is required, and then "" splits into a
            // single part and fails with the IP message.
            if (RequiresValue || !TextBox.Text.IsNullOrEmpty())
            {
                System.Net.IPAddress address;
                if (TextBox.Text.Split('.').Length != 4 || !System.Net.IPAddress.TryParse(TextBox.Text, out address))
                {
                    reason = string.Format(GlobalString("@Validation_IP"), GlobalString(LabelResourceID));
                    return false;
                }
            }
            return true;
        }
    }
}

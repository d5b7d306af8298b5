using EvbeDex.HyperControls;

namespace EvbeDex.Web.Forms
{
    /// <summary>
    /// A text setting for an address that may be one IPv4 address or another form (a range, a
    /// CIDR block); HasIP tells whether it is one address.
    /// </summary>
    public class IPSettingMulti : TextSetting
    {
        public IPSettingMulti()
        {
            Columns = 30;
        }

        public bool HasIP()
        {
            System.Net.IPAddress address;
            return TextBox.Text.Trim().Split('.').Length == 4 && System.Net.IPAddress.TryParse(TextBox.Text.Trim(), out address);
        }
    }
}

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// A button bar button shown as an icon (its class names the icon), with an optional text.
    /// </summary>
    public class ButtonBarImageIcon : ButtonBarIcon
    {
        public ButtonBarImageIcon()
        {
            Text = string.Empty;
        }
    }
}

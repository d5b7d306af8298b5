namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The Edit button of a button bar.
    /// </summary>
    public class ButtonBarEditIcon : ButtonBarIcon
    {
        public ButtonBarEditIcon()
        {
            ResourceIDGlobal = "@Edit";
            CssClass = "edit";
        }
    }
}

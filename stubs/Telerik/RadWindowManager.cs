using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Holds the page's popup windows (its child controls).
    /// </summary>
    public class RadWindowManager : RadWebControl
    {
        public RadWindowManager() : base(HtmlTextWriterTag.Div) { }
    }
}

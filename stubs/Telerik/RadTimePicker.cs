// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A time picker: the text box shows the short time only and only the time popup button is shown.
    /// </summary>
    public class RadTimePicker : RadDateTimePicker
    {
        protected override string DefaultFormat
        {
            get { return "t"; }
        }

        protected override void RenderPopupButtons(HtmlTextWriter writer)
        {
            TimePopupButton.RenderControl(writer);
        }
    }
}

// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// The popup button of a picker (calendar or time list); renders as a link carrying the CSS class and
    /// the attributes given to it (e.g. its onclick).
    /// </summary>
    public class DatePickerPopupButton : RadWebControl
    {
        public DatePickerPopupButton() : base(HtmlTextWriterTag.A) { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
            base.AddAttributesToRender(writer);
        }
    }
}

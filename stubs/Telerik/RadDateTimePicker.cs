// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;
using Telerik.Web.UI.Calendar;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A date and time picker: the date picker's text box in the culture's general (date and short time)
    /// format, with a calendar and a time popup button.
    /// </summary>
    public class RadDateTimePicker : RadDatePicker
    {
        public RadDateTimePicker()
        {
            TimeView = new RadTimeView();
            TimePopupButton = new DatePickerPopupButton();
        }

        public RadTimeView TimeView { get; private set; }
        public DatePickerPopupButton TimePopupButton { get; private set; }
        public AutoPostBackControl AutoPostBackControl { get; set; }

        protected override string DefaultFormat
        {
            get { return "g"; }
        }

        protected override void RenderPopupButtons(HtmlTextWriter writer)
        {
            DatePopupButton.RenderControl(writer);
            TimePopupButton.RenderControl(writer);
        }
    }
}

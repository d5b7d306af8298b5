// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A date picker: a text box holding the date in the culture's format, with its popup button. The posted
    /// text is parsed back into SelectedDate (empty text clears it, unparsable text leaves it), not before MinDate.
    /// </summary>
    public class RadDatePicker : RadWebControl, IPostBackDataHandler
    {
        public RadDatePicker() : base(HtmlTextWriterTag.Span)
        {
            Calendar = new RadCalendar();
            DateInput = new DateInput();
            DatePopupButton = new DatePickerPopupButton();
        }

        public RadCalendar Calendar { get; private set; }
        public DateInput DateInput { get; private set; }
        public DatePickerPopupButton DatePopupButton { get; private set; }
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        public bool EnableShadows { get; set; }
        public bool AutoPostBack { get; set; }
        public DateTime MinDate { get; set; } = new DateTime(1980, 1, 1);

        public DateTime? SelectedDate
        {
            get { return (DateTime?)ViewState["SelectedDate"]; }
            set { ViewState["SelectedDate"] = value; }
        }

        /// <summary>The .NET format the text box shows: short date here, date and time or time in the subclasses.</summary>
        protected virtual string DefaultFormat
        {
            get { return "d"; }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string text = postCollection[UniqueID];
            if (text == null)
                return false;
            DateTime? old = SelectedDate;
            DateTime parsed;
            if (text.Trim().Length == 0)
                SelectedDate = null;
            else if (DateTime.TryParse(text, Culture, DateTimeStyles.None, out parsed))
                SelectedDate = parsed < MinDate ? MinDate : parsed;
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_dateInput");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedDate.HasValue ? SelectedDate.Value.ToString(DefaultFormat, Culture) : string.Empty);
            if (!Enabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (AutoPostBack && Page != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, string.Empty));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            RenderPopupButtons(writer);
        }

        protected virtual void RenderPopupButtons(HtmlTextWriter writer)
        {
            DatePopupButton.RenderControl(writer);
        }
    }
}

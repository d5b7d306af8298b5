using System.Web;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The field's text as a link to LinkFormatString filled with the link field's value.
    /// </summary>
    public class HGLinkColumn : HGDataColumn
    {
        public string LinkField;
        public string LinkFormatString;

        public HGLinkColumn(string DataField, string HeaderText, string LinkField, string LinkFormatString) : base(DataField, HeaderText)
        {
            this.LinkField = LinkField;
            this.LinkFormatString = LinkFormatString;
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            string text = HttpUtility.HtmlEncode(DataBinder.GetPropertyValue(dataItem, DataField, null) ?? string.Empty);
            string link = DataBinder.GetPropertyValue(dataItem, LinkField, null);
            if (string.IsNullOrEmpty(link))
                return text;
            return string.Format("<a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(CleanUrl(string.Format(LinkFormatString, link))), text);
        }
    }
}

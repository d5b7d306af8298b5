using System.Web;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// An image whose address is ImageUrlFormatString filled with the field's value; nothing when
    /// the value is empty. With ImageLinkUrlField the image links to that field's address.
    /// </summary>
    public class HGImageColumn : HGDataColumn
    {
        public string ImageUrlFormatString = "{0}";
        public string ImageLinkUrlField;
        public bool ImageLinkOnMouseDown;
        /// <summary>
        /// The field's value is the image's whole address, the format is not applied.
        /// </summary>
        public bool OverrideImg;
        public string SizeStr;

        public HGImageColumn(string DataField, string ImageUrlFormatString)
        {
            this.DataField = DataField;
            this.ImageUrlFormatString = ImageUrlFormatString;
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            string value = DataBinder.GetPropertyValue(dataItem, DataField, null);
            if (string.IsNullOrEmpty(value))
                return DashOnEmpty ? DashString : string.Empty;
            string src = OverrideImg || string.IsNullOrEmpty(ImageUrlFormatString) ? value : string.Format(ImageUrlFormatString, value);
            string img = string.Format("<img src=\"{0}\" alt=\"\"{1} />", HttpUtility.HtmlAttributeEncode(CleanUrl(src)),
                string.IsNullOrEmpty(SizeStr) ? "" : " style=\"" + HttpUtility.HtmlAttributeEncode(SizeStr) + "\"");
            if (string.IsNullOrEmpty(ImageLinkUrlField))
                return img;
            string link = DataBinder.GetPropertyValue(dataItem, ImageLinkUrlField, null);
            if (string.IsNullOrEmpty(link))
                return img;
            return ImageLinkOnMouseDown
                ? string.Format("<a href=\"#\" onmousedown=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(link), img)
                : string.Format("<a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(CleanUrl(link)), img);
        }
    }
}

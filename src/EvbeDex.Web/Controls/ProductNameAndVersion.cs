using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The product's name and version as the application sets them at its start ("Name 16.3",
    /// with "Beta" for a beta build).
    /// </summary>
    [ToolboxData("<{0}:ProductNameAndVersion runat=server />")]
    public class ProductNameAndVersion : WebControl
    {
        /// <summary>
        /// The product name (a resource ID or the name itself).
        /// </summary>
        public static string ProductNameResourceID = string.Empty;
        public static Version ProductVersion = new Version(1, 0, 0, 0);
        public static bool IsBeta;

        public ProductNameAndVersion() : base(HtmlTextWriterTag.Span)
        {
            CssClass = "ProductNameAndVersion";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string name = ProductNameResourceID.StartsWith("@") ? EvbeDex.Common.ResourceManager.GetGlobalResourceString(ProductNameResourceID) : ProductNameResourceID;
            writer.Write(HttpUtility.HtmlEncode(name + " " + ProductVersion.ToString(3) + (IsBeta ? " Beta" : "")));
        }
    }
}

using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A text box of addresses that the client script completes from the address service
    /// (ServicePath) as the user types; the text posts back as typed.
    /// </summary>
    [ToolboxData("<{0}:HyperComplete runat=server />")]
    public class HyperComplete : TextBox
    {
        public HyperComplete()
        {
            CssClass = "HyperComplete";
        }

        /// <summary>
        /// The address of the completion service method.
        /// </summary>
        public string ServicePath { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("autocomplete", "off");
            if (!string.IsNullOrEmpty(ServicePath))
                writer.AddAttribute("data-service", ResolveUrl(ServicePath));
        }
    }
}

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A tab of a <see cref="HyperTabStrip"/>: its text (Text, else the global resource
    /// ResourceID), and a count shown beside it when above zero.
    /// </summary>
    [ToolboxData("<{0}:HyperTabItem runat=server />")]
    public class HyperTabItem : WebControl
    {
        public HyperTabItem() : base(HtmlTextWriterTag.Li)
        {
        }

        public string Text { get; set; }
        public string ResourceID { get; set; }
        public int Count { get; set; }

        public string DisplayText
        {
            get { return Text ?? (ResourceID != null ? EvbeDex.Common.ResourceManager.GetGlobalResourceString(ResourceID) : string.Empty); }
        }
    }
}

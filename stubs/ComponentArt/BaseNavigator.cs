// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// Base of the navigation controls: their URLs, looks and the id of the MultiPage they drive.
    /// </summary>
    public class BaseNavigator : WebControl
    {
        public BaseNavigator() : base(HtmlTextWriterTag.Div) { }

        public string BaseUrl { get; set; }
        public string ImagesBaseUrl { get; set; }
        public string MultiPageId { get; set; }
        public string DefaultItemLookId { get; set; }
        public ClientTargetLevel ClientTarget { get; set; }
        public ItemLookCollection ItemLooks { get; } = new ItemLookCollection();
        public bool AutoPostBackOnSelect { get; set; }
    }
}

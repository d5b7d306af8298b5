// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// The look of a navigation item: CSS classes for its states, its icons and the padding of its label.
    /// </summary>
    public class ItemLook
    {
        public string LookId { get; set; }
        public string CssClass { get; set; }
        public string HoverCssClass { get; set; }
        public string ActiveCssClass { get; set; }
        public string ImageUrl { get; set; }
        public string LeftIconUrl { get; set; }
        public string RightIconUrl { get; set; }
        public string HoverLeftIconUrl { get; set; }
        public string HoverRightIconUrl { get; set; }
        public Unit LeftIconWidth { get; set; }
        public Unit LeftIconHeight { get; set; }
        public Unit RightIconWidth { get; set; }
        public Unit RightIconHeight { get; set; }
        public Unit LabelPaddingLeft { get; set; }
        public Unit LabelPaddingRight { get; set; }
        public Unit LabelPaddingTop { get; set; }
        public Unit LabelPaddingBottom { get; set; }
    }
}

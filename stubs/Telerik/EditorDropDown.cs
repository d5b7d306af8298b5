// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

namespace Telerik.Web.UI
{
    /// <summary>
    /// A drop-down tool of the editor; picking an item runs the tool's command with the item's value.
    /// </summary>
    public class EditorDropDown : EditorTool
    {
        public EditorDropDown(string name) : base(name) { }

        public EditorDropDownItemCollection Items { get; } = new EditorDropDownItemCollection();
    }
}

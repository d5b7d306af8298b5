// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

namespace Telerik.Web.UI
{
    /// <summary>
    /// How a tree node gets its children when expanded.
    /// </summary>
    public enum TreeNodeExpandMode
    {
        ClientSide,
        ServerSide,
        ServerSideCallBack,
        WebService
    }
}

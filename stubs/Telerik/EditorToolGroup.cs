// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Collections.Generic;

namespace Telerik.Web.UI
{
    /// <summary>
    /// One toolbar of the editor.
    /// </summary>
    public class EditorToolGroup
    {
        public List<EditorTool> Tools { get; } = new List<EditorTool>();
    }
}

// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

namespace Telerik.Web.UI
{
    /// <summary>
    /// A stylesheet loaded into the editor's content area.
    /// </summary>
    public class EditorCssFile
    {
        public EditorCssFile(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

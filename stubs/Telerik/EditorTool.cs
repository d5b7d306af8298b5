// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Collections.Generic;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A toolbar tool of the editor: its command name, caption and client attributes.
    /// </summary>
    public class EditorTool
    {
        public EditorTool() { }

        public EditorTool(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();
    }
}

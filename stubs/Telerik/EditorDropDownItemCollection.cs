// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Collections.Generic;

namespace Telerik.Web.UI
{
    public class EditorDropDownItemCollection : List<EditorDropDownItem>
    {
        public void Add(string name, string value)
        {
            Add(new EditorDropDownItem(name, value));
        }
    }
}

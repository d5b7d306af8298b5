// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;

namespace Telerik.Web.UI
{
    [Serializable]
    public class RadTab : ControlItem
    {
        public RadTab() { }
    }
}

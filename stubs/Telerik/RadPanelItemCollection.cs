// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;
using System.Collections.Generic;

namespace Telerik.Web.UI
{
    [Serializable]
    public class RadPanelItemCollection : List<RadPanelItem>
    {
    }
}

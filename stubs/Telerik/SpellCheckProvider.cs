// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

namespace Telerik.Web.UI
{
    public enum SpellCheckProvider
    {
        TelerikProvider,
        PhoneticProvider,
        EditDistanceProvider
    }
}

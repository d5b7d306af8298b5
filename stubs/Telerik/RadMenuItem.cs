// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;

namespace Telerik.Web.UI
{
    [Serializable]
    public class RadMenuItem : ControlItem
    {
        public RadMenuItem() { }

        public RadMenuItem(string text) : base(text) { }

        public RadMenuItemCollection Items { get; } = new RadMenuItemCollection();

        /// <summary>Whether clicking the item posts the page back (when it has no URL).</summary>
        public bool PostBack { get; set; } = true;
    }
}

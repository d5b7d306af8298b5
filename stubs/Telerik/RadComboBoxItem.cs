// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;

namespace Telerik.Web.UI
{
    [Serializable]
    public class RadComboBoxItem : ControlItem
    {
        public RadComboBoxItem(string text) : base(text, text) { }

        public RadComboBoxItem(string text, string value) : base(text, value) { }
    }
}

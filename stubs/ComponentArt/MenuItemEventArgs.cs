// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System;

namespace ComponentArt.Web.UI
{
    public class MenuItemEventArgs : EventArgs
    {
        public MenuItemEventArgs(MenuItem item)
        {
            Item = item;
        }

        public MenuItem Item { get; private set; }
    }
}

// Stand-in for the CYBERAKT ASPnetMenu control, which cannot be had. Only the members the web interface
// calls; renders plain HTML links.

using System.Collections.Generic;

namespace CYBERAKT.WebControls.Navigation
{
    public class MenuItemCollection : List<MenuItem>
    {
        /// <summary>
        /// Adds a new item at the end and returns it.
        /// </summary>
        public MenuItem Add()
        {
            MenuItem item = new MenuItem();
            Add(item);
            return item;
        }
    }
}

using System;

namespace EvbeDex.Web.WebControls
{
    /// <summary>
    /// The menu item a menu bar's or context menu's click posted back.
    /// </summary>
    public class MenuClickedEventArgs : EventArgs
    {
        public MenuItem ClickedItem { get; private set; }

        public MenuClickedEventArgs(MenuItem clickedItem)
        {
            ClickedItem = clickedItem;
        }
    }
}

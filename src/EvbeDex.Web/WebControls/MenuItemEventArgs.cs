using System;

namespace EvbeDex.Web.WebControls
{
    /// <summary>
    /// A menu item's click with the argument that was posted back with it (a context menu passes the
    /// clicked entry's key).
    /// </summary>
    public class MenuItemEventArgs : EventArgs
    {
        public string argument;
    }
}

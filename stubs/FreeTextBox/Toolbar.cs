// Stand-in for FreeTextBox (FreeTextBoxControls, an HTML editor control), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Collections.Generic;

namespace FreeTextBoxControls
{
    /// <summary>
    /// One row of the editor's toolbar.
    /// </summary>
    public class Toolbar
    {
        public List<ToolbarItem> Items { get; } = new List<ToolbarItem>();
    }
}

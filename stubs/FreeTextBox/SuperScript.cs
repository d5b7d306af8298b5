// Stand-in for FreeTextBox (FreeTextBoxControls, an HTML editor control), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

namespace FreeTextBoxControls
{
    public class SuperScript : ToolbarItem
    {
        public SuperScript() : base("superscript") { }
    }
}

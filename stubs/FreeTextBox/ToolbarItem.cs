// Stand-in for FreeTextBox (FreeTextBoxControls, an HTML editor control), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

namespace FreeTextBoxControls
{
    /// <summary>
    /// A toolbar button, menu or separator; its Name is the editor command it runs.
    /// </summary>
    public abstract class ToolbarItem
    {
        protected ToolbarItem(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}

using System.Web.UI;
using System.Web.UI.Adapters;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// Renders a TextBox (every one: Global's Application_BeginRequest) with a writer of no tab string:
    /// Mono's TextBox writes a text area's text after a line break and the writer's indentation, which
    /// the browser keeps and posts back (the line break alone it drops). An adapter reaches the text
    /// boxes of every page and of an UpdatePanel's partial render, which uses a writer of its own.
    /// </summary>
    public class TextBoxAdapter : ControlAdapter
    {
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(new HtmlTextWriter(writer.InnerWriter, string.Empty));
        }
    }
}

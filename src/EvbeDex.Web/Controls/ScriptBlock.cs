using System.Web.UI;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// A script written in the page's markup: the control's content inside a script element.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    [ToolboxData("<{0}:ScriptBlock runat=server></{0}:ScriptBlock>")]
    public class ScriptBlock : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<script type=\"text/javascript\">");
            RenderChildren(writer);
            writer.Write("</script>");
        }
    }
}

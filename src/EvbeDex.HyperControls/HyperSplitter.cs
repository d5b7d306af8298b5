using System;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Panes (<see cref="HyperPane"/>, split bars between them) side by side (Options.IsHorizontal)
    /// or one above the other; the client script sizes and resizes them from the options.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    [ToolboxData("<{0}:HyperSplitter runat=server></{0}:HyperSplitter>")]
    public class HyperSplitter : Control, INamingContainer
    {
        public HyperSplitter()
        {
            Options = new HyperSplitterOptions();
        }

        public HyperSplitterOptions Options { get; set; }

        public string CssClass { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            // Panes read the direction in their own pre-render, which follows this one.
            Options.Panes.Clear();
            foreach (HyperPane pane in Controls.OfType<HyperPane>())
            {
                pane.isHorizontal = Options.IsHorizontal;
                Options.Panes.Add(pane.Options);
            }
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The panes' sizes are final after their pre-render, so the options go out here.
            ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), ClientID,
                string.Format("$(function() {{ if ($.fn.hyperSplitter) $('#{0}').hyperSplitter({1}); }});\r\n", ClientID, new JavaScriptSerializer().Serialize(Options)), true);
            writer.Write("<div id=\"{0}\" class=\"HyperSplitter {1}{2}\">", ClientID, Options.IsHorizontal ? "horizontal" : "vertical", string.IsNullOrEmpty(CssClass) ? "" : " " + CssClass);
            foreach (Control child in Controls)
            {
                HyperPane pane = child as HyperPane;
                if (pane == null)
                {
                    child.RenderControl(writer);
                    continue;
                }
                string size = Options.IsHorizontal ? (pane.Width > 0 ? "width:" + pane.Width + "px;" : "") : (pane.Height > 0 ? "height:" + pane.Height + "px;" : "");
                writer.Write("<div id=\"{0}\" class=\"{1}\" style=\"{2}\">", pane.ClientID, pane.Options.SplitBar ? "HyperSplitBar" : "HyperPane" + (string.IsNullOrEmpty(pane.CssClass) ? "" : " " + pane.CssClass), size);
                pane.RenderControl(writer);
                writer.Write("</div>");
            }
            writer.Write("</div>");
        }
    }
}

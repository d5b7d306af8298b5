using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A tree of <see cref="HyperTreeViewNode"/>s as nested lists; collapsed nodes' lists are
    /// hidden until the client script opens them.
    /// </summary>
    [ToolboxData("<{0}:HyperTreeView runat=\"server\" />")]
    public class HyperTreeView : WebControl
    {
        public HyperTreeView() : base(HtmlTextWriterTag.Div)
        {
            Nodes = new HyperTreeViewNodeCollection();
            Options = new HyperTreeViewOptions();
        }

        public HyperTreeViewNodeCollection Nodes { get; private set; }

        public HyperTreeViewOptions Options { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), ClientID,
                string.Format("$(function() {{ if ($.fn.hyperTreeView) $('#{0}').hyperTreeView({1}); }});\r\n", ClientID, new JavaScriptSerializer().Serialize(Options)), true);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(CssClass))
                CssClass = "HyperTreeView";
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<ul>");
            foreach (HyperTreeViewNode node in Nodes)
                node.RenderNode(writer, Options.imagePath);
            writer.Write("</ul>");
        }
    }
}

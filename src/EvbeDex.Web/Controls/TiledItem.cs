using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// A tile: a heading, a body and lines of a name and a value (HTML, encoded by the caller).
    /// </summary>
    [ToolboxData("<{0}:TiledItem runat=server />")]
    public class TiledItem : WebControl
    {
        private readonly List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();

        public TiledItem() : base(HtmlTextWriterTag.Div)
        {
            CssClass = "TiledItem";
        }

        public string HeaderText { get; set; }
        public string BodyText { get; set; }

        public void AddSubHeader(string header, string value)
        {
            lines.Add(new KeyValuePair<string, string>(header, value));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(HeaderText))
                writer.Write("<h3 class=\"TileHeader\">{0}</h3>", HeaderText);
            if (!string.IsNullOrEmpty(BodyText))
                writer.Write("<div class=\"TileBody\">{0}</div>", BodyText);
            if (lines.Count > 0)
            {
                writer.Write("<dl class=\"TileLines\">");
                foreach (KeyValuePair<string, string> line in lines)
                    writer.Write("<dt>{0}</dt><dd>{1}</dd>", line.Key, line.Value);
                writer.Write("</dl>");
            }
            base.RenderContents(writer);
        }
    }
}

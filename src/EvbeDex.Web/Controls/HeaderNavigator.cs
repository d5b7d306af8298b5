using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The navigation trail over a page's content: its links (text and address) separated by
    /// "&gt;", the last one as plain text.
    /// </summary>
    public class HeaderNavigator : Control
    {
        public List<KeyValuePair<string, string>> Links = new List<KeyValuePair<string, string>>();

        public virtual string CreateNavigator()
        {
            StringBuilder html = new StringBuilder();
            for (int i = 0; i < Links.Count; i++)
            {
                if (i > 0)
                    html.Append(" &gt; ");
                if (i < Links.Count - 1 && !string.IsNullOrEmpty(Links[i].Value))
                    html.AppendFormat("<a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(Links[i].Value), HttpUtility.HtmlEncode(Links[i].Key));
                else
                    html.Append(HttpUtility.HtmlEncode(Links[i].Key));
            }
            return html.Length == 0 ? string.Empty : "<div class=\"HeaderNavigator\">" + html + "</div>";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(CreateNavigator());
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A row of <see cref="HyperTabItem"/>s over a <see cref="HyperMultiPage"/> (MultiPageID): a
    /// click on an enabled tab shows the page view of the same index, hides the others, calls
    /// Options.TabChanged and keeps the index in a hidden field, so SelectedIndex is the tab shown
    /// when the form was posted.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    [ToolboxData("<{0}:HyperTabStrip runat=server></{0}:HyperTabStrip>")]
    public class HyperTabStrip : WebControl, IPostBackDataHandler
    {
        public HyperTabStrip() : base(HtmlTextWriterTag.Div)
        {
            Options = new HyperTabStripOptions();
        }

        public HyperTabStripOptions Options { get; set; }

        /// <summary>
        /// The ID of the multi-page whose views the tabs show.
        /// </summary>
        public string MultiPageID { get; set; }

        public List<HyperTabItem> Tabs
        {
            get { return Controls.OfType<HyperTabItem>().ToList(); }
        }

        public int SelectedIndex
        {
            get { return (int)(ViewState["SelectedIndex"] ?? 0); }
            set { ViewState["SelectedIndex"] = value; }
        }

        /// <summary>
        /// The ClientID of the selected tab ("" when there is none).
        /// </summary>
        public string SelectedTabID
        {
            get
            {
                List<HyperTabItem> tabs = Tabs;
                return SelectedIndex >= 0 && SelectedIndex < tabs.Count ? tabs[SelectedIndex].ClientID : "";
            }
        }

        /// <summary>
        /// The multi-page beside the strip, else the page's one of that ID (a master's tabs and
        /// pages sit in different placeholders, TPH and MPH).
        /// </summary>
        internal HyperMultiPage MultiPage
        {
            get { return string.IsNullOrEmpty(MultiPageID) || NamingContainer == null ? null : (NamingContainer.FindControl(MultiPageID) ?? FindMultiPage(Page, MultiPageID)) as HyperMultiPage; }
        }

        private static Control FindMultiPage(Control parent, string id)
        {
            if (parent == null)
                return null;
            foreach (Control control in parent.Controls)
            {
                Control found = control is HyperMultiPage && control.ID == id ? control : FindMultiPage(control, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            int index;
            if (Int32.TryParse(postCollection[UniqueID + "$selected"], out index) && index != SelectedIndex)
            {
                SelectedIndex = index;
                return true;
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(CssClass))
                CssClass = "HyperTabStrip";
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            HyperMultiPage multiPage = MultiPage;
            string views = multiPage == null ? "[]"
                : "[" + string.Join(",", multiPage.PageViews.Select(v => "'" + v.ClientID + "'")) + "]";
            writer.Write("<input type=\"hidden\" name=\"{0}$selected\" value=\"{1}\" />", UniqueID, SelectedIndex);
            writer.Write("<ul class=\"tabs\">");
            List<HyperTabItem> tabs = Tabs;
            for (int i = 0; i < tabs.Count; i++)
            {
                HyperTabItem tab = tabs[i];
                if (!tab.Visible)
                    continue;
                string css = "tab" + (i == SelectedIndex ? " selected" : "") + (tab.Enabled ? "" : " disabled") + (string.IsNullOrEmpty(tab.CssClass) ? "" : " " + tab.CssClass);
                string script = !tab.Enabled ? "return false;"
                    : "var s=this.closest('.HyperTabStrip');s.querySelector('input[type=hidden]').value=" + i + ";"
                    + "s.querySelectorAll('li.tab').forEach(function(t){t.classList.remove('selected');});this.parentNode.classList.add('selected');"
                    + views + ".forEach(function(id,n){var v=document.getElementById(id);if(v)v.style.display=n==" + i + "?'':'none';});"
                    + (string.IsNullOrEmpty(Options.TabChanged) ? "" : "if(window." + Options.TabChanged + ")" + Options.TabChanged + "(" + i + ");")
                    + "return false;";
                writer.Write("<li id=\"{0}\" class=\"{1}\"><a href=\"#\" onclick=\"{2}\">{3}{4}</a></li>", tab.ClientID, css,
                    HttpUtility.HtmlAttributeEncode(script), tab.DisplayText, tab.Count > 0 ? " <span class=\"count\">" + tab.Count + "</span>" : "");
            }
            writer.Write("</ul>");
        }
    }
}

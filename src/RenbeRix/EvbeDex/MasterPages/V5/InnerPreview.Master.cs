/*
 * Master page for preview panes. Content pages fill the public fields (primary text, secondary
 * lines, labeled pairs, optional leading HTML and photo URL) before prerender. OnPreRender then
 * assembles them into one HTML block inside the Header control. The header is hidden when there is
 * nothing to show, and the title and button row are toggled from the query string and the
 * placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using EvbeDex.Web;
using RenbeRix;

namespace EvbeDex.MasterPages.V5
{
    public partial class InnerPreview : RenbeRix.HelperClasses.CustomMasterPage
    {

        /// <summary>
        /// This defaults to false, so the page title stays hidden unless the content page sets it
        /// to true.
        /// </summary>
        public bool NotAPreview = false;
        /// <summary>
        /// These values are written into the markup as given, without encoding, so callers must
        /// supply ready HTML.
        /// </summary>
        public string PrimaryText = string.Empty;
        public List<string> SecondaryText = new List<string>();
        public Dictionary<string, string> LabeledText = new Dictionary<string, string>();
        public string PreHTML = string.Empty;
        public string contactImgUrl = "";
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The third update panel is hidden on every request, including postbacks.
            UpdatePanel3.Visible = false;
            Response.CacheControl = "no-cache";
            base.OnLoad(e);

            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Common/;FontAwesome;Mail/;HyperControls/");
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Inner/");
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "WebChatMain");

            ServiceReference _serviceRef = new ServiceReference("..\\..\\Services\\svcToolTipBlock.asmx");
            this.ScriptManager1.Services.Add(_serviceRef);
        }

        private void GenerateHeaders()
        {
            // The expand-to-new-window link is omitted when the popup query key is present,
            // because the content is already in its own window.
            string expandWindow = Request.QueryString["popup"] == null ? "<a href='javascript:ExpandWindow();' class='full-view' title='View in a new window'><span class='icon full-view'></span></a>" : "";

            StringBuilder html = new StringBuilder();
            html.Append(PreHTML);
            html.Append(expandWindow);

            // The photo block is added only when a URL is set.
            if(!string.IsNullOrEmpty(contactImgUrl))
            {
                html.AppendFormat("<div class='photo'><img src='{0}'/></div>", contactImgUrl);
            }

            html.AppendFormat("<div class='PreviewPrimary'>{0}</div>", PrimaryText);
            foreach (string s in SecondaryText)
            {
                html.AppendFormat("<div class='PreviewSecondary'>{0}</div>", s);
            }

            // The PreviewInfo wrapper is appended even when LabeledText is empty.
            html.Append("<div class='PreviewInfo'>");
            // Labels are emitted in the dictionary's enumeration order, which Dictionary does not
            // guarantee.
            foreach (string s in LabeledText.Keys)
            {
                html.AppendFormat("<div class='PreviewSecondary'><span class='PreviewLabel'>{0}:</span> {1}</div>", s, LabeledText[s]);
            }
            html.Append("</div>");

            // Only the primary text or the entry counts decide this. If PrimaryText is empty and
            // both collections are empty, the header is hidden, and any PreHTML, photo or expand
            // link is dropped with it.
            if (PrimaryText.HasValue() || ((SecondaryText.Count + LabeledText.Count) > 0))
            {
                LiteralControl lb = new LiteralControl(html.ToString());
                Header.Controls.Add(lb);
            }
            else
            {
                Header.Visible = false;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            ButtonRow.Visible = BrPH.HasControls() || BPH.HasControls();
            // The title is shown only when the request is not a popup and NotAPreview is true.
            PageTitle.Visible = this.Request.QueryString["popup"] == null && NotAPreview;

            // This runs at prerender, after the load and event handlers, so field values set in
            // those handlers are included.
            GenerateHeaders();
            ShareInfo.Visible = ((RenbeRix.HelperClasses.CustomPage)Page).ShowShareInfo;

            base.OnPreRender(e);
        }
    }
}

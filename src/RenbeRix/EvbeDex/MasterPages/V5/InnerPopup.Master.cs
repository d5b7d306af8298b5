/*
 * Master page for popup windows. On Page_Load it turns off response caching and registers the
 * common, inner, popup and notification bundles. At prerender it copies the page title into the
 * head and shows the button area only when a button placeholder has content. It also turns the
 * page's TipText into a notification script and clears the literal.
 */
using System;
using System.Web;
using System.Web.UI;
using EvbeDex.Web;
using System.Text.RegularExpressions;
using RenbeRix;

namespace EvbeDex.MasterPages.V5
{
    public partial class InnerPopup : RenbeRix.HelperClasses.CustomMasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The no-cache header makes the browser fetch the popup again instead of showing a
            // stored copy.
            Response.CacheControl = "no-cache";
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Common/;FontAwesome;Mail/;HyperControls/");
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Inner/");
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Popup/");
            EvbeDex.Web.HttpHandlers.JavascriptHandler.RegisterCommonJSFile(this, "Notify/");
        }

        protected override void OnPreRender(EventArgs e)
        {
            // This cast uses as with a null check. The TipText read below casts directly and
            // throws when the page is not a CustomPage.
            var page = this.Page as RenbeRix.HelperClasses.CustomPage;
            if (page != null)
                this.Page.Header.Title = page.Title;

            litTipText.Text = ((RenbeRix.HelperClasses.CustomPage)this.Page).TipText;
            TipTextDiv.Visible = true;
            
            // The button area is shown when either button placeholder has controls.
            Button.Visible = BPH.HasControls() || BrPH.HasControls();
            
            // After a partial postback, document.ResizeEvent is called if it exists, so the popup
            // layout is recalculated.
            if (this.ScriptManager1.IsInAsyncPostBack)
            {
                ScriptManager.RegisterStartupScript(this.Page, GetType(), "Resize", @"if (document.ResizeEvent) document.ResizeEvent();
", true);
            }
            // The notification is built before the literal is cleared, so the tip reaches the user
            // only as a notification.
            GenerateTooltip(litTipText.Text);
            litTipText.Text = "";
            base.OnPreRender(e);
        }

        private void GenerateTooltip(string tiptext)
        {
            if (tiptext.HasValue())
            {
                try
                {
                    Regex rgx = new Regex(@"(?<=\bclass="")[^""]*");
                    string cls = rgx.Match(tiptext).Value;
                    string removedMarkup = Regex.Replace(tiptext, @"<(.|\n)*?>", string.Empty);

                    string notifyOptions = string.Format("{{ elem:'div.tiptext', type: \"{0}\", text: \"{1}\" }}", HttpUtility.JavaScriptStringEncode(cls == "failure" ? "error" : cls), HttpUtility.JavaScriptStringEncode(removedMarkup));
                    // Unlike the other masters, the spawn call only looks at the popup's own
                    // notifier. It never reaches the top window.
                    string notifyCode = string.Format("if (notifier) {{ notifier.spawn({0}); }}", notifyOptions);
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "NotificationHook", notifyCode, true);
                }
                catch { }
            }
        }
    }
}

using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Threading;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Net.NetworkInformation;
using System.Web.UI;
using Microsoft.CSharp.RuntimeBinder;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using System.Resources;
using RenbeRix;

namespace EvbeDex.MasterPages.V5
{
    public partial class Login : RenbeRix.HelperClasses.CustomMasterPage
    {
        protected override void OnLoad(EventArgs e)
        {
            ((System.Web.UI.WebControls.Label)FavIcon1).Text = SetCustomLogo();

            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Common/;FontAwesome;Mail/;HyperControls/");
            // The matching is case-insensitive by name. On every other page, the client script
            // replaces the top window's location with Login.aspx whenever the top URL does not
            // already contain that text, which breaks out of frames.
            if (!(this.Request.RawUrl.ContainsInvariant("frmForgotPassword.aspx") ||
                this.Request.RawUrl.ContainsInvariant("frmResetURL.aspx") ||
                this.Request.RawUrl.ContainsInvariant("LoginPreview.aspx")))
            {
                ScriptManager.RegisterStartupScript(this, this.Page.GetType(), "redirectLogin", "if (top.location.href.indexOf(\"Login.aspx\") == -1) {top.location.href = \"Login.aspx\";}", true);
            }

            // The lookup is keyed by the request's host and port. Element 0 is read as the HTML
            // and element 1 as the CSS, so the result needs at least two entries.
            string[] companyInfoContent = RenbeRix.HelperClasses.RemoteWrapper.GetLoginPageCompanyHTML(Request.Url.Authority);
            string loginPageCompanyHTML = companyInfoContent[0];
            if (!loginPageCompanyHTML.IsNullOrEmpty())
            {
                // The HTML is made into a one-line JavaScript string by hand: tabs and line breaks
                // are removed, and only double quotes are escaped. For example, <b class="x">
                // becomes <b class=\"x\">. The CSS goes through JavaScriptStringEncode instead.
                loginPageCompanyHTML = Regex.Replace(loginPageCompanyHTML, @"\t|\n|\r", "");
                loginPageCompanyHTML = loginPageCompanyHTML.Replace("\"", "\\\"");
            }
            string loginPageCompanyCSS = HttpUtility.JavaScriptStringEncode(companyInfoContent[1]);
            if (!loginPageCompanyHTML.IsNullOrEmpty() || !loginPageCompanyCSS.IsNullOrEmpty())
            {
                ScriptManager.RegisterStartupScript(this, this.Page.GetType(), "injectInfo", "InjectInfo(\"" + loginPageCompanyHTML + "\", \"" + loginPageCompanyCSS + "\");", true);
            }
            else
            {
                // InjectInfo is always registered. When both values are empty it receives two
                // empty strings.
                ScriptManager.RegisterStartupScript(this, this.Page.GetType(), "injectInfo", "InjectInfo(\"\", \"\");", true);
            }
            EvbeDex.Web.HttpHandlers.JavascriptHandler.RegisterCommonJSFile(this, "Notify/");
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            litTipText.Text = ((RenbeRix.HelperClasses.CustomPage)this.Page).TipText;
            TipTextDiv.Visible = true;

            // The SwitchToWAP format string takes the application path with "Mobile" appended as
            // its first argument.
            litSubText.Text = "<p class=\"subtext\">" + string.Format(RenbeRix.HelperClasses.GlobalStrings.SwitchToWAP, WebPath.VirtualAppPath + "Mobile") + "</p>";
            litCookieDisclaimer.Text = RenbeRix.HelperClasses.GlobalStrings.CookieDisclaimer;

            DynamicLinks.Text = string.Format(@" <a href='{0}' target='_blank'>{1}</a>{2}", Global.Content_ProductUrl, (RenbeRix.HelperClasses.CustomMailPage.ShortApplicationFriendlyName + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString(2)), GetPipedContentLinks());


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
                    // Only the top window's notifier is used. There is no local fallback here.
                    string notifyCode = string.Format("if (top.notifier) {{ top.notifier.spawn({0}); }}", notifyOptions);
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "NotificationHook", notifyCode, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Each link is added only when both its URL and its text are set, and each starts with " |
        /// ". In the URLs, #lang# becomes the current culture name, such as en-US, and #version#
        /// becomes a three-part product version, such as 5.3.1.
        /// </summary>
        public string GetPipedContentLinks()
        {
            StringBuilder _sb = new StringBuilder();

            if (!string.IsNullOrEmpty(Global.Content_KeywordUrl) && !string.IsNullOrEmpty(Global.Content_KeywordText))
                _sb.AppendFormat(@" | <a href='{0}' target='_blank'>{1}</a>", 
                    Global.Content_KeywordUrl.Replace("#lang#", Thread.CurrentThread.CurrentCulture.ToString()).Replace("#version#", EvbeDex.Web.Controls.ProductNameAndVersion.ProductVersion.ToString(3)),
                    Global.Content_KeywordText);

            if (!string.IsNullOrEmpty(Global.Content_CompanyText) && !string.IsNullOrEmpty(Global.Content_CompanyUrl))
                _sb.AppendFormat(@" | &copy; {2} <a href='{0}' target='_blank'>{1}</a>",
                    Global.Content_CompanyUrl.Replace("#lang#", Thread.CurrentThread.CurrentCulture.ToString()).Replace("#version#", EvbeDex.Web.Controls.ProductNameAndVersion.ProductVersion.ToString(3)),
                    Global.Content_CompanyText,
                    Math.Max(2008, DateTime.Now.Year));

            return _sb.ToString();
        }
    }
}

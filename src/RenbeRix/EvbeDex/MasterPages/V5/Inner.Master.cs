/*
 * Master page for ordinary inner pages. OnLoad registers the shared CSS and script bundles, hides
 * the header for popups on the first request, and adds the tooltip web service to the
 * ScriptManager. OnPreRender runs after the content page has set its TipText and filled its
 * placeholders. It shows the button and search rows only when their placeholders received
 * controls. It then turns the page's tip text into a client-side notification script and empties
 * the literal, so the tip appears only as a notification.
 */
using System;
using System.Web;
using System.Web.UI;
using EvbeDex.Web;
using System.Text.RegularExpressions;
using RenbeRix;

namespace EvbeDex.MasterPages.V5
{
    public partial class Inner : RenbeRix.HelperClasses.CustomMasterPage
    {
        public string TipTextCssClass = "";

        protected override void OnLoad(EventArgs e)
        {
            // The second argument packs several bundle names into one string, separated by
            // semicolons.
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Common/;FontAwesome;Mail/;HyperControls/");
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Inner/");
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "WebChatMain");
            EvbeDex.Web.HttpHandlers.JavascriptHandler.RegisterCommonJSFile(this, "Notify/");
            //see if we are in a popup
            if (!IsPostBack)
            {
                // This runs only on the first request. ForceHideHeaderPanel must be set before
                // this OnLoad runs to have any effect. A popup query key with an empty value still
                // counts, because only null is rejected.
                if (HttpContext.Current.Request.QueryString["popup"] != null || this.ForceHideHeaderPanel)
                    HeaderPanel.Visible = false;

            }
            base.OnLoad(e);

            ServiceReference _serviceRef = new ServiceReference("..\\..\\Services\\svcToolTipBlock.asmx");
            this.ScriptManager1.Services.Add(_serviceRef);
        }

        public string PageTitle
        {
            get
            {
                // The title is kept in ViewState so it survives postbacks. It reads as an empty
                // string until something sets it.
                object _PageTitle = ViewState["___PageTitle"];
                if (_PageTitle != null)
                    return (string)_PageTitle;
                return string.Empty;
            }
            set
            {
                ViewState["___PageTitle"] = value;
            }
        }

        public void SetSecondaryTitle(string text)
        {
            CustomPageTitle1.SecondaryTitle = text;
        }

        /// <summary>
        /// Each access fetches the settings again from UserCache. Nothing is held on this page.
        /// </summary>
        global::ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData UserSettings
        {
            get
            {
                return RenbeRix.HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
        }

        /// <summary>
        /// Exposes the rendered client id so client script can locate the tip div.
        /// </summary>
        public string TipTextDivClientID
        {
            get
            {
                return TipTextDiv.ClientID;
            }
        }

        public bool ForceHideHeaderPanel
        {
            get;
            set;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // After a partial update, layout script is asked to recalculate sizes, but only when
            // the page defines document.ResizeEvent.
            if (this.ScriptManager1.IsInAsyncPostBack)
            {
                ScriptManager.RegisterStartupScript(this.Page, GetType(), "Resize", @"if (document.ResizeEvent) document.ResizeEvent();
", true);
            }
            
            // This is a direct cast, so it throws InvalidCastException when the page does not
            // derive from CustomPage.
            litTipText.Text = ((RenbeRix.HelperClasses.CustomPage)this.Page).TipText;
            TipTextDiv.Visible = true;

            // The button row is shown when at least one of the two placeholders holds controls.
            ButtonRow.Visible = BPH.HasControls() || BrPH.HasControls();
            ShareInfo.Visible = ((RenbeRix.HelperClasses.CustomPage)Page).ShowShareInfo;

            SearchRow.Visible = SPH.HasControls();
            // The tip text is converted to a notification first, and the literal is cleared
            // afterwards. The div stays visible but renders no raw markup.
            GenerateTooltip(litTipText.Text);
            litTipText.Text = "";

            base.OnPreRender(e);
        }

        public void ShowFilterBar()
        {
            this.FilterBar.Visible = true;
        }

        public void RegisterSuperHyperGridService()
        {
            this.ScriptManager1.Services.Add(new ServiceReference("~/Services/svcSuperHyperGrid.asmx"));
        }

        /// <summary>
        /// Example: the tip text &lt;span class="failure"&gt;Saved failed&lt;/span&gt; gives the
        /// class "failure", which is mapped to type "error", and the text "Saved failed". The
        /// result is top.notifier.spawn({ elem:'div.tiptext', type: "error", text: "Saved failed"
        /// }). Any exception is swallowed, so in that case no notification is shown.
        /// </summary>
        private void GenerateTooltip(string tiptext)
        {
            if (tiptext.HasValue())
            {
                try
                {
                    // The lookbehind returns the characters after the first class=" up to the next
                    // quote. The result is empty when the tip has no class attribute.
                    Regex rgx = new Regex(@"(?<=\bclass="")[^""]*");
                    string cls = rgx.Match(tiptext).Value;
                    // The non-greedy match removes each tag separately, keeping only the text
                    // between the tags.
                    string removedMarkup = Regex.Replace(tiptext, @"<(.|\n)*?>", string.Empty);

                    string notifyOptions = string.Format("{{ elem:'div.tiptext', type: \"{0}\", text: \"{1}\" }}", HttpUtility.JavaScriptStringEncode(cls == "failure" ? "error" : cls), HttpUtility.JavaScriptStringEncode(removedMarkup));
                    // The notifier in the top window is preferred, so a page loaded inside a frame
                    // reports through its parent. The local notifier is the fallback.
                    string notifyCode = string.Format("if (top.notifier) {{ top.notifier.spawn({0}); }} else {{ notifier.spawn({0}); }}", notifyOptions);
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "NotificationHook", notifyCode, true);
                }
                catch { }
            }
        }
    }
}

// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// Refreshes part of a page without a postback. The client posts the page with the form (or query) field
    /// "Cart_&lt;ClientID&gt;_Callback" = "yes" and the parameters in "Cart_&lt;ClientID&gt;_Callback_Param"; on
    /// such a request the control raises Callback at Load and answers with the HTML its handler wrote, ending
    /// the request. Otherwise it renders a div around its child controls.
    /// </summary>
    public class CallBack : WebControl
    {
        public delegate void CallbackEventHandler(object sender, CallBackEventArgs e);

        public event CallbackEventHandler Callback;

        public CallBack() : base(HtmlTextWriterTag.Div) { }

        private string Field
        {
            get { return "Cart_" + ClientID + "_Callback"; }
        }

        public bool IsCallback
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context != null && context.Request[Field] == "yes";
            }
        }

        /// <summary>Browsers without script support (as ASP.NET reports them) cannot make callbacks.</summary>
        public bool IsDownLevelBrowser
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context != null && context.Request.Browser != null && context.Request.Browser.EcmaScriptVersion.Major < 1;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsCallback || Callback == null)
                return;
            HttpContext context = HttpContext.Current;
            string[] parameters = context.Request.Form.GetValues(Field + "_Param") ?? context.Request.QueryString.GetValues(Field + "_Param") ?? new string[0];
            using (var text = new StringWriter())
            using (var writer = new HtmlTextWriter(text))
            {
                Callback(this, new CallBackEventArgs(parameters, writer));
                writer.Flush();
                context.Response.Clear();
                context.Response.ContentType = "text/html";
                context.Response.Write(text.ToString());
            }
            context.Response.End();
        }
    }
}

using System;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// A label whose text is a global (ResourceIDGlobal) or page (ResourceIDPage) resource.
    /// </summary>
    public class GlobalizedLabel : Label
    {
        public static string BaseNamespace = string.Empty;

        public string ResourceIDGlobal { get; set; }
        public string ResourceIDPage { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            Text = ResourceText.Resolve(this, BaseNamespace, ResourceIDGlobal, ResourceIDPage, Text);
            base.OnPreRender(e);
        }
    }
}

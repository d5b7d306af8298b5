// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Base of the Telerik controls: the skin settings every control carries.
    /// </summary>
    public class RadWebControl : WebControl
    {
        public RadWebControl() { }

        public RadWebControl(System.Web.UI.HtmlTextWriterTag tag) : base(tag) { }

        public string Skin
        {
            get { return (string)ViewState["Skin"] ?? string.Empty; }
            set { ViewState["Skin"] = value; }
        }

        public bool EnableEmbeddedSkins
        {
            get { return (bool?)ViewState["EnableEmbeddedSkins"] ?? true; }
            set { ViewState["EnableEmbeddedSkins"] = value; }
        }

        public bool EnableEmbeddedBaseStylesheet
        {
            get { return (bool?)ViewState["EnableEmbeddedBaseStylesheet"] ?? true; }
            set { ViewState["EnableEmbeddedBaseStylesheet"] = value; }
        }

        protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer)
        {
            // The skin name becomes a class ("RadPicker_EvbeDex") so the site's CSS can style it.
            if (!string.IsNullOrEmpty(Skin))
                writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Class, (CssClass + " " + GetType().Name + "_" + Skin).Trim());
            else if (!string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Class, CssClass);
            if (ID != null)
                writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Id, ClientID);
            foreach (string key in Attributes.Keys)
                writer.AddAttribute(key, Attributes[key]);
            if (!Width.IsEmpty)
                writer.AddStyleAttribute(System.Web.UI.HtmlTextWriterStyle.Width, Width.ToString());
            if (!Height.IsEmpty)
                writer.AddStyleAttribute(System.Web.UI.HtmlTextWriterStyle.Height, Height.ToString());
        }
    }
}

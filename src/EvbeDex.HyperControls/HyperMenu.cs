using System;
using System.ComponentModel;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A menu bar (or, with Options.IsContextMenu, a hidden context menu) of
    /// <see cref="HyperMenuItem"/>s as nested lists. An item without a client-side command posts
    /// the menu back with its name and raises <see cref="Clicked"/>; check box items post their
    /// state back.
    /// </summary>
    [ParseChildren(true), PersistChildren(false)]
    [ToolboxData("<{0}:HyperMenu runat=server></{0}:HyperMenu>")]
    public class HyperMenu : Control, IPostBackEventHandler, INamingContainer
    {
        private readonly HyperMenuItemCollection items;

        public event MenuClickedEventHandler Clicked;

        public HyperMenu()
        {
            items = new HyperMenuItemCollection(this);
            Options = new HyperMenuOptions();
            CssClass = "hmMenuBar";
            zIndex = 800;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), PersistenceMode(PersistenceMode.InnerProperty)]
        public HyperMenuItemCollection Items
        {
            get { return items; }
        }

        public HyperMenuOptions Options { get; set; }

        public string CssClass { get; set; }

        public int zIndex { get; set; }

        /// <summary>
        /// The text of the menu's own button, if it has one.
        /// </summary>
        public string Text { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            HyperController.RegisterCSSFile(Page, "HyperMenu");
        }

        public HyperMenuItem FindMenuItemFromName(string menuName)
        {
            return items.FindMenuItemByName(menuName);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            items.BuildFunctionMap(Options.FunctionMap);
            ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), ClientID,
                string.Format("$(function() {{ if ($.fn.hyperMenu) $('#{0}').hyperMenu({1}); }});\r\n", ClientID, new JavaScriptSerializer().Serialize(Options)), true);

            writer.WriteLine("<div id='{0}' class='{1}'{2}>", ClientID, CssClass, Options.IsContextMenu ? " style='display:none;'" : "");
            writer.Write("<input type='hidden' name='{0}$posted' value='1' />", UniqueID);
            if (!string.IsNullOrEmpty(Text))
                writer.Write("<a class='hmButton' href='#'>{0}</a>", HttpUtility.HtmlEncode(Text));
            writer.WriteLine("<ul class='hmMenu' style='z-index:{0};'>", zIndex);
            items.Render(writer, zIndex);
            writer.WriteLine("</ul>");
            writer.WriteLine("</div>");
        }

        protected virtual void OnClicked(MenuClickedEventArgs e)
        {
            if (Clicked != null)
                Clicked(this, e);
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            HyperMenuItem clicked = FindMenuItemFromName(eventArgument);
            if (clicked != null)
                OnClicked(new MenuClickedEventArgs(clicked));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The right-click menu of a grid's rows made of button bar buttons (each doing its own
    /// click) and menus (whose items post back here and raise the handler given). Right-clicking
    /// a row checks it and opens the menu there.
    /// </summary>
    [ToolboxData("<{0}:HyperContextMenu runat=server />")]
    public class HyperContextMenu : WebControl, IPostBackEventHandler
    {
        private HyperGrid grid;
        private MenuClickedEventHandler handler;
        private readonly List<object> items = new List<object>();

        public HyperContextMenu() : base(HtmlTextWriterTag.Ul)
        {
        }

        public void CreateHyperMenu(HyperGrid grid, MenuClickedEventHandler handler, params object[] items)
        {
            this.grid = grid;
            this.handler = handler;
            this.items.Clear();
            this.items.AddRange(items ?? new object[0]);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (grid == null || Page == null)
                return;
            Page.ClientScript.RegisterStartupScript(GetType(), ClientID,
                "(function(){var g=document.getElementById('" + grid.ClientID + "'),m=document.getElementById('" + ClientID + "');if(!g||!m)return;"
                + "g.addEventListener('contextmenu',function(e){var r=e.target.closest('tr[data-id]');if(!r)return;"
                + "var c=r.querySelector('input[type=checkbox]');if(c)c.checked=true;"
                + "m.style.left=e.pageX+'px';m.style.top=e.pageY+'px';m.style.display='block';e.preventDefault();});"
                + "document.addEventListener('click',function(){m.style.display='none';});})();\r\n", true);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "contextmenu hmMenu");
            writer.AddStyleAttribute("display", "none");
            writer.AddStyleAttribute("position", "absolute");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (object item in items)
            {
                ButtonBarIcon button = item as ButtonBarIcon;
                HyperMenu menu = item as HyperMenu;
                if (button != null && button.Visible)
                    RenderItem(writer, button.DisplayText, button.GetClientClickScript());
                else if (menu != null && menu.Visible)
                    foreach (HyperMenuItem menuItem in menu.Items)
                        RenderMenuItem(writer, menuItem);
            }
        }

        private void RenderMenuItem(HtmlTextWriter writer, HyperMenuItem item)
        {
            if (!item.Visible)
                return;
            if (item.IsSeperator)
            {
                writer.Write("<li class=\"hmSeparator\"></li>");
                return;
            }
            if (item.Items.Count > 0)
            {
                foreach (HyperMenuItem child in item.Items)
                    RenderMenuItem(writer, child);
                return;
            }
            string script = !string.IsNullOrEmpty(item.ClientSideCommand) ? item.ClientSideCommand
                : Page.ClientScript.GetPostBackEventReference(this, item.Name) + "; return false;";
            RenderItem(writer, HttpUtility.HtmlEncode(item.Text), script);
        }

        private static void RenderItem(HtmlTextWriter writer, string text, string script)
        {
            writer.Write("<li class=\"hmItem\"><a href=\"#\" onclick=\"{0}\">{1}</a></li>", HttpUtility.HtmlAttributeEncode(script), text);
        }

        /// <summary>
        /// A menu item's click: raises the handler with the item.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (handler == null)
                return;
            foreach (object item in items)
            {
                HyperMenu menu = item as HyperMenu;
                HyperMenuItem found = menu != null ? menu.FindMenuItemFromName(eventArgument) : null;
                if (found != null)
                {
                    handler(this, new EvbeDex.HyperControls.MenuClickedEventArgs(found));
                    return;
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;

namespace EvbeDex.Web.WebControls
{
    /// <summary>
    /// The right-click menu of a grid's rows: the given menu items (a menu bar gives its items
    /// shown in context menus), each doing what the item itself does. Right-clicking a row checks
    /// it and opens the menu there.
    /// </summary>
    [ToolboxData("<{0}:MenuContext runat=server></{0}:MenuContext>")]
    public class MenuContext : WebControl, IPostBackEventHandler
    {
        private HyperGrid grid;
        private MenuClickedEventHandler handler;
        private readonly List<object> items = new List<object>();

        public MenuContext() : base(HtmlTextWriterTag.Ul)
        {
        }

        public void CreateContext(HyperGrid grid, params object[] items)
        {
            CreateContext(grid, null, items);
        }

        public void CreateContext(HyperGrid grid, MenuClickedEventHandler handler, params object[] items)
        {
            this.grid = grid;
            this.handler = handler;
            this.items.Clear();
            this.items.AddRange(items ?? new object[0]);
        }

        private IEnumerable<MenuItem> MenuItems()
        {
            foreach (object item in items)
            {
                MenuItem menuItem = item as MenuItem;
                MenuBar bar = item as MenuBar;
                if (menuItem != null)
                    yield return menuItem;
                else if (bar != null)
                    foreach (MenuItem barItem in bar.Items)
                        yield return barItem;
            }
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
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "contextmenu");
            writer.AddStyleAttribute("display", "none");
            writer.AddStyleAttribute("position", "absolute");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (MenuItem item in MenuItems())
            {
                if (!item.Visible || !item.ShowInContextMenu)
                    continue;
                if (item.Mode == MenuItem.Modes.Separator)
                {
                    writer.Write("<li class=\"menubreak\"></li>");
                    continue;
                }
                string script = handler != null && item.Mode != MenuItem.Modes.ClientSide && string.IsNullOrEmpty(item.ClientSideCommand) && string.IsNullOrEmpty(item.NavigateUrl)
                    ? Page.ClientScript.GetPostBackEventReference(this, item.UniqueID) + "; return false;"
                    : item.GetClickScript();
                writer.Write("<li class=\"menuitem\"><a href=\"#\" onclick=\"{0}\">{1}</a></li>", HttpUtility.HtmlAttributeEncode(script), item.DisplayText);
            }
        }

        /// <summary>
        /// A click that the handler takes: raises it with the item.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            foreach (MenuItem item in MenuItems())
            {
                if (item.UniqueID == eventArgument && handler != null)
                {
                    handler(this, new MenuClickedEventArgs(item));
                    return;
                }
            }
        }
    }
}

using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.WebControls
{
    /// <summary>
    /// A bar of <see cref="MenuItem"/>s as a list; an item's post-back raises
    /// <see cref="Clicked"/> with that item.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    [ToolboxData("<{0}:MenuBar runat=server></{0}:MenuBar>")]
    public class MenuBar : WebControl
    {
        public enum Modes
        {
            Standard,
            Light
        }

        public event MenuClickedEventHandler Clicked;

        public MenuBar() : base(HtmlTextWriterTag.Ul)
        {
        }

        public Modes Mode { get; set; }

        public MenuItemCollection Items
        {
            get { return new MenuItemCollection(this); }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(CssClass))
                CssClass = Mode == Modes.Light ? "menubar light" : "menubar";
            base.AddAttributesToRender(writer);
        }

        protected internal virtual void OnClicked(MenuClickedEventArgs e)
        {
            if (Clicked != null)
                Clicked(this, e);
        }
    }
}

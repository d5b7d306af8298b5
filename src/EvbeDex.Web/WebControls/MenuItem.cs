using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.WebControls
{
    /// <summary>
    /// An entry of a <see cref="MenuBar"/> (or of another item, as its sub-menu): a list item with
    /// a link. Clicked, it runs ClientSideCommand (ClientSide mode), follows NavigateUrl, or posts
    /// back, raising <see cref="Click"/> and its menu bar's Clicked; a Toggle or CheckBox item
    /// flips Checked first. Separator items draw a line.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    [ToolboxData("<{0}:MenuItem runat=server></{0}:MenuItem>")]
    public class MenuItem : WebControl, IPostBackEventHandler
    {
        public enum Modes
        {
            Standard,
            Normal,
            ClientSide,
            Toggle,
            CheckBox,
            Child,
            ItemTemplate,
            Separator
        }

        public enum DisplayModes
        {
            Always,
            Never
        }

        public event EventHandler Click;

        public MenuItem() : base(HtmlTextWriterTag.Li)
        {
            TextWrap = true;
            ShowInContextMenu = true;
        }

        public MenuItemCollection Items
        {
            get { return new MenuItemCollection(this); }
        }

        [Bindable(true), DefaultValue("")]
        public string Text { get; set; }

        /// <summary>
        /// The global resource of the text ("@Delete").
        /// </summary>
        [Bindable(true), DefaultValue("")]
        public string ResourceID { get; set; }

        [Bindable(true), DefaultValue("")]
        public string Value { get; set; }

        public string NavigateUrl { get; set; }
        public string URL { get => NavigateUrl; set => NavigateUrl = value; }
        public string ClientSideCommand { get; set; }
        public string ClientSideOnClick { get => ClientSideCommand; set => ClientSideCommand = value; }
        public string ClientSideOnclick { get => ClientSideCommand; set => ClientSideCommand = value; }
        public Modes Mode { get; set; }
        public DisplayModes DisplayMode { get; set; }
        public bool TextWrap { get; set; }
        public bool AutoPostBackOnSelect { get; set; }
        public bool ShowInContextMenu { get; set; }
        public string ColorSwatch { get; set; }
        public string CssClassOver { get; set; }
        public bool IsMenuBreakDark { get; set; }

        /// <summary>
        /// The grid whose checked rows the item acts on; a delete with none checked does nothing.
        /// </summary>
        public string HyperGridID { get; set; }

        /// <summary>
        /// Check items sharing a non-empty group on one menu: checking one unchecks the others.
        /// </summary>
        public string Checkgroup { get; set; }

        /// <summary>
        /// A check item: clicked, it flips Checked (the CheckBox mode).
        /// </summary>
        public bool Checkable
        {
            get { return Mode == Modes.CheckBox; }
            set { Mode = value ? Modes.CheckBox : Modes.Standard; }
        }

        public bool Checked
        {
            get { return (bool)(ViewState["Checked"] ?? false); }
            set { ViewState["Checked"] = value; }
        }

        public string DisplayText
        {
            get { return Text ?? (ResourceID != null ? EvbeDex.Common.ResourceManager.GetGlobalResourceString(ResourceID) : string.Empty); }
        }

        /// <summary>
        /// The client script that performs the item's click.
        /// </summary>
        public string GetClickScript()
        {
            if (Mode == Modes.ClientSide || !string.IsNullOrEmpty(ClientSideCommand))
                return ClientSideCommand ?? string.Empty;
            if (!string.IsNullOrEmpty(NavigateUrl))
                return "location.href='" + HttpUtility.JavaScriptStringEncode(ResolveUrl(NavigateUrl)) + "'; return false;";
            return Page.ClientScript.GetPostBackEventReference(this, string.Empty) + "; return false;";
        }

        /// <summary>
        /// The name of the client function that asks to confirm and then posts the item's click;
        /// grids call it on the delete key.
        /// </summary>
        public string GetDeleteScriptName()
        {
            deleteScriptUsed = true;
            return ClientID + "_delete";
        }

        private bool deleteScriptUsed;

        public string GetDeleteScript()
        {
            return GetDeleteScriptName() + "(); return false;";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page == null || !deleteScriptUsed)
                return;
            string gridCheck = string.IsNullOrEmpty(HyperGridID) ? string.Empty
                : "var g = document.getElementById('" + HyperGridID + "'); if (g && !g.querySelector('input[type=checkbox]:checked')) return; ";
            Page.ClientScript.RegisterClientScriptBlock(GetType(), GetDeleteScriptName(),
                "function " + GetDeleteScriptName() + "() { " + gridCheck + "if (confirm('"
                + HttpUtility.JavaScriptStringEncode(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DeleteConfirm")) + "')) "
                + Page.ClientScript.GetPostBackEventReference(this, string.Empty) + "; }\r\n", true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (DisplayMode == DisplayModes.Never)
                return;
            base.Render(writer);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            string css = "menuitem";
            if (Mode == Modes.Separator)
                css = IsMenuBreakDark ? "menubreak dark" : "menubreak";
            if (Checked)
                css += " checked";
            if (!TextWrap)
                css += " nowrap";
            if (!string.IsNullOrEmpty(CssClass))
                css += " " + CssClass;
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, css);
            if (!string.IsNullOrEmpty(Value))
                writer.AddAttribute("data-value", Value);
            foreach (string key in Attributes.Keys)
                writer.AddAttribute(key, Attributes[key]);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (Mode == Modes.Separator)
                return;
            if (Enabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Href, string.IsNullOrEmpty(NavigateUrl) ? "#" : ResolveUrl(NavigateUrl));
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, GetClickScript());
            }
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            if (Mode == Modes.Toggle || Mode == Modes.CheckBox)
                writer.Write(Checked ? "<span class=\"check checked\"></span>" : "<span class=\"check\"></span>");
            if (!string.IsNullOrEmpty(ColorSwatch))
                writer.Write("<span class=\"swatch\" style=\"background-color:{0}\"></span>", HttpUtility.HtmlAttributeEncode(ColorSwatch));
            writer.Write(DisplayText);
            writer.RenderEndTag();

            if (Items.Count > 0)
            {
                writer.Write("<ul class=\"submenu\">");
                base.RenderContents(writer);
                writer.Write("</ul>");
            }
            else
            {
                // Other children (an item template) render after the link.
                base.RenderContents(writer);
            }
        }

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (Mode == Modes.Toggle || Mode == Modes.CheckBox)
                Checked = !Checked;
            if (Checked && !string.IsNullOrEmpty(Checkgroup) && Parent != null)
                foreach (Control sibling in Parent.Controls)
                    if (sibling != this && sibling is MenuItem && ((MenuItem)sibling).Checkgroup == Checkgroup)
                        ((MenuItem)sibling).Checked = false;
            OnClick(new MenuItemEventArgs { argument = eventArgument });
            for (Control parent = Parent; parent != null; parent = parent.Parent)
            {
                MenuBar bar = parent as MenuBar;
                if (bar != null)
                {
                    bar.OnClicked(new MenuClickedEventArgs(this));
                    break;
                }
            }
        }
    }
}

using System;
using System.Web;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// One entry of a menu: a text running ClientSideCommand on click (or posting the menu back
    /// with the item's name when there is none), a separator, or a check box item; sub-items
    /// open under it.
    /// </summary>
    [Serializable]
    public class HyperMenuItem
    {
        private HyperMenuItemCollection items;
        private bool _checked;

        public HyperMenuItem()
        {
            items = new HyperMenuItemCollection(null);
            Visible = true;
            Enabled = true;
        }

        public string ID { get; set; }
        public string Text { get; set; }
        public string ResourceID { get; set; }
        public string Value { get; set; }
        public string ClientSideCommand { get; set; }
        public string ImageUrl { get; set; }
        public string CssClass { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public bool IsSeperator { get; set; }
        public bool Checkable { get; set; }
        public string Checkgroup { get; set; }

        /// <summary>
        /// For a check box item, after a post-back of its menu: whether its box was checked.
        /// </summary>
        public bool Checked
        {
            get
            {
                Control owner = items.Owner;
                HttpContext context = HttpContext.Current;
                if (Checkable && owner != null && context != null && context.Request.Form[owner.UniqueID + "$posted"] != null)
                {
                    string[] values = context.Request.Form.GetValues(owner.UniqueID + "$chk") ?? new string[0];
                    return Array.IndexOf(values, Name) >= 0;
                }
                return _checked;
            }
            set { _checked = value; }
        }

        public HyperMenuItemCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// The name the item posts back and is found by: its ID, else its value, else its text.
        /// </summary>
        public string Name
        {
            get { return ID ?? Value ?? Text ?? string.Empty; }
        }

        internal void SetOwner(Control owner)
        {
            items.Owner = owner;
            foreach (HyperMenuItem item in items)
                item.SetOwner(owner);
        }

        internal void Render(HtmlTextWriter writer, int zIndex)
        {
            if (!Visible)
                return;
            if (IsSeperator)
            {
                writer.WriteLine("<li class='hmSeparator'></li>");
                return;
            }
            Control owner = items.Owner;
            string text = Text;
            if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(ResourceID))
                text = EvbeDex.Common.ResourceManager.GetGlobalResourceString(ResourceID);
            writer.Write("<li class='hmItem{0}{1}' name='{2}'>", string.IsNullOrEmpty(CssClass) ? "" : " " + CssClass,
                Enabled ? "" : " hmDisabled", HttpUtility.HtmlAttributeEncode(Name));
            string command = ClientSideCommand;
            if (string.IsNullOrEmpty(command) && items.Count == 0 && owner != null && owner.Page != null)
                command = owner.Page.ClientScript.GetPostBackEventReference(owner, Name) + "; return false;";
            writer.Write("<a href='#'{0}>", string.IsNullOrEmpty(command) ? "" : " onclick=\"" + HttpUtility.HtmlAttributeEncode(command) + "\"");
            if (Checkable && owner != null)
                writer.Write("<input type='checkbox' name='{0}$chk' value='{1}'{2} /> ", owner.UniqueID, HttpUtility.HtmlAttributeEncode(Name), Checked ? " checked='checked'" : "");
            if (!string.IsNullOrEmpty(ImageUrl))
                writer.Write("<img src='{0}' alt='' /> ", HttpUtility.HtmlAttributeEncode(ImageUrl));
            writer.Write(HttpUtility.HtmlEncode(text));
            writer.Write("</a>");
            if (items.Count > 0)
            {
                writer.WriteLine("<ul class='hmMenu hmSub' style='z-index:{0}'>", zIndex + 1);
                items.Render(writer, zIndex + 1);
                writer.WriteLine("</ul>");
            }
            writer.WriteLine("</li>");
        }
    }
}

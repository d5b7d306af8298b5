using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// A drop-down list whose items fall under group headers: a header is an item marked as a
    /// group, rendered as an option group around the items after it.
    /// </summary>
    public class DropDownListWithGroups : DropDownList
    {
        private const string GroupAttribute = "data-optgroup";

        /// <summary>
        /// A group header: an item that cannot be chosen, showing the group's name.
        /// </summary>
        public static ListItem CreateItemGroup(string text)
        {
            ListItem item = new ListItem(text, string.Empty) { Enabled = false };
            item.Attributes[GroupAttribute] = "true";
            return item;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            bool groupOpen = false;
            foreach (ListItem item in Items)
            {
                if (item.Attributes[GroupAttribute] == "true")
                {
                    if (groupOpen)
                        writer.WriteEndTag("optgroup");
                    writer.WriteBeginTag("optgroup");
                    writer.WriteAttribute("label", item.Text, true);
                    writer.Write(HtmlTextWriter.TagRightChar);
                    groupOpen = true;
                    continue;
                }
                writer.WriteBeginTag("option");
                if (item.Selected)
                    writer.WriteAttribute("selected", "selected");
                writer.WriteAttribute("value", item.Value, true);
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.Write(System.Web.HttpUtility.HtmlEncode(item.Text));
                writer.WriteEndTag("option");
            }
            if (groupOpen)
                writer.WriteEndTag("optgroup");
        }
    }
}

using System.Web.UI.WebControls;

namespace EvbeDex.Common.ExtensionMethods
{
    public static class ListItemCollectionExtensions
    {
        /// <summary>
        /// Adds an item of the given text and value: <c>drp.Items.Add(GlobalStrings.Today, "Today")</c>.
        /// </summary>
        public static void Add(this ListItemCollection items, string text, string value)
        {
            items.Add(new ListItem(text, value));
        }

        /// <summary>
        /// Adds an item of the given text whose value is the number (invariant culture):
        /// <c>lst.Items.Add(list.ListAddress, list.ID)</c>.
        /// </summary>
        public static void Add(this ListItemCollection items, string text, int value)
        {
            items.Add(new ListItem(text, value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}

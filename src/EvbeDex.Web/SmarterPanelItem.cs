using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using EvbeDex.HyperControls;

namespace EvbeDex.Web
{
    /// <summary>
    /// Base of the user controls that fill a panel of the side bar.
    /// </summary>
    public class SmarterPanelItem : UserControl
    {
        /// <summary>
        /// The panels the client has loaded already, as a JSON object of panel name to ID.
        /// </summary>
        public string PanelLoadedJson { get; set; }

        /// <summary>
        /// The panel's heading, set by the side bar that holds it.
        /// </summary>
        public string PanelText { get; set; }

        /// <summary>
        /// The address of the page shown beside the side bar; the panel expands the tree to it.
        /// </summary>
        public string PageURL { get; set; }

        protected string GlobalString(string id)
        {
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(id);
        }

        /// <summary>
        /// The text encoded for a query string value.
        /// </summary>
        protected static string MakeUrlSafe(string text)
        {
            return HttpUtility.UrlEncode(text ?? string.Empty);
        }

        /// <summary>
        /// Fills the "New" menu with the navigation links of the current user's type that the user
        /// meets the requirements of.
        /// </summary>
        /// <param name="includeSplitters">Whether the links' splitters become separators</param>
        protected void CreateGlobalNewMenu(HyperMenuItem menu, bool includeSplitters)
        {
            string userType = NavigationSection.GetUserType();
            foreach (NavigationLinks.NavigationLink link in NavigationLinks.Links)
            {
                if (!string.Equals(link.Type, userType, StringComparison.OrdinalIgnoreCase) || !NavigationLinks.FireCheckRequirements(link))
                    continue;
                if (link.IsSplitter)
                {
                    if (includeSplitters)
                        menu.Items.Add(new HyperMenuItem { IsSeperator = true });
                    continue;
                }

                string url = WebPath.VirtualAppPath + link.Url;
                HyperMenuItem item = new HyperMenuItem { Text = GlobalString(link.LanguageEntry), Value = link.AutoGenerateKey };
                if (link.IsModal)
                {
                    string[] size = (link.Dimensions ?? "").Split(',');
                    item.ClientSideCommand = string.Format("window.open('{0}', '_blank', 'width={1},height={2}');", url, size[0].Trim(), size.Length > 1 ? size[1].Trim() : size[0].Trim());
                }
                else
                    item.ClientSideCommand = "UpdateFrame('" + url + "');";
                menu.Items.Add(item);
            }
        }

        /// <summary>
        /// Expands or collapses the tree's nodes as the user last left them in this session; the
        /// state is kept under the key of each node's path (uid, then each node's text).
        /// </summary>
        protected void PerformTreeToggle(HyperTreeView tree, HttpSessionState session, string uid)
        {
            Dictionary<string, bool> toggles = session["TreeToggleState"] as Dictionary<string, bool>;
            if (toggles == null)
                session["TreeToggleState"] = toggles = new Dictionary<string, bool>();
            Toggle(tree.Nodes, toggles, uid);
        }

        private static void Toggle(HyperTreeViewNodeCollection nodes, Dictionary<string, bool> toggles, string parentKey)
        {
            foreach (HyperTreeViewNode node in nodes)
            {
                string key = parentKey + SafeKey(node.Text);
                bool expanded;
                if (toggles.TryGetValue(key, out expanded))
                    node.Expanded = expanded;
                Toggle(node.Nodes, toggles, key);
            }
        }

        private static string SafeKey(string text)
        {
            StringBuilder key = new StringBuilder();
            foreach (char c in text ?? string.Empty)
                if (" *\";/\\'".IndexOf(c) < 0)
                    key.Append(c);
            return key.ToString();
        }

        /// <summary>
        /// Finds the node whose address is the url (ignoring case) and expands the nodes above it.
        /// </summary>
        /// <returns>Whether a node was found</returns>
        protected bool FindAndExpandCurrentNode(HyperTreeViewNodeCollection nodes, string url, out HyperTreeViewNode found)
        {
            found = null;
            if (string.IsNullOrEmpty(url))
                return false;
            foreach (HyperTreeViewNode node in nodes)
            {
                if (string.Equals(node.NavigateUrl, url, StringComparison.OrdinalIgnoreCase))
                {
                    found = node;
                    return true;
                }
                if (FindAndExpandCurrentNode(node.Nodes, url, out found))
                {
                    node.Expanded = true;
                    return true;
                }
            }
            return false;
        }
    }
}

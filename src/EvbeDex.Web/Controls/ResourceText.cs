using System.Web.UI;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The texts of the globalized controls: a global resource ID as it is ("@Save"), a page
    /// resource ID prefixed with the page's class name less the base namespace ("Login_Name" for
    /// "Name" on RenbeRix.Login).
    /// </summary>
    internal static class ResourceText
    {
        public static string Global(string id)
        {
            return string.IsNullOrEmpty(id) ? string.Empty : EvbeDex.Common.ResourceManager.GetGlobalResourceString(id);
        }

        public static string Page(Control control, string baseNamespace, string id)
        {
            if (string.IsNullOrEmpty(id) || control.Page == null)
                return string.Empty;
            string prefix = control.Page.GetType().BaseType.ToString();
            if (!string.IsNullOrEmpty(baseNamespace) && prefix.StartsWith(baseNamespace))
                prefix = prefix.Substring(baseNamespace.Length);
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(string.Format("{0}_{1}", prefix, id), string.Format("{0}_", prefix));
        }

        /// <summary>
        /// The global text if a global ID is set, else the page text if a page ID is set, else the
        /// text given.
        /// </summary>
        public static string Resolve(Control control, string baseNamespace, string globalId, string pageId, string text)
        {
            if (!string.IsNullOrEmpty(globalId))
                return Global(globalId);
            if (!string.IsNullOrEmpty(pageId))
                return Page(control, baseNamespace, pageId);
            return text;
        }
    }
}

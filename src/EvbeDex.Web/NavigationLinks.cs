using EvbeDex.Web.Controls;
using System.Collections.Generic;

namespace EvbeDex.Web
{
    /// <summary>
    /// The "New" menu's links (new message, new appointment...) of each user type, as the
    /// navigation files define them.
    /// </summary>
    public static class NavigationLinks
    {
        public class NavigationLink
        {
            public string Type;
            public string LanguageEntry;
            public string Url;
            public string AutoGenerateKey;
            public string[] Requirements;
            public bool IsModal;
            public string Dimensions;
            public string[] DefaultFor;
            public bool IsSplitter;
        }

        /// <summary>
        /// Every link, in the order the files list them.
        /// </summary>
        public static readonly List<NavigationLink> Links = new List<NavigationLink>();

        /// <summary>
        /// Whether the current user meets a link's requirements.
        /// </summary>
        public static event CheckRequirementsDelegate CheckRequirements;

        /// <param name="requires">Comma-separated requirements</param>
        /// <param name="defaultFor">Comma-separated sections for which the link is the default</param>
        public static void AddLink(string type, string languageEntry, string url, string autoGenerateKey, string requires, bool isModal, string dimensions, string defaultFor, bool isSplitter)
        {
            Links.Add(new NavigationLink
            {
                Type = type,
                LanguageEntry = languageEntry,
                Url = url,
                AutoGenerateKey = autoGenerateKey,
                Requirements = Split(requires),
                IsModal = isModal,
                Dimensions = dimensions,
                DefaultFor = Split(defaultFor),
                IsSplitter = isSplitter
            });
        }

        /// <summary>
        /// Whether the current user may see the link; with no handler attached, they may.
        /// </summary>
        public static bool FireCheckRequirements(NavigationLink link)
        {
            return CheckRequirements == null || CheckRequirements(link.Requirements);
        }

        private static string[] Split(string list)
        {
            List<string> items = new List<string>();
            foreach (string item in (list ?? string.Empty).Split(','))
                if (item.Trim().Length > 0)
                    items.Add(item.Trim());
            return items.ToArray();
        }
    }
}

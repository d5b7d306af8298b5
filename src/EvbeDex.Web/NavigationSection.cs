using EvbeDex.Web.Controls;
using System.Collections.Generic;
using System.Web.SessionState;

namespace EvbeDex.Web
{
    /// <summary>
    /// One section of the web interface's top navigation (Email, Calendar, Domains...), as the
    /// navigation files define it, and the section each session is in.
    /// </summary>
    public class NavigationSection
    {
        /// <summary>
        /// Every section, by lower-case name.
        /// </summary>
        public static Dictionary<string, NavigationSection> Navigation = new Dictionary<string, NavigationSection>();

        public static GetUserTypeDelegate GetUserType = () => "User";

        public string LanguageEntry = "";
        public string SectionName = "";
        public string Type = "";
        public string PageURL = "";
        public string UserControl = "";
        public bool RecallPage;
        public bool NoLeftTree;
        public string[] Requirements = new string[0];

        public event CheckRequirementsDelegate CheckRequirements;

        public NavigationSection(string languageEntry, string sectionName, string type, string pageUrl, string userControl)
        {
            LanguageEntry = languageEntry;
            SectionName = sectionName;
            Type = type;
            PageURL = pageUrl;
            UserControl = userControl;
        }

        /// <summary>
        /// Whether the current user may see the section; with no handler attached, they may.
        /// </summary>
        public bool FireCheckRequirements()
        {
            return CheckRequirements == null || CheckRequirements(Requirements);
        }

        /// <summary>
        /// The first section of the current user's type that the user may see; null when none.
        /// </summary>
        public static NavigationSection GetDefaultSection()
        {
            string userType = GetUserType();
            foreach (NavigationSection section in Navigation.Values)
                if (string.Equals(section.Type, userType, System.StringComparison.OrdinalIgnoreCase) && section.FireCheckRequirements())
                    return section;
            return null;
        }

        /// <summary>
        /// Stores the section name under sessionKey; "default" stores the default section's name,
        /// and only when the session holds none yet.
        /// </summary>
        public static void SetCurrentSection(HttpSessionState session, string sectionName, string sessionKey)
        {
            if (sectionName == "default")
            {
                if (session[sessionKey] != null)
                    return;
                NavigationSection section = GetDefaultSection();
                if (section != null)
                    session[sessionKey] = section.SectionName;
            }
            else
                session[sessionKey] = sectionName;
        }
    }
}

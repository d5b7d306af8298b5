using System.Web;

namespace EvbeDex.Web
{
    /// <summary>
    /// What kind of browser sent the current request, read from its User-Agent.
    /// </summary>
    public static class BrowserHelper
    {
        private static readonly string[] MobileAgents = { "iphone", "ipod", "ipad", "android", "mobile", "blackberry", "windows phone", "windows ce", "opera mini", "palm", "symbian" };
        private static readonly string[] AppleMobileAgents = { "iphone", "ipod", "ipad" };

        public static bool IsMobileBrowser()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return false;
            if (context.Request.Browser != null && context.Request.Browser.IsMobileDevice)
                return true;
            return AgentContains(context, MobileAgents);
        }

        public static bool IsMobileAppleBrowser()
        {
            HttpContext context = HttpContext.Current;
            return context != null && AgentContains(context, AppleMobileAgents);
        }

        private static bool AgentContains(HttpContext context, string[] names)
        {
            string agent = (context.Request.UserAgent ?? string.Empty).ToLowerInvariant();
            foreach (string name in names)
                if (agent.Contains(name))
                    return true;
            return false;
        }
    }
}

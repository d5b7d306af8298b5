// Stand-in for FreeTextBox (FreeTextBoxControls, an HTML editor control), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System;
using System.Web;

namespace FreeTextBoxControls.Support
{
    /// <summary>
    /// What the requesting browser is, as far as the editor cares: Internet Explorer 5 or later (by the
    /// "MSIE n" or "Trident/" mark of its user agent) or not.
    /// </summary>
    public class BrowserInfo
    {
        private bool IsIE { get; set; }
        private int MajorVersion { get; set; }

        public bool IsIE5plus
        {
            get { return IsIE && MajorVersion >= 5; }
        }

        public static BrowserInfo GetBrowserInfo(HttpContext context)
        {
            var info = new BrowserInfo();
            string agent = context == null ? null : context.Request.UserAgent;
            if (string.IsNullOrEmpty(agent))
                return info;
            var msie = System.Text.RegularExpressions.Regex.Match(agent, @"MSIE (\d+)");
            if (msie.Success)
            {
                info.IsIE = true;
                info.MajorVersion = int.Parse(msie.Groups[1].Value);
            }
            else if (agent.IndexOf("Trident/", StringComparison.Ordinal) >= 0)
            {
                var rv = System.Text.RegularExpressions.Regex.Match(agent, @"rv:(\d+)");
                info.IsIE = true;
                info.MajorVersion = rv.Success ? int.Parse(rv.Groups[1].Value) : 11;
            }
            return info;
        }
    }
}

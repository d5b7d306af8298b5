using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace EvbeDex.Web.HttpHandlers
{
    /// <summary>
    /// Serves named sets of the shared scripts (JavascriptHandler.ashx?set=NAME) and puts script
    /// tags for sets or single names (see <see cref="CommonFiles"/>) into pages.
    /// </summary>
    public class JavascriptHandler : IHttpHandler
    {
        public const string HandlerPath = "JavascriptHandler.ashx";

        private static readonly object setsLock = new object();
        private static Dictionary<string, string> sets;

        /// <summary>
        /// Makes the set table ready.
        /// </summary>
        public static void EnsureLoaded()
        {
            lock (setsLock)
            {
                if (sets == null)
                    sets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Defines the sets the pages name.
        /// </summary>
        public static void DefineSets()
        {
            DefineSet("jquery", "Specific/_jquery;Specific/jQueryPlugins");
            DefineSet("specific-behave", "Specific/behave");
        }

        public static void DefineSet(string name, string fileNames)
        {
            EnsureLoaded();
            lock (setsLock)
                sets[name] = fileNames;
        }

        public static void Shutdown()
        {
            lock (setsLock)
                sets = null;
        }

        private static string SetFiles(string name)
        {
            EnsureLoaded();
            lock (setsLock)
            {
                string files;
                return name != null && sets.TryGetValue(name, out files) ? files : null;
            }
        }

        /// <summary>
        /// The address of a set's scripts.
        /// </summary>
        public static string ScriptUrl(string setName)
        {
            return WebPath.VirtualAppPath + HandlerPath + "?set=" + HttpUtility.UrlEncode(setName);
        }

        /// <summary>
        /// Adds the script tag of a set to the controls (a page's head).
        /// </summary>
        public static void RegisterSetDefinition(ControlCollection controls, string setName)
        {
            controls.Add(new LiteralControl("<script type=\"text/javascript\" src=\"" + ScriptUrl(setName) + "\"></script>"));
        }

        /// <summary>
        /// Adds the script tag of the named shared scripts to the head of the control's page, once
        /// a page.
        /// </summary>
        public static void RegisterCommonJSFile(Control control, string fileNames)
        {
            Page page = control as Page ?? control.Page;
            if (page == null || page.Header == null)
                return;
            string key = "CommonJS:" + fileNames;
            if (page.Items.Contains(key))
                return;
            page.Items[key] = true;
            page.Header.Controls.Add(new LiteralControl("<script type=\"text/javascript\" src=\"" + CommonJSHandler.GetCommonJSLink(page, fileNames) + "\"></script>"));
        }

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string files = SetFiles(context.Request.QueryString["set"]);
            CommonFiles.Write(context, CommonFiles.Read(CommonJSHandler.PhysicalFolder, files, ".js"), "application/javascript");
        }
    }
}

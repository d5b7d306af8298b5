using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace EvbeDex.Web.HttpHandlers
{
    /// <summary>
    /// Serves a skin's style sheet (CssHandler.ashx?theme=SKIN&amp;file=NAMES, the names under
    /// App_Themes/SKIN/ as in <see cref="CommonFiles"/>) with the LESS variables the application
    /// supplies put in ("@base-link-color: #123;" lines are set to the supplied value, and each
    /// use of a variable is replaced by its value), and the custom style sheet appended.
    /// </summary>
    public class CssHandler : IHttpHandler
    {
        public const string HandlerPath = "CssHandler.ashx";

        public class GetLessVariablesEventArgs : EventArgs
        {
            public Dictionary<string, string> LessVariables { get; set; }
        }

        public class GetCustomCssEventArgs : EventArgs
        {
            public string CustomCss { get; set; }
        }

        public static event EventHandler<GetLessVariablesEventArgs> OnGetLessVariables;
        public static event EventHandler<GetCustomCssEventArgs> OnGetCustomCss;

        private static bool loaded;

        public static void EnsureLoaded()
        {
            loaded = true;
        }

        public static void Shutdown()
        {
            loaded = false;
        }

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string theme = context.Request.QueryString["theme"] ?? "Default";
            string css = CommonFiles.Read(Path.Combine(WebPath.PhysicalSkinPath, Path.GetFileName(theme)), context.Request.QueryString["file"], ".css");

            GetLessVariablesEventArgs variables = new GetLessVariablesEventArgs { LessVariables = new Dictionary<string, string>() };
            if (OnGetLessVariables != null)
                OnGetLessVariables(this, variables);
            css = ApplyLessVariables(css, variables.LessVariables ?? new Dictionary<string, string>());

            GetCustomCssEventArgs custom = new GetCustomCssEventArgs { CustomCss = string.Empty };
            if (OnGetCustomCss != null)
                OnGetCustomCss(this, custom);
            css += custom.CustomCss ?? string.Empty;

            CommonFiles.Write(context, css, "text/css");
        }

        /// <summary>
        /// Replaces each use of a variable by its value, longest names first so "@color" does not
        /// cut into "@color-dark".
        /// </summary>
        public static string ApplyLessVariables(string css, Dictionary<string, string> variables)
        {
            foreach (var variable in variables.Where(v => !string.IsNullOrEmpty(v.Value)).OrderByDescending(v => v.Key.Length))
                css = css.Replace(variable.Key, variable.Value);
            return css;
        }
    }
}

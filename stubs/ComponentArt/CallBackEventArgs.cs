// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System;
using System.Web.UI;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// A callback request: its parameter(s), and the writer whose HTML goes back to the client.
    /// </summary>
    public class CallBackEventArgs : EventArgs
    {
        public CallBackEventArgs(string[] parameters, HtmlTextWriter output)
        {
            Parameters = parameters;
            Output = output;
        }

        private string[] Parameters { get; set; }

        public string Parameter
        {
            get { return Parameters.Length > 0 ? Parameters[0] : string.Empty; }
        }

        public HtmlTextWriter Output { get; private set; }
    }
}

/*
 * Picks the help topic for the empty preview pane from the "type" query string. For chat, when the
 * process command line names the internal server executable, it also fills txtShareMessage with a
 * localized error and sets ShowShareInfo.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using EvbeDex.MasterPages.V5;
using RenbeRix.HelperClasses;
using System.Linq;
using EvbeDex.Common.Utilities;

namespace RenbeRix.Main
{
    public class frmEmptyPreviewOuter : CustomPage
    {
        // Protected Controls
        protected EvbeDex.Web.Controls.ButtonBarIcon btnPlaceholder;
        protected Label txtShareMessage;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing type parameter becomes an empty string, which lands in the default case
            // and shows the contacts help topic.
            var type = Request.QueryString["type"] ?? "";

            // Matching is case-sensitive, so a value such as "Tasks" falls to the default case and
            // shows the contacts topic.
            switch (type)
            {
                case "tasks":
                    ExtraHelpID = "tasks";
                    break;
                case "notes":
                    ExtraHelpID = "notes";
                    break;
                case "chat":
                {
                    // The chat topic is set before the server check, so it stays the help topic
                    // even when the error message is shown.
                    ExtraHelpID = "chat";
                    // Webchat can't run on internal web server
                    if (Environment.CommandLine.Contains("RenbeRixSvr.exe"))
                    {
                        txtShareMessage.Text = EvbeDex.Common.ResourceManager.GetGlobalResourceString("WebchatInternalWebserverError");
                        ShowShareInfo = true;
                    }
                    break;
                }
                case "domains":
                    ExtraHelpID = "domains";
                    break;
                default:
                    ExtraHelpID = "contacts";
                    break;
            }
        }
    }
}

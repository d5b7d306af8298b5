/*
 * A static hook for CSS registration: RegisterCSSFile passes the page, file name and colour to
 * RegisterCSSFiles, and does nothing while no delegate is assigned.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    public class HyperController
    {
        public static RegisterCSSFilesDelegate RegisterCSSFiles = null;

        public static void RegisterCSSFile(System.Web.UI.Page page, string fileName, string color = "")
        {
            if (RegisterCSSFiles != null)
                RegisterCSSFiles(page, fileName, color);
        }
    }
}

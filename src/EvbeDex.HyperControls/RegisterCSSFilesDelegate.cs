using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Wrapper to run the original RegisterCSSFiles method
    /// </summary>
    public delegate void RegisterCSSFilesDelegate(Page page, string fileName, string color = "");
}

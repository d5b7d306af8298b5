using System.Web.UI;

namespace EvbeDex.Web
{
    /// <summary>
    /// Base of the user controls that fill a panel of the side bar.
    /// </summary>
    public class SmarterPanelItem : UserControl
    {
        /// <summary>
        /// The panels the client has loaded already, as a JSON object of panel name to ID.
        /// </summary>
        public string PanelLoadedJson { get; set; }
    }
}

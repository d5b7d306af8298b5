/*
 * A drag-and-drop user control whose code-behind only has an empty load handler.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace RenbeRix.UserControls
{
    public partial class DragDrop : System.Web.UI.UserControl
    {
        /// <summary>
        /// Does nothing on any request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}

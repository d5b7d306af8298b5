/*
 * Points both loading images at one indicator GIF under the current page theme's skin folder.
 */
using System;
using EvbeDex.Web;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace RenbeRix.UserControls
{
    public partial class LoadingMessage : System.Web.UI.UserControl
    {
        #region Events
        protected void Page_Load(object sender, EventArgs e)
        {
            // The theme is appended directly, so for theme "Blue" the URL is VirtualSkinPath +
            // "Blue/images/misc/loadingindicator.gif".
            this.Image1.ImageUrl = WebPath.VirtualSkinPath + this.Page.Theme + "/images/misc/loadingindicator.gif";
            // Both images get the same URL.
            this.Image2.ImageUrl = WebPath.VirtualSkinPath + this.Page.Theme + "/images/misc/loadingindicator.gif";
        }
        #endregion
    }
}

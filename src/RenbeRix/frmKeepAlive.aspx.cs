/*
 * Keep-alive page that, for a signed-in user, writes the current UTC time to millisecond precision
 * into a label. With no user it leaves the label untouched, and any exception is swallowed.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace RenbeRix
{
    public class frmKeepAlive : Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected Label ContentLabel;
        protected LinkButton lnkRefresh;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (Global.CurrentUser == null)
                    return;

                // "hh" is the 12-hour clock with no AM/PM marker, so 13:05:07.250 UTC shows as
                // 01:05:07.250.
                string content = string.Format( "{0:hh:mm:ss.fff}", DateTime.UtcNow );
                ContentLabel.Text = content;
            }
            catch(Exception)
            {}
        }
    }
}

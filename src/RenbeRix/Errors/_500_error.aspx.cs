/*
 * Error page that sets status 500 and, only for loopback callers, shows the last stored error for
 * the requested path.
 */
using System;
using System.Web;
using System.Web.UI;

namespace RenbeRix.Errors
{
  public partial class _500_error : Page
  {
    protected void Page_Load(object sender, EventArgs e)
    {
      Response.StatusCode = 500;

      bool isLocalhost = Request.UserHostAddress == "127.0.0.1" || Request.UserHostAddress == "::1";

      // The key joins LastError with the upper-cased path; for example /a.aspx gives
      // "LastError/A.ASPX".
      object err = Application["LastError" + Request.Url.AbsolutePath.ToUpper()];
      string exception = err == null ? null : err.ToString();

      if (!string.IsNullOrEmpty(exception))
      {
        if (isLocalhost)
        {
          // Encoding comes before the newline swap so the added br tags stay markup.
          txtException.Text = "<span class='exception'>" + HttpUtility.HtmlEncode(exception).Replace("\n", "<br />") + "</span>";
        }
      }
    }
  }
}

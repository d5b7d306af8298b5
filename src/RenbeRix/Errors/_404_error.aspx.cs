/*
 * Sets HTTP status 404 whenever this error page loads.
 */
using System;
using System.Web;
using System.Web.UI;

namespace RenbeRix.Errors
{
  public partial class _404_error : Page
  {
    protected void Page_Load(object sender, EventArgs e)
    {
      Response.StatusCode = 404;
    }
  }
}
